/*
 * Corner heights of one terrain grid cell and the name of its material.
 */
using RalviRel.Algae;
using RalviRel.Fixels.Graphics;

namespace RalviRel.Fixels.World
{
	public struct TerrainCell
	{
		public float TopLeft;
		public float TopRight;
		public float BottomLeft;
		public float BottomRight;

		public string Material;
	}
}
