/*
 * Draws water as a flat grid mesh built once in the constructor: quality × quality vertices spread
 * over the unit square, two triangles per grid square, and a shader loaded through the resource
 * manager. The constructor also seeds default water properties on the render manager. Render reads
 * these back on each call, together with the projection, view, terrain curve factor and water
 * offset, which it does not seed, passes them to the shader and issues one indexed draw. Dispose
 * releases the binding and both buffers.
 */
using RalviRel.Algae;
using RalviRel.Fixels.Resources;
using RalviRel.Algae.Graphics;

namespace RalviRel.Fixels.Graphics
{
	public class WaterRenderer : Renderer
	{
		IndexBuffer waterPlaneIndexBuffer;
		VertexBuffer waterPlaneVertexBuffer;
		BufferBinding waterPlaneBufferBinding;
		Shader waterPlaneShader;

		public WaterRenderer( RenderManager renderManager, int quality )
			: base( renderManager )
		{
			// Create the plane vertex buffer.
			int vertexCount = quality * quality;
			// Vertices are row-major at y * quality + x, with Position and Parameter both (x, y) /
			// (quality - 1), so quality must be at least 2; quality 3 gives 9 vertices at 0, 0.5
			// and 1 on each axis.
			WaterVertex[] vertices = new WaterVertex[ vertexCount ];
			for ( int x = 0; x < quality; x++ )
			{
				for ( int y = 0; y < quality; y++ )
				{
					vertices[ y * quality + x ] = new WaterVertex
					{
						Position =  new Vector2( (float) x / ( quality - 1 ), (float) y / ( quality - 1 ) ),
						Parameter = new Vector2( (float) x / ( quality - 1 ), (float) y / ( quality - 1 ) ),
					};
				}
			}
			// The size is in bytes: vertex size times vertex count.
			waterPlaneVertexBuffer = new VertexBuffer( GraphicsDevice, WaterVertex.VertexDeclaration.VertexSize * vertexCount );
			waterPlaneVertexBuffer.SetData( vertices );

			// Create the index buffer for the plane.
			uint[] indices = new uint[ 6 * ( quality - 1 ) * ( quality - 1 ) ];
			for ( int x = 0; x < quality - 1; x++ )
			{
				for ( int y = 0; y < quality - 1; y++ )
				{
					// Each point (x,y) but those of the last column and row owns the quad to its
					// right and below, which reads vertex x+1 and row y+1.
					int firstIndex = 6*(y * ( quality - 1 ) + x);
					// The two triangles of a square share the diagonal from (x, y+1) to (x+1, y).
					// For quality 3, x 1, y 0: firstIndex is 6 and the indices are 1, 4, 2, 4, 5,
					// 2.
					indices[ firstIndex ] = (uint) (y * quality + x);
					indices[ firstIndex + 1 ] = (uint) ( ( y + 1 ) * quality + x );
					indices[ firstIndex + 2 ] = (uint) ( y * quality + x + 1 );
					indices[ firstIndex + 3 ] = (uint) ( ( y + 1 ) * quality + x );
					indices[ firstIndex + 4 ] = (uint) ( ( y + 1 ) * quality + x + 1 );
					indices[ firstIndex + 5 ] = (uint) ( y * quality + x + 1 );
				}
			}
			// Four bytes per uint index, matching the 32-bit index size Render draws with.
			waterPlaneIndexBuffer = new IndexBuffer( GraphicsDevice, indices.Length * 4 );
			waterPlaneIndexBuffer.SetData( indices );

			// Load the buffer binding for the water.
			waterPlaneBufferBinding = new BufferBinding( GraphicsDevice, WaterVertex.VertexDeclaration,
				waterPlaneVertexBuffer, waterPlaneIndexBuffer );

			// Load the water plane shader.
			ShaderResourceData data = new ShaderResourceData( null, WaterVertex.VertexDeclaration );
			waterPlaneShader = RenderManager.Resources.Load<Shader>( "Renderers/Water/Shader.xml", data );

			// These are defaults only; other code can overwrite them before Render reads them.
			RenderManager.SetProperty("3D/Water/Time", Vector2.Zero);
			RenderManager.SetProperty<float>("3D/Water/Height", 0.0f );
			RenderManager.SetProperty<Vector2>("3D/Water/Scale", Vector2.One );
			RenderManager.SetProperty<Vector4>("3D/Water/Color", new Vector4(0.22f, 0.44f, 0.78f, 1.0f) );
			RenderManager.SetProperty<Vector4>("3D/Water/FoamColor", new Vector4(1.0f,1.0f, 1.0f, 1.0f) );
		}

		public override void Render()
		{
			// Every device state is set on each call, so the draw does not depend on what an
			// earlier draw left set.
			GraphicsDevice.DepthState = DepthState.ThreeDimensional;
			GraphicsDevice.RenderState = RenderState.CullClockwise;
			GraphicsDevice.BlendState = BlendState.Default;
			GraphicsDevice.StencilState = StencilState.Default;
			GraphicsDevice.ColorState = ColorState.Default;

			GraphicsDevice.BindBufferBinding( waterPlaneBufferBinding );
			GraphicsDevice.BindShader( waterPlaneShader );

			waterPlaneShader["water_Time"].SetValue( RenderManager.GetProperty<Vector2>( "3D/Water/Time" ) );
			waterPlaneShader["water_Height"].SetValue( RenderManager.GetProperty<float>( "3D/Water/Height" ) );
			waterPlaneShader["water_Scale"].SetValue( RenderManager.GetProperty<Vector2>( "3D/Water/Scale" ) );
			waterPlaneShader["water_CurveFactor"].SetValue( RenderManager.GetProperty<float>( "3D/Terrain/CurveFactor" ) );
			waterPlaneShader["water_Projection"].SetValue( RenderManager.GetProperty<Matrix>( "3D/Projection" ) );
			waterPlaneShader["water_Color"].SetValue( RenderManager.GetProperty<Vector4>( "3D/Water/Color" ) );
			waterPlaneShader["water_FoamColor"].SetValue( RenderManager.GetProperty<Vector4>( "3D/Water/FoamColor" ) );
			waterPlaneShader["water_Offset"].SetValue( RenderManager.GetProperty<Vector2>( "3D/Water/Offset" ) );
			waterPlaneShader["water_View"].SetValue( RenderManager.GetProperty<Matrix>( "3D/View" ) );
			GraphicsDevice.DrawIndexedPrimitives( PrimitiveType.TriangleList, IndexElementSize.ThirtyTwoBits );
		}

		public override void Dispose()
		{
			waterPlaneBufferBinding.Dispose();
			waterPlaneVertexBuffer.Dispose();
			waterPlaneIndexBuffer.Dispose();
		}
	}
}
