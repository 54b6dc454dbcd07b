/*
 * Tests WaterEntity and the water renderer through stages run in a test game. StartPond writes an
 * entity description and a one-entity stage for WaterProbe, which exposes particle positions. The
 * tests check the water plane draw and its vertex grid, where the water particles are placed and
 * drawn, and how the particle transform drifts over updates.
 */
using System;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Resources;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.World;
using RalviRel.Fixels.World.Entities;
using Xunit;
using static RalviRel.Fixels.Tests.StageState;

namespace RalviRel.Fixels.Tests
{
    public class WaterTests
    {
        /// <summary>
        /// Exposes the particle positions so the tests can compare where the tiles are placed.
        /// </summary>
        public class WaterProbe : WaterEntity
        {
            public Vector3[] Tiles { get { return Particles.Select(p => p.Position).ToArray(); } }

            public WaterProbe(EntityHandle handle, Stage stage)
                : base(handle, stage)
            {
            }
        }

        /// <summary>
        /// The description marks the Water data as a particle collection over the WaterEntity art,
        /// so one copy of the art is drawn per particle. Direction (1,2) and SpeedMultiplier 0.5
        /// drive the drift test.
        /// </summary>
        static StageState StartPond(float x, float y, float size, float tileSize)
        {
            Harness.NewFolder();
            Harness.Write("Content/Entities/WaterProbe/Description.xml", "<description><data id=\"Water\" filename=\"../WaterEntity/Water.svg\" " +
                "type=\"RalviRel.Fixels.Graphics.VectorDescriptionCollection, RalviRel.Fixels\" particle-collection=\"true\"/></description>");
            WriteStage("Pond", Entity("RalviRel.Fixels.Tests.WaterTests+WaterProbe, RalviRel.Fixels.Tests", Field("Name", "Water"),
                Vector("Position", x, y), Vector("Size", size, size), Field("TileSize", tileSize), Vector("Direction", 1f, 2f), Field("SpeedMultiplier", 0.5)));
            return StageState.Load("Pond");
        }

        [Fact]
        public void WaterPlaneIsDrawnWithTheStageWaterSettingsAndQuadsInsideItsGrid()
        {
            var state = StageState.Start("Test");
            state.TestGame.Frame();

            var draw = state.TestGame.GraphicsDevice.DrawCalls.Single(d => ResourceManager.GetPath(d.Shader) == "Renderers/Water/Shader.xml");
            Assert.Equal(8f, ((Vector2)draw.Parameters["water_Scale"]).X, 3);
            Assert.Equal(-2f, ((Vector2)draw.Parameters["water_Offset"]).Y, 3);
            Assert.Equal(0.5f, (float)draw.Parameters["water_Height"], 3);
            Assert.Equal(1f / 60f / 32f, ((Vector2)draw.Parameters["water_Time"]).X, 6);

            // The plane is a 64 by 64 vertex grid ending at (1,1), with two triangles per grid
            // square, so 6 × 63 × 63 indices.
            const int quality = 64;
            var vertices = (WaterVertex[])draw.Binding.VertexBuffer.Data;
            Assert.Equal(quality * quality, vertices.Length);
            Assert.Equal(new Vector2(1f, 1f), vertices[quality * quality - 1].Position);
            var indices = (uint[])draw.Binding.IndexBuffer.Data;
            Assert.Equal(6 * (quality - 1) * (quality - 1), indices.Length);
            Assert.All(indices, i => Assert.InRange(i, 0u, (uint)(quality * quality - 1)));
            // A vertex's column is its index modulo 64; a triangle spanning more than one column
            // would join the end of one row to the start of the next.
            for (int t = 0; t < indices.Length; t += 3)
            {
                var columns = indices.Skip(t).Take(3).Select(i => (int)(i % quality)).ToArray();
                Assert.True(columns.Max() - columns.Min() <= 1, "triangle " + t / 3 + " spans columns " + string.Join(",", columns));
            }
        }

        [Fact]
        public void WaterTilesFillTheSurfaceFromPositionToPositionPlusSize()
        {
            float x = 2f, y = 3f, size = 10f, tileSize = 2f;
            // side = size / tileSize = 10 / 2 = 5 tiles per side.
            int side = 5;
            var state = StartPond(x, y, size, tileSize);
            state.TestGame.Frame();

            var water = (WaterProbe)state.Stage.GetEntityByHandle(state.Stage.GetHandlesByName("Water").Single());
            Assert.Equal(side * side, water.ParticleCount);
            // Tiles start at Position and step by TileSize: x 2, 4, 6, 8, 10 and z 3, 5, 7, 9, 11.
            // The last tile begins at Position + Size − TileSize, so the tiles fill up to Position
            // + Size.
            var expected = from i in Enumerable.Range(0, side) from j in Enumerable.Range(0, side) select (x + i * tileSize, y + j * tileSize);
            // The particle's Z carries the stage's second coordinate, and the pairs are sorted so
            // that particle order does not matter.
            Assert.Equal(expected.OrderBy(p => p), water.Tiles.Select(p => (p.X, p.Z)).OrderBy(p => p));
            // The art's bottom-left corner (0, 128) is where particle collections place the particle.
            var drawn = state.TestGame.GraphicsDevice.DrawCalls
                .Where(d => ResourceManager.GetPath(d.Shader) == "Renderers/Vector/Shader.xml")
                .Select(d => Vector3.Transform(new Vector3(0f, 128f, 0f), (Matrix)d.Parameters["vector_World"]))
                .ToList();
            Assert.Equal(side * side, drawn.Count);
            Assert.All(drawn, p =>
            {
                Assert.InRange(p.X, x - 1e-3f, x + size - tileSize + 1e-3f);
                Assert.InRange(p.Z, y - 1e-3f, y + size - tileSize + 1e-3f);
            });
        }

        [Fact]
        public void WaterDriftsAlongItsDirectionAndRestartsOnceCurrentReachesOne()
        {
            var state = StartPond(0f, 0f, 2f, 1f);
            var data = state.Stage.GetEntityDataByHandle(state.Stage.GetHandlesByName("Water").Single());

            // In this stage each one-second update adds 0.5 to the current, and once it reaches 1
            // the next update starts over at 0.5. The transform translates by Direction times the
            // current, with the direction's second component on z.
            foreach (float current in new[] { 0.5f, 1f, 0.5f })
            {
                state.Stage.Update(1f);
                Assert.Equal(1f * current, data.ParticleTransform.M14, 3);
                Assert.Equal(2f * current, data.ParticleTransform.M34, 3);
            }
        }
    }
}
