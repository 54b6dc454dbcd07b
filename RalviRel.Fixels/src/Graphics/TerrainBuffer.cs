/*
 * Bundles the vertex and index buffers of one terrain mesh with a binding built from them under
 * the terrain vertex declaration, plus a material name.
 */
using System;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;

namespace RalviRel.Fixels.Graphics
{
	public class TerrainBuffer : IDisposable
	{
		public IndexBuffer IndexBuffer { get; private set; }
		public VertexBuffer VertexBuffer { get; private set; }
		public BufferBinding BufferBinding { get; private set; }
		public GraphicsDevice GraphicsDevice { get; private set; }
		public string Material { get; set; }

		public TerrainBuffer( GraphicsDevice graphicsDevice, VertexBuffer vertexBuffer, IndexBuffer indexBuffer )
		{
			this.IndexBuffer = indexBuffer;
			this.VertexBuffer = vertexBuffer;
			this.GraphicsDevice = graphicsDevice;

			BufferBinding = new BufferBinding( graphicsDevice, TerrainVertex.VertexDeclaration, VertexBuffer, IndexBuffer );
		}

		/// <summary>
		/// Disposes both buffers as well as the binding, so the buffers passed to the constructor
		/// belong to this object from then on and must not be disposed elsewhere.
		/// </summary>
		public void Dispose()
		{
			IndexBuffer.Dispose();
			VertexBuffer.Dispose();
			BufferBinding.Dispose();
		}
	}
}
