namespace RalviRel.Fixels.Graphics
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// An abstract Renderer that is associated with a specific Description type.
	/// </summary>
	/// <typeparam name="D">
	/// The type of Description that this Renderer is associated with.
	/// </typeparam>
	public abstract class DescriptionRenderer<D> : Renderer, IEnumerable<Description<D>> where D : Description<D>
	{
		/// <summary>
		/// Gets a value indicating whether this Renderer is currently rendering.
		/// </summary>
		public bool IsRendering { get; private set; }

		/// <summary>
		/// The descriptions queued for the next Render. End clears the list, so each description is
		/// drawn in at most one frame.
		/// </summary>
		private List<D> descriptionCollection = new List<D>();

		/// <summary>
		/// Initialises a new instance of the DescriptionRenderer class.
		/// </summary>
		/// <param name="renderManager">
		/// The render manager associated with this Renderer.
		/// </param>
		public DescriptionRenderer(RenderManager renderManager)
			: base(renderManager)
		{

		}

		/// <summary>
		/// Adds a description to this Renderer.
		/// </summary>
		/// <param name="description">
		/// The description to add.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// If this Renderer is currently rendering.
		/// </exception>
		public void AddDescription(D description)
		{
			// Adding while locked is refused so the list is not changed during the enumeration in
			// Render.
			if (IsRendering)
			{
				throw new InvalidOperationException("Attempted to add a description to a locked renderer");
			}

			descriptionCollection.Add(description);
		}

		/// <summary>
		/// Adds a collection of descriptions to this Renderer.
		/// </summary>
		/// <param name="descriptions">
		/// The collection of descriptions to add.
		/// </param>
		/// <exception cref="InvalidOperationException">
		/// If this Renderer is currently rendering.
		/// </exception>
		public void AddDescriptions(IEnumerable<D> descriptions)
		{
			if (IsRendering)
			{
				throw new InvalidOperationException("Attempted to add descriptions to a locked renderer.");
			}

			descriptionCollection.AddRange(descriptions);
		}

		/// <summary>
		/// Begins rendering on this Renderer, causing it to lock and ignore any further updates.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// Thrown if this Renderer has already begun rendering.
		/// </exception>
		protected void Begin()
		{
			if (IsRendering)
			{
				throw new InvalidOperationException("Attempted to lock an already locked renderer");
			}

			IsRendering = true;
		}

		/// <summary>
		/// Ends rendering on this Renderer, unlocking it in the process.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// Thrown if the Renderer is not currently rendering.
		/// </exception>
		protected void End()
		{
			if (!IsRendering)
			{
				throw new InvalidOperationException("Attempted to unlock an unlocked renderer");
			}

			// Clearing on End means descriptions have to be added again before every frame.
			descriptionCollection.Clear();
			IsRendering = false;
		}

		public IEnumerator<Description<D>> GetEnumerator()
		{
			// The list's enumerator is boxed, and since D derives from Description<D> an
			// IEnumerator<D> is also an IEnumerator<Description<D>>.
			return descriptionCollection.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return descriptionCollection.GetEnumerator();
		}
	}
}
