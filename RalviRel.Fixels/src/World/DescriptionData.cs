/*
 * Lets world objects submit draw descriptions each frame. The wrapper keeps a pool of copies of
 * its Description. Each PreDraw in a frame fills the next copy with the combined transform, depth
 * and priority and hands it to the renderer of type R, and PostDraw rewinds the pool for the next
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalviRel.Fixels.Graphics;
using RalviRel.Algae;

namespace RalviRel.Fixels.World
{
	public abstract class DescriptionData
	{
		public string Identifier { get; set; }

		public virtual void Update( float delta ) { }
		public abstract void PreDraw( float depth, int priority, Matrix transform, RenderManager renderManager );
		public virtual Description GetDescription() { return null; }

		public void PreDraw( float depth, Matrix transform, RenderManager renderManager )
		{
			PreDraw( depth, 0, transform, renderManager );
		}
		public virtual void PostDraw() { }
	}

	public class DescriptionDataWrapper<T, R> : DescriptionData
		where T : Description<T>
		where R : DescriptionRenderer<T>
	{
		List<T> descriptions = new List<T>();
		int currentDescription;

		public T Description { get; set; }

		public DescriptionDataWrapper( T description )
		{
			this.Description = description;
		}

		public override Description GetDescription()
		{
			return Description;
		}

		public override void PreDraw( float depth, int priority, Matrix transform, RenderManager renderManager )
		{
			T desc;
			// Copies beyond the pool are created and kept. Example: three PreDraw calls in one
			// frame build three copies; after PostDraw, two calls in the next frame reuse the
			// first two, each refreshed from Description first.
			if ( currentDescription < descriptions.Count )
			{
				desc = descriptions[ currentDescription++ ];
				Description.Duplicate( desc );
			}
			else
			{
				desc = Description.Duplicate();
				descriptions.Add( desc );
				currentDescription++;
			}

			desc.World = transform * Description.World;
			desc.Depth = depth;
			desc.Priority = priority;

			R renderer = renderManager.GetRenderer<R>();
			renderer.AddDescription( desc );
		}

		public override void PostDraw()
		{
			currentDescription = 0;
		}
	}
}
