using System;
using System.Linq;
using RalviRel.Algae;

namespace RalviRel.Fixels.Resources
{
	/// <summary>
	/// Axis-aligned box with Y growing downward, so Height is Bottom - Top.
	/// </summary>
	public struct SvgBounds
	{
		public float Left;
		public float Right;
		public float Top;
		public float Bottom;

		public float Width { get { return Right - Left; } }
		public float Height { get { return Bottom - Top; } }

		public Vector2 TopLeft
		{
			get { return new Vector2( Left, Top ); }
			set { Left = value.X; Top = value.Y; }
		}

		public Vector2 BottomRight
		{
			get { return new Vector2( Right, Bottom ); }
			set { Right = value.X; Bottom = value.Y; }
		}

		/// <summary>
		/// Returns a new box covering both; this one is unchanged.
		/// </summary>
		public SvgBounds Expand( SvgBounds other )
		{
			return new SvgBounds
			{
				Left = Math.Min( Left, other.Left ),
				Right = Math.Max( Right, other.Right ),
				Top = Math.Min( Top, other.Top ),
				Bottom = Math.Max( Bottom, other.Bottom )
			};
		}

		public SvgBounds Expand( Vector2 point )
		{
			return new SvgBounds
			{
				Left = Math.Min( Left, point.X ),
				Right = Math.Max( Right, point.X ),
				Top = Math.Min( Top, point.Y ),
				Bottom = Math.Max( Bottom, point.Y )
			};
		}

		/// <summary>
		/// Maps all four corners through the matrix and returns the box around them, so a rotation
		/// or a mirroring still gives the minimum at the top left. An empty box stays empty.
		/// </summary>
		public SvgBounds Transform( Matrix matrix )
		{
			if ( Left > Right )
			{
				return this;
			}
			return Invalid.Expand( Vector2.Transform( TopLeft, matrix ) )
				.Expand( Vector2.Transform( BottomRight, matrix ) )
				.Expand( Vector2.Transform( new Vector2( Right, Top ), matrix ) )
				.Expand( Vector2.Transform( new Vector2( Left, Bottom ), matrix ) );
		}

		/// <summary>
		/// Starts inverted so the first Expand gives exactly the added point or box; Width and
		/// Height are negative until then.
		/// </summary>
		public static readonly SvgBounds Invalid = new SvgBounds
		{
			Left = Single.MaxValue, Top = Single.MaxValue,
			Right = Single.MinValue, Bottom = Single.MinValue
		};
	}
}
