/*
 * Keeps a local matrix in step with a position, scale and origin: each setter stores its value and
 * rebuilds Local from all three, so Local never lags a change.
 */
using RalviRel.Algae;

namespace RalviRel.Fixels.Swift
{
	public class ElementTransform
	{
		Vector2 position;
		Vector2 scale;
		Vector2 origin;

		public Vector2 Position
		{
			get { return position; }
			set
			{
				position = value;
				CalculateMatrix();
			}
		}

		public Vector2 Scale
		{
			get { return scale; }
			set
			{
				scale = value;
				CalculateMatrix();
			}
		}

		public Vector2 Origin
		{
			get { return origin; }
			set
			{
				origin = value;
				CalculateMatrix();
			}
		}

		public Matrix Local { get; private set; }

		public ElementTransform()
		{
			position = Vector2.Zero;
			scale = Vector2.One;
			origin = Vector2.Zero;
			CalculateMatrix();
		}

		void CalculateMatrix()
		{
			// With the defaults of zero origin, zero position and unit scale, every factor is the
			// identity, so Local starts as the identity.
			Local = Matrix.Translation( new Vector3( origin + position ) )
				* Matrix.Scale( new Vector3( scale ) )
				* Matrix.Translation( new Vector3( -origin ) );
		}
	}
}
