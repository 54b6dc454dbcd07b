using System;
using RalviRel.Algae;
using RalviRel.Fixels.Core;
using RalviRel.Fixels.Graphics;

namespace RalviRel.Fixels.World
{
	/// <summary>
	/// An orbit camera that looks at Position from a point Distance away, tilted by Pitch about the
	/// X axis. Update can ease Position toward a target entity. The camera also derives a view
	/// matrix, and a frustum built from the stage's projection.
	/// </summary>
	public class Camera
	{
		public Stage Stage { get; private set; }
		public Vector3 Position { get; set; }
		/// <summary>
		/// The Z offset of length Distance is rotated by Pitch about X and then added to Position.
		/// With the defaults, that is 8 units at a 45-degree tilt.
		/// </summary>
		public Vector3 Eye { get { return Vector3.Transform(Vector3.UnitZ * Distance, Matrix.Rotation(Vector3.UnitX, Pitch)) + Position; } }
		public Vector3 Up { get { return Vector3.UnitY; } }
		public float Distance { get; set; }
		public float Pitch { get; set; }
		public EntityHandle TargetEntity { get; private set; }
		public float SpringFactor { get; set; }

		public Camera(Stage stage)
		{
			this.Stage = stage;
			this.Distance = 8.0f;
			this.Pitch = (float)(Math.PI / 4.0);
			this.SpringFactor = 2.0f;
		}

		public void Target(EntityHandle handle)
		{
			this.TargetEntity = handle;
		}

		public void Update(float delta)
		{
			// Until Target is called with a valid handle, Position stays wherever it was set.
			if (TargetEntity != EntityHandle.Invalid) {
				var entity = Stage.GetEntityByHandle(TargetEntity);
				// The entity's 2D X,Y become world X,Z, and its Height becomes Y. With delta 0.1
				// and SpringFactor 2, Position covers 20% of the remaining gap each update.
				Position = Vector3.Lerp(Position, new Vector3(entity.Position.X, entity.Height, entity.Position.Y), delta * SpringFactor);
			}
		}

		public Matrix GetMatrix()
		{
			return Matrix.LookAt(this.Eye, this.Position, this.Up);
		}

		public Frustum GetFrustum()
		{
			Matrix proj = this.Stage.RenderManager.GetProperty<Matrix>("3D/Projection");
			Matrix view = this.GetMatrix();
			// The projection is read from the render manager's "3D/Projection" property and
			// multiplied with this camera's view.
			return new Frustum(proj * view);
		}
	}
}
