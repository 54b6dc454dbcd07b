/*
 * Tests Terrain's height lookup, which blends a cell's four corner heights and clamps points
 * outside the grid, and its mesh description, which splits geometry into per-material buffers. The
 * wall test samples points on each side of a raised cell and counts the triangles that contain
 * them.
 */
using System;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.World;
using Xunit;

namespace RalviRel.Fixels.Tests
{
    public class TerrainTests
    {
        static TerrainCell Cell(float topLeft, float topRight, float bottomLeft, float bottomRight)
        {
            return new TerrainCell { TopLeft = topLeft, TopRight = topRight, BottomLeft = bottomLeft, BottomRight = bottomRight, Material = "Grass" };
        }

        /// <summary>
        /// (0.5,0.5) averages 0, 1, 2, 4 to 1.75; (-1,-1) clamps to the top-left 0; (5,0.5) clamps
        /// to the right edge, midway between 3 and 8, so 5.5; (0.5,9) clamps to the bottom edge,
        /// midway between 2 and 4, so 3.
        /// </summary>
        [Theory]
        [InlineData(0.5f, 0.5f, 1.75f)]
        [InlineData(-1f, -1f, 0f)]
        [InlineData(5f, 0.5f, 5.5f)]
        [InlineData(0.5f, 9f, 3f)]
        public void HeightBlendsTheCellCornersAndClampsOutsideTheGrid(float x, float y, float expected)
        {
            var terrain = new Terrain(new TerrainDefinition { Width = 2, Height = 1, DefaultMaterial = "Grass" },
                new[] { Cell(0, 1, 2, 4), Cell(1, 3, 4, 8) });

            Assert.Equal(expected, terrain.GetHeight(new Vector2(x, y)), 3);
        }

        /// <summary>
        /// Axis 0 checks the raised cell's faces at x 1 and 2, and axis 2 checks its faces at z 1
        /// and 2.
        /// </summary>
        [Theory]
        [InlineData(0, 1f)]
        [InlineData(0, 2f)]
        [InlineData(2, 1f)]
        [InlineData(2, 2f)]
        public void WallOfARaisedCellCoversItsSideOnce(int axis, float plane)
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            var cells = Enumerable.Range(0, 9).Select(i => i == 4 ? Cell(1, 1, 1, 1) : Cell(0, 0, 0, 0)).ToArray();
            var terrain = new Terrain(new TerrainDefinition { Width = 3, Height = 3, DefaultMaterial = "Stone" }, cells);

            TerrainBuffer[] buffers = terrain.CreateDescription(game.GraphicsDevice).Buffers;

            Assert.Equal(new[] { "Stone", "Grass" }, buffers.Select(b => b.Material));
            // Nine Grass tops take two triangles each; the Stone buffer of the definition's
            // DefaultMaterial holds the raised cell's four sides, two triangles each.
            Assert.Equal(9 * 6, buffers[1].IndexBuffer.Data.Length);
            var vertices = (TerrainVertex[])buffers[0].VertexBuffer.Data;
            var indices = (uint[])buffers[0].IndexBuffer.Data;
            Assert.Equal(4 * 6, indices.Length);
            Func<Vector3, float> across = p => axis == 0 ? p.X : p.Z, along = p => axis == 0 ? p.Z : p.X;
            var triangles = Enumerable.Range(0, indices.Length / 3)
                .Select(t => Enumerable.Range(0, 3).Select(i => vertices[indices[3 * t + i]].Position).ToArray())
                .Where(t => t.All(p => Math.Abs(across(p) - plane) < 1e-4f))
                .ToList();
            foreach (float u in new[] { 1.15f, 1.45f, 1.8f })
            {
                foreach (float h in new[] { 0.1f, 0.35f, 0.7f })
                {
                    // A point is inside a triangle when its cross products with all three edges,
                    // in the along-height plane, share a sign; requiring exactly one hit rules out
                    // both gaps and overlaps.
                    int covering = triangles.Count(t =>
                    {
                        var sides = Enumerable.Range(0, 3).Select(i => (along(t[(i + 1) % 3]) - along(t[i])) * (h - t[i].Y)
                            - (t[(i + 1) % 3].Y - t[i].Y) * (u - along(t[i]))).ToArray();
                        return sides.All(v => v > 0) || sides.All(v => v < 0);
                    });
                    Assert.True(covering == 1, string.Format("point ({0}, {1}) on the wall is covered {2} times", u, h, covering));
                }
            }
        }
    }
}
