/*
 * Turns a height grid of terrain cells into triangle geometry grouped by material. Build visits
 * every cell and adds one surface quad to the group keyed by the cell's material. For each of the
 * four neighbours whose shared edge lies lower at either corner, it also adds a vertical wall to
 * the walls group, and AddWall trims that wall to one triangle when only one corner has height.
 * Heights go on the Y axis, grid x on X and grid y on Z. GetGroups is read after Build, and
 * calling Build again appends the same geometry a second time.
 */
using System.Collections.Generic;
using RalviRel.Algae;

namespace RalviRel.Fixels.Graphics
{
	public class TerrainBuilder
	{
		World.TerrainCell[] cells;
		World.TerrainDefinition definition;
		TerrainGroup wallsGroup = new TerrainGroup();
		Dictionary<string, TerrainGroup> terrainGroups = new Dictionary<string, TerrainGroup>();

		public TerrainBuilder( World.TerrainDefinition definition, World.TerrainCell[] cells )
		{
			this.definition = definition;
			this.cells = cells;
			// Walls are stored under the default material key, so a cell whose material equals
			// DefaultMaterial puts its surface quads into the same group as every wall.
			terrainGroups.Add( definition.DefaultMaterial, wallsGroup );
		}

		World.TerrainCell GetCell( int x, int y )
		{
			if ( x < 0 || x >= definition.Width
				|| y < 0 || y >= definition.Height )
			{
				// Outside the grid a default cell is returned, with all heights 0 and a null
				// material, so a raised border cell gets a wall down to 0 along the map edge; e.g.
				// cell (0,0) with top corners at 2 gets a top wall from 2 down to 0.
				return new World.TerrainCell();
			}
			// Cells are row-major, so the array must hold at least Width * Height cells.
			return cells[ y * definition.Width + x ];
		}

		public Dictionary<string, TerrainGroup> GetGroups()
		{
			// Only the dictionary is copied; the TerrainGroup objects inside are shared with this
			// builder, so a later Build still adds to them.
			return new Dictionary<string,TerrainGroup>( terrainGroups );
		}

		public void Build()
		{
			for ( int x = 0; x < definition.Width; x++ )
			{
				for ( int y = 0; y < definition.Height; y++ )
				{
					World.TerrainCell cell = GetCell( x, y );
					// The neighbour names map to grid offsets as written: leftCell is y - 1,
					// rightCell y + 1, topCell x + 1 and bottomCell x - 1.
					World.TerrainCell leftCell = GetCell( x, y - 1 );
					World.TerrainCell rightCell = GetCell( x, y + 1 );
					World.TerrainCell topCell = GetCell( x + 1, y );
					World.TerrainCell bottomCell = GetCell( x - 1, y );

					// Top wall.
					if ( cell.TopRight > leftCell.BottomRight
						|| cell.TopLeft > leftCell.BottomLeft )
					{
						// Only the higher side of an edge builds a wall: the cell at y - 1 runs
						// its bottom-wall test against this cell, so each shared edge is covered
						// once, or from both sides when each cell is higher at one corner.
						TerrainVertex topRightVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, cell.TopRight, y ),
							Texture = new Vector2( x + 1, cell.TopRight )
						};
						TerrainVertex topLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x, cell.TopLeft, y ),
							Texture = new Vector2( x, cell.TopLeft )
						};
						TerrainVertex bottomRightVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, leftCell.BottomRight, y ),
							Texture = new Vector2( x + 1, leftCell.BottomRight)
						};
						TerrainVertex bottomLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x, leftCell.BottomLeft, y ),
							Texture = new Vector2( x, leftCell.BottomLeft )
						};

						AddWall( topRightVertex, topLeftVertex, bottomRightVertex, bottomLeftVertex, false );
					}

					// Bottom wall.
					if ( cell.BottomRight > rightCell.TopRight
						|| cell.BottomLeft > rightCell.TopLeft )
					{
						TerrainVertex topRightVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, cell.BottomRight, y + 1 ),
							Texture = new Vector2( x + 1, cell.BottomRight )
						};
						TerrainVertex topLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x, cell.BottomLeft, y + 1 ),
							Texture = new Vector2( x, cell.BottomLeft )
						};
						TerrainVertex bottomRightVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, rightCell.TopRight, y + 1 ),
							Texture = new Vector2( x + 1, rightCell.TopRight )
						};
						TerrainVertex bottomLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x, rightCell.TopLeft, y + 1 ),
							Texture = new Vector2( x, rightCell.TopLeft )
						};

						AddWall( topRightVertex, topLeftVertex, bottomRightVertex, bottomLeftVertex, false );
					}

					// Right wall.
					if ( cell.TopRight > topCell.TopLeft
						|| cell.BottomRight > topCell.BottomLeft )
					{
						TerrainVertex topRightVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, cell.TopRight, y ),
							Texture = new Vector2( x, cell.TopRight ),
						};
						TerrainVertex topLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, cell.BottomRight, y + 1 ),
							Texture = new Vector2( x + 1, cell.BottomRight ), 
						};
						TerrainVertex bottomRightVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, topCell.TopLeft, y ),
							Texture = new Vector2( x, topCell.TopLeft ),
						};
						TerrainVertex bottomLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x + 1, topCell.BottomLeft, y + 1 ),
							Texture = new Vector2( x + 1, topCell.BottomLeft ),
						};
						
						// Only the right wall passes flip, reversing its winding relative to the
						// other three walls.
						AddWall( topRightVertex, topLeftVertex, bottomRightVertex, bottomLeftVertex, true );
					}

					// Left Wall.
					if ( cell.TopLeft > bottomCell.TopRight
						|| cell.BottomLeft > bottomCell.BottomRight )
					{
						TerrainVertex topRightVertex = new TerrainVertex
						{
							Position = new Vector3( x, cell.BottomLeft, y + 1 ),
							Texture = new Vector2( x, cell.BottomLeft ),
						};
						TerrainVertex topLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x, cell.TopLeft, y ),
							Texture = new Vector2( x + 1, cell.TopLeft ),
						};
						TerrainVertex bottomRightVertex = new TerrainVertex
						{
							Position = new Vector3( x, bottomCell.BottomRight, y + 1 ),
							Texture = new Vector2( x, bottomCell.BottomRight ),
						};
						TerrainVertex bottomLeftVertex = new TerrainVertex
						{
							Position = new Vector3( x, bottomCell.TopRight, y ),
							Texture = new Vector2( x + 1, bottomCell.TopRight ),
						};

						AddWall( topRightVertex, topLeftVertex, bottomRightVertex, bottomLeftVertex, false );
					}

					// Terrain quad.
					TerrainVertex topRight = new TerrainVertex
					{
						Position = new Vector3( x + 1, cell.TopRight, y ),
						Texture = new Vector2( x + 1, y ),
					};
					// Surface texture coordinates are the grid position, while wall vertices use
					// the height as V, so both tile once per world unit.
					TerrainVertex topLeft = new TerrainVertex
					{
						Position = new Vector3( x, cell.TopLeft, y ),
						Texture = new Vector2( x, y ),
					};
					TerrainVertex bottomRight = new TerrainVertex
					{
						Position = new Vector3( x + 1, cell.BottomRight, y + 1 ),
						Texture = new Vector2( x + 1, y + 1 ),
					};
					TerrainVertex bottomLeft = new TerrainVertex
					{
						Position = new Vector3( x, cell.BottomLeft, y + 1 ),
						Texture = new Vector2( x, y + 1 ),
					};

					// Groups are created the first time a material is seen; a null Material throws
					// here, since Dictionary keys cannot be null.
					if ( !terrainGroups.ContainsKey( cell.Material ) )
					{
						terrainGroups.Add( cell.Material, new TerrainGroup() );
					}

					terrainGroups[ cell.Material ].AddQuad( topRight, topLeft,
						bottomRight, bottomLeft, false );
				}
			}
		}

		/// <summary>
		/// Splits the wall into two triangles and keeps only those with area, so a wall where just
		/// one corner differs in height becomes one triangle, not a degenerate quad. With flip, a
		/// lone triangle is wound the other way round, as AddQuad winds both.
		/// </summary>
		void AddWall( TerrainVertex topRightVertex, TerrainVertex topLeftVertex,
			TerrainVertex bottomRightVertex, TerrainVertex bottomLeftVertex, bool flip )
		{
			float a, b, c;
			float triangleArea1, triangleArea2;

			// Triangle 1 is topLeft, topRight, bottomLeft and triangle 2 is topRight, bottomRight,
			// bottomLeft, each area coming from its three side lengths. Example: a top wall with
			// cell TopRight 2, TopLeft 0 and neighbour bottoms 0 puts topLeft and bottomLeft both
			// at (x, 0, y), so area 1 is 0, area 2 is 1, and only the second triangle is added.
			a = (topLeftVertex.Position - topRightVertex.Position).Length();
			b = (topRightVertex.Position - bottomLeftVertex.Position).Length();
			c = (bottomLeftVertex.Position - topLeftVertex.Position).Length();
			triangleArea1 = MathHelper.GetTriangleArea( a, b, c );
			a = (topRightVertex.Position - bottomRightVertex.Position).Length();
			b = (bottomRightVertex.Position - bottomLeftVertex.Position).Length();
			c = (bottomLeftVertex.Position - topRightVertex.Position).Length();
			triangleArea2 = MathHelper.GetTriangleArea( a, b, c );

			// An area below float.Epsilon, the smallest positive float, counts as empty; when both
			// are empty nothing is added.
			if ( triangleArea1 < float.Epsilon && triangleArea2 > float.Epsilon )
			{
				wallsGroup.AddTriangle( topRightVertex, flip ? bottomLeftVertex : bottomRightVertex, flip ? bottomRightVertex : bottomLeftVertex );
			}
			else if ( triangleArea2 < float.Epsilon && triangleArea1 > float.Epsilon )
			{
				wallsGroup.AddTriangle( topLeftVertex, flip ? bottomLeftVertex : topRightVertex, flip ? topRightVertex : bottomLeftVertex );
			}
			else if ( triangleArea1 > float.Epsilon && triangleArea2 > float.Epsilon )
			{
				wallsGroup.AddQuad( topRightVertex, topLeftVertex,
					bottomRightVertex, bottomLeftVertex, flip );
			}
		}
	}
}
