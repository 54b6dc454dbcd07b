/*
 * Draws terrain descriptions with one shader per material, both loaded when the renderer is built,
 * and offers a helper that bends a point down by its depth in view space. Render locks the
 * renderer with Begin and sets depth, cull, blend, stencil and colour state once. For each queued
 * description and each of its buffers, it binds that material's shader, uploads projection, view,
 * world and curve factor, and draws the buffer's indexed triangles. End then clears the queue.
 */
namespace RalviRel.Fixels.Graphics
{
	using RalviRel.Algae;
	using RalviRel.Algae.Graphics;
	using RalviRel.Fixels.Resources;
	using System.Collections.Generic;

	public class TerrainRenderer : DescriptionRenderer<TerrainDescription>
	{
		private Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public TerrainRenderer(RenderManager renderManager)
			: base(renderManager)
		{
			// The curve factor lives as a render-manager property, so CurvePosition and the shader
			// uniform read the same value; 4 is only its starting value.
			renderManager.SetProperty<float>("3D/Terrain/CurveFactor", 4);

			// Both shaders share one load data: no fragment declaration, with the vertex layout
			// taken from TerrainVertex.
			ShaderResourceData data = new ShaderResourceData(null, TerrainVertex.VertexDeclaration);
			shaders.Add("Grass", this.RenderManager.Resources.Load<Shader>(@"Renderers/Terrain/Grass.xml", data));
			shaders.Add("Stone", this.RenderManager.Resources.Load<Shader>(@"Renderers/Terrain/Stone.xml", data));
		}

		public Vector3 CurvePosition(Vector3 input, Matrix world)
		{
			Matrix view = this.RenderManager.GetProperty<Matrix>("3D/View");
			Vector3 position = Vector3.Transform(input, view * world);
			float curveFactor = this.RenderManager.GetProperty<float>("3D/Terrain/CurveFactor");

			if (curveFactor > 0)
			{
				// Worked example with factor 4: a view-space Z of -4 gives offset 0 and Y is
				// unchanged; Z of -12 gives -2, lowering Y by 4; Z of 0 lowers Y by 1. A factor of
				// zero or less skips the bend.
				float offsetValue = (position.Z + curveFactor) / curveFactor;
				position.Y -= offsetValue * offsetValue;
			}

			// Only the view matrix is inverted, so the world part of the earlier transform stays
			// in the returned point.
			return Vector3.Transform(position, Matrix.Invert(view));
		}

		public override void Render()
		{
			Begin();

			GraphicsDevice.DepthState = new DepthState
			{
				Function = BufferFunction.LessEqual,
				IsSortingEnabled = true,
				IsWriteEnabled = true
			};
			GraphicsDevice.RenderState = RenderState.CullClockwise;
			GraphicsDevice.BlendState = BlendState.Alpha;
			GraphicsDevice.StencilState = StencilState.Default;
			GraphicsDevice.ColorState = ColorState.Default;

			Shader shader;

			foreach(TerrainDescription desc in this)
			{
				foreach(TerrainBuffer buffer in desc.Buffers)
				{
					// A buffer whose material is neither Grass nor Stone has no dictionary entry,
					// and the lookup throws.
					shader = shaders[buffer.Material];
					GraphicsDevice.BindShader(shader);

					// Camera matrices and the curve factor are read again from the render manager
					// for every buffer.
					shader["terrain_Projection"].SetValue(this.RenderManager.GetProperty<Matrix>("3D/Projection"));
					shader["terrain_View"].SetValue(this.RenderManager.GetProperty<Matrix>("3D/View"));
					shader["terrain_World"].SetValue(desc.World);
					shader["terrain_CurveFactor"].SetValue(this.RenderManager.GetProperty<float>("3D/Terrain/CurveFactor"));

					GraphicsDevice.BindBufferBinding(buffer.BufferBinding);
					GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, IndexElementSize.ThirtyTwoBits);
				}
			}

			End();
		}
	}
}
