namespace RalviRel.Fixels.Graphics
{
	using RalviRel.Algae;
	using RalviRel.Algae.Graphics;
	using RalviRel.Fixels.Resources;
	using System.Linq;

	/// <summary>
	/// Draws the queued vector descriptions by depth, then priority; each path is its own indexed
	/// range of the description's collection buffers, filled with its colour times the tint.
	/// </summary>
	public class VectorRenderer : DescriptionRenderer<VectorDescription>
	{
		private Shader shader;

		public VectorRenderer(RenderManager renderManager)
			: base(renderManager)
		{
			ShaderResourceData data = new ShaderResourceData(null, QuadraticPathVertex.VertexDeclaration);
			shader = this.RenderManager.Resources.Load<Shader>(@"Renderers/Vector/Shader.xml", data);
		}

		public override void Render()
		{
			Begin();

			GraphicsDevice.DepthState = DepthState.ThreeDimensional;
			GraphicsDevice.RenderState = RenderState.Default;
			GraphicsDevice.BlendState = BlendState.Alpha;
			GraphicsDevice.StencilState = StencilState.Default;
			GraphicsDevice.ColorState = ColorState.Default;

			GraphicsDevice.BindShader(shader);
			shader["vector_Projection"].SetValue(this.RenderManager.GetProperty<Matrix>("3D/Projection"));
			shader["vector_View"].SetValue(this.RenderManager.GetProperty<Matrix>("3D/View"));

			// OrderBy is stable, so descriptions that compare equal keep the order they were queued.
			foreach (VectorDescription desc in this.Cast<VectorDescription>().OrderBy(d => d, new DescriptionComparer()))
			{
				shader["vector_World"].SetValue(desc.World);
				GraphicsDevice.BindBufferBinding(desc.Collection.BufferBinding);

				foreach (PathInfo path in desc.Paths)
				{
					shader["vector_Fill"].SetValue(path.Fill * desc.Tint);
					GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, IndexElementSize.ThirtyTwoBits, path.IndexStart, path.IndexCount);
				}
			}

			End();
		}
	}
}
