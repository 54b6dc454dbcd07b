/*
 * A grid of terrain cells stored row by row, with a height query and a way to build GPU buffers.
 * CreateDescription lets a TerrainBuilder group the cells and makes one buffer per group, tagged
 * with the group key as its material. GetHeight blends the four corner heights of the cell under a
 * point, and clamps points outside the grid to the edge cells.
 */
using System;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Fixels.Graphics;

namespace RalviRel.Fixels.World
{
	public class Terrain
	{
		#region Local Elements
		TerrainCell[] cells;
		#endregion

		#region Properties
		public TerrainDefinition Definition { get; private set; }
		public int Width { get { return Definition.Width; } }
		public int Height { get { return Definition.Height; } }
		/// <summary>
		/// Row-major index. For example, with Width 4, the cell (1,2) is entry 9.
		/// </summary>
		public TerrainCell this[int x, int y] { get { return cells[(y * Width + x)]; } }
		#endregion

		#region Methods
		public Terrain(TerrainDefinition definition, TerrainCell[] cells)
		{
			this.Definition = definition;
			// The array is copied, so later changes to the caller's array do not reach the
			// terrain.
			this.cells = (TerrainCell[])cells.Clone();
		}

		public TerrainDescription CreateDescription(GraphicsDevice graphicsDevice)
		{
			TerrainBuilder builder = new TerrainBuilder(this.Definition, cells);
			builder.Build();
			var groups = builder.GetGroups();

			TerrainBuffer[] buffers = new TerrainBuffer[groups.Count()];
			int index = 0;
			foreach (var group in groups) {
				buffers[index] = group.Value.CreateBuffer(graphicsDevice);
				buffers[index].Material = group.Key;
				index++;
			}

			TerrainDescription description = new TerrainDescription(graphicsDevice) {
				Buffers = buffers,
				World = Matrix.Identity
			};


			return description;
		}

		public float GetHeight(Vector2 position)
		{
			return GetHeight(position.X, position.Y);
		}

		public float GetHeight(float x, float y)
		{
			int i, j;
			float u, v;
			// With x = 2.25, the result is cell 2 with u = 0.25. Negative x uses the first cell
			// with u = 0. An x at or past Width uses the last cell with u = 1.
			if (x < 0.0f) {
				i = 0;
				u = 0.0f;
			} else if (x >= Width) {
				i = Width - 1;
				u = 1.0f;
			} else {
				i = (int)x;
				u = (x - (float)Math.Floor(x));
			}
			if (y < 0.0f) {
				j = 0;
				v = 0.0f;
			} else if (y >= Height) {
				j = Height - 1;
				v = 1.0f;
			} else {
				j = (int)y;
				v = (y - (float)Math.Floor(y));
			}

			TerrainCell terrainCell = this[i, j];

			// a blends along the top edge and b along the bottom edge, then v blends between them.
			// At u = v = 0 the result is TopLeft.
			float a = MathHelper.Lerp(terrainCell.TopLeft, terrainCell.TopRight, u);
			float b = MathHelper.Lerp(terrainCell.BottomLeft, terrainCell.BottomRight, u);
			return MathHelper.Lerp(a, b, v);
		}
		#endregion
	}
}
