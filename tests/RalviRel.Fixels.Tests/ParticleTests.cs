/*
 * Builds small stages on a sloped 4x4 terrain, each holding one grass or cloud emitter, runs them
 * for some frames and inspects the vector draw calls. LoadStage writes the stage files under the
 * working directory and loads them. DrawVectors starts each frame afresh, so only the last frame's
 * draws are returned. The tests check that blades stand on the terrain in a layout fixed by the
 * seed, and that cloud alpha follows each particle's age.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Algae.Resources;
using RalviRel.Fixels.World;
using Xunit;

namespace RalviRel.Fixels.Tests
{
    public class ParticleTests
    {
        /// <summary>
        /// Placeholder {0} is the kind (Grass or Cloud), {1} the seed and {2} the density. The
        /// emitter covers a 4x4 area at (2,2) with height 3.
        /// </summary>
        const string Emitter = "<entity type=\"RalviRel.Fixels.World.Entities.{0}EmitterEntity, RalviRel.Fixels\">"
            + "<field name=\"Name\"><value>{0}</value></field>"
            + "<field name=\"Position\"><value><field name=\"X\"><value>2</value></field><field name=\"Y\"><value>2</value></field></value></field>"
            + "<field name=\"Size\"><value><field name=\"X\"><value>4</value></field><field name=\"Y\"><value>4</value></field></value></field>"
            + "<field name=\"Height\"><value>3</value></field><field name=\"Seed\"><value>{1}</value></field>"
            + "<field name=\"Density\"><value>{2}</value></field><field name=\"{0}Descriptions\"><value>2</value></field></entity>";

        /// <summary>
        /// Terrain height at a grid corner; for example (4,4) gives 2 + 1 = 3.
        /// </summary>
        static float Slope(int x, int y)
        {
            return x * 0.5f + y * 0.25f;
        }

        // Loads a stage over a 4x4 terrain sloping as x / 2 + y / 4, holding one Grass or Cloud emitter.
        static Stage LoadStage(TestGame game, string kind, int seed, int density)
        {
            // Cells are listed row by row with x varying fastest. Cell (1,0) gets corners 0.5,
            // 1.0, 0.75 and 1.25.
            string cells = string.Concat(from y in Enumerable.Range(0, 4)
                                         from x in Enumerable.Range(0, 4)
                                         select string.Format(CultureInfo.InvariantCulture,
                                             "<cell top-left=\"{0}\" top-right=\"{1}\" bottom-left=\"{2}\" bottom-right=\"{3}\" material=\"Grass\"/>",
                                             Slope(x, y), Slope(x + 1, y), Slope(x, y + 1), Slope(x + 1, y + 1)));
            // The seed is part of the name, so each seed gets its own stage folder. Loading the
            // same seed again overwrites the same files.
            string name = kind + seed;
            Harness.Write("Content/Stages/" + name + "/Stage.xml", "<stage><name>" + name + "</name></stage>");
            Harness.Write("Content/Stages/" + name + "/Terrain.xml", "<terrain width=\"4\" height=\"4\" default-material=\"Grass\">" + cells + "</terrain>");
            Harness.Write("Content/Stages/" + name + "/Spawn.xml", "<entities>" + string.Format(Emitter, kind, seed, density) + "</entities>");
            var stage = new Stage(game);
            stage.Load(name);
            return stage;
        }

        // Updates and draws the stage for some frames, and gives the last frame's vector draws.
        static DrawCall[] DrawVectors(TestGame game, Stage stage, float delta, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // BeginFrame empties the device's record of the frame, so DrawCalls holds only the
                // last frame's calls.
                game.GraphicsDevice.BeginFrame();
                stage.Update(delta);
                stage.Draw();
            }
            return game.GraphicsDevice.DrawCalls.Where(d => ResourceManager.GetPath(d.Shader) == "Renderers/Vector/Shader.xml").ToArray();
        }

        static string Layout(TestGame game, int seed)
        {
            var draws = DrawVectors(game, LoadStage(game, "Grass", seed, 12), 0.0f, 1);
            // M14, M24 and M34 are the translation column of each blade's world matrix. The joined
            // string records where every blade was placed.
            return string.Join(";", draws.Select(d => (Matrix)d.Parameters["vector_World"]).Select(w => string.Format(CultureInfo.InvariantCulture, "{0:F3},{1:F3},{2:F3}", w.M14, w.M24, w.M34)));
        }

        [Fact]
        public void GrassBladesStandOnTheTerrainInASeededLayout()
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            var stage = LoadStage(game, "Grass", 1, 12);

            var draws = DrawVectors(game, stage, 0.0f, 1);
            Assert.Equal(12, draws.Length);
            foreach (var draw in draws)
            {
                var world = (Matrix)draw.Parameters["vector_World"];
                var vertices = (QuadraticPathVertex[])draw.Binding.VertexBuffer.Data;
                var indices = ((uint[])draw.Binding.IndexBuffer.Data).Skip(draw.StartIndex).Take(draw.IndexCount);
                // The root is the lowest world Y among the blade's indexed vertices, using the
                // matrix's second row. Path vertices are 2D, so there is no Z term.
                float root = indices.Min(i => world.M21 * vertices[i].Position.X + world.M22 * vertices[i].Position.Y + world.M24);
                Assert.Equal(stage.Terrain.GetHeight(world.M14, world.M34), root, 3);
            }
            // More than one distinct X shows the blades are spread out, not stacked on one spot.
            Assert.True(draws.Select(d => ((Matrix)d.Parameters["vector_World"]).M14).Distinct().Count() > 1);

            // The same seed must give the same layout, and a different seed a different one.
            Assert.Equal(Layout(game, 1), Layout(game, 1));
            Assert.NotEqual(Layout(game, 1), Layout(game, 5));
        }

        [Fact]
        public void CloudsDrawWithTheirFadedAlpha()
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            var stage = LoadStage(game, "Cloud", 2, 4);
            var clouds = stage.GetEntityByHandle(stage.GetHandlesByName("Cloud")[0]);
            // Particles is non-public, so reflection reads it to get each particle's Age.
            var particles = (Particle[])typeof(ParticleEmitterEntity).GetProperty("Particles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(clouds);
            for (int frame = 1; frame <= 2; frame++)
            {
                // Both lists are sorted because the draw order need not follow the particle order.
                // For Age 2 in frame 1, sin(0.25 × 2) = 0.479, which gives alpha 0.740.
                var alphas = DrawVectors(game, stage, 0.25f, 1).Select(d => (double)((Color)d.Parameters["vector_Fill"]).Alpha).OrderBy(a => a).ToArray();
                var expected = particles.Select(p => (Math.Sin(frame * 0.25 * p.Age) + 1) / 2).OrderBy(a => a).ToArray();
                Assert.Equal(expected.Length, alphas.Length);
                // At least one cloud must be drawn visibly faded.
                Assert.Contains(alphas, a => a < 0.9);
                for (int i = 0; i < expected.Length; i++)
                {
                    Assert.Equal(expected[i], alphas[i], 3);
                }
            }
        }
    }
}
