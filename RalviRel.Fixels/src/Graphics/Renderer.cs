namespace RalviRel.Fixels.Graphics
{
	using RalviRel.Algae.Graphics;
	using System;

	/// <summary>
	/// An abstraction that describes a component that is capable of rendering a certain set of descriptions.
	/// </summary>
	public abstract class Renderer : IRenderer, IDisposable
	{
		/// <summary>
		/// Gets the graphics device associated with the RenderManager.
		/// </summary>
		public GraphicsDevice GraphicsDevice
		{
			// Reads through RenderManager, so it reflects whatever device that manager holds at
			// the time of the call.
			get { return RenderManager.GraphicsDevice; }
		}

		/// <summary>
		/// Gets the RenderManager associated with the renderer.
		/// </summary>
		public RenderManager RenderManager { get; private set; }

		/// <summary>
		/// Initialises a new instance of the Renderer class.
		/// </summary>
		/// <param name="renderManager">
		/// The render manager that renders this renderer.
		/// </param>
		public Renderer(RenderManager renderManager)
		{
			RenderManager = renderManager;
		}

		/// <summary>
		/// Implementations are expected to draw everything that has been queued for this frame.
		/// </summary>
		public abstract void Render();

		public virtual void Dispose()
		{
		}
	}
}
