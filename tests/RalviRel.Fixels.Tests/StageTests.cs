/*
 * Loads stages through a game state, as the Editor does, and checks what they contain and how they
 * draw. StageState builds a TestGame, loads the stage and pushes itself, so Frame updates and
 * draws the stage. Start copies the Editor's data to a new folder first, while Load reuses the
 * current folder, so a test can write its own files in between. WriteStage, Field, Vector and
 * Entity build the XML for terrain and spawned entities.
 */
using System;
using System.Globalization;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Resources;
using RalviRel.Fixels.Core;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.World;
using RalviRel.Fixels.World.Entities;
using Xunit;
using static RalviRel.Fixels.Tests.StageState;

namespace RalviRel.Fixels.Tests
{
    /// <summary>
    /// A game state that updates and draws a stage, as the Editor's TestState does.
    /// </summary>
    public class StageState : GameState
    {
        public Stage Stage { get; private set; }
        public TestGame TestGame { get { return (TestGame)Game; } }

        /// <summary>
        /// Called only through Start and Load. Each call builds a new TestGame from the working
        /// directory.
        /// </summary>
        StageState(TestGame game, string map)
            : base(game)
        {
            Stage = new Stage(game);
            Stage.Load(map);
            game.AddState(this);
        }

        public static StageState Start(string map)
        {
            Harness.NewFolder();
            return Load(map);
        }

        public static StageState Load(string map)
        {
            return new StageState(TestGame.Start(), map);
        }

        // A 1x1 flat terrain (more cells than it holds when cells > 1); a null spawn leaves out Spawn.xml.
        public static void WriteStage(string map, string spawn, int cells = 1)
        {
            // The terrain is declared 1x1 but receives `cells` cell elements, so a value of 2
            // gives it more cells than it holds.
            string path = "Content/Stages/" + map + "/";
            string cell = "<cell top-left=\"0\" top-right=\"0\" bottom-left=\"0\" bottom-right=\"0\" material=\"Stone\"/>";
            Harness.Write(path + "Stage.xml", "<stage><name>" + map + "</name></stage>");
            Harness.Write(path + "Terrain.xml", "<terrain width=\"1\" height=\"1\" default-material=\"Stone\">" + string.Concat(Enumerable.Repeat(cell, cells)) + "</terrain>");
            Harness.Write(path + "Spawn.xml", "<entities>" + spawn + "</entities>");
        }

        public static string Field(string name, params object[] values)
        {
            // Each value goes into its own value element, formatted with the invariant culture so
            // 0.5 stays "0.5". Several values make an array, and nested Field strings make a
            // struct.
            return "<field name=\"" + name + "\">" + string.Concat(values.Select(v => "<value>" + string.Format(CultureInfo.InvariantCulture, "{0}", v) + "</value>")) + "</field>";
        }

        public static string Vector(string name, float x, float y)
        {
            return Field(name, Field("X", x) + Field("Y", y));
        }

        public static string Entity(string type, params string[] fields)
        {
            return "<entity type=\"" + type + "\">" + string.Concat(fields) + "</entity>";
        }

        public override void Update(float delta)
        {
            // The stage is updated before the base state logic runs.
            Stage.Update(delta);
            base.Update(delta);
        }

        public override void Draw()
        {
            Stage.Draw();
            base.Draw();
        }
    }

    /// <summary>
    /// Carries an int field, a string property, float and string arrays and a struct array, so one
    /// entity exercises every kind of field the loader fills.
    /// </summary>
    public class ProbeEntity : Entity
    {
        public int Count;
        public string Label { get; set; }
        public float[] Weights;
        public string[] Tags;
        public Vector2[] Points;

        public ProbeEntity(EntityHandle handle, Stage stage)
            : base(handle, stage)
        {
        }
    }

    public class StageTests
    {
        /// <summary>
        /// Assembly-qualified type names, as the type attribute of an entity element takes them.
        /// </summary>
        const string Probe = "RalviRel.Fixels.Tests.ProbeEntity, RalviRel.Fixels.Tests";
        const string Water = "RalviRel.Fixels.World.Entities.WaterEntity, RalviRel.Fixels";

        [Fact]
        public void TestStageLoadsItsEntitiesAndDrawsTerrainByMaterialThenWaterThenVectors()
        {
            var state = StageState.Start("Test");
            Stage stage = state.Stage;
            // One frame fills DrawCalls for the assertions below.
            state.TestGame.Frame();

            Assert.True(stage.IsLoaded);
            Assert.Equal("Test", stage.MapName);
            var grass = Assert.IsType<GrassEmitterEntity>(stage.GetEntityByHandle(stage.GetHandlesByName("Grass").Single()));
            Assert.Equal(12, grass.Density);
            var clouds = Assert.IsType<CloudEmitterEntity>(stage.GetEntityByHandle(stage.GetHandlesByName("Clouds").Single()));
            Assert.Equal(3f, clouds.Height, 3);
            var water = Assert.IsType<WaterEntity>(stage.GetEntityByHandle(stage.GetHandlesByName("Water").Single()));
            Assert.Equal(16, water.ParticleCount);

            // WaterEntity has no Skeleton.xml of its own, so it gets Entities/Entity's.
            EntityDescriptionData data = stage.GetEntityDataByHandle(water.Handle);
            Assert.Equal(0, data.Skeleton.GetBoneIndexByName("root"));
            Assert.NotNull(data.GetResource("Water/water"));

            var draws = state.TestGame.GraphicsDevice.DrawCalls;
            // Terrain draws come first, one per material, Stone then Grass, followed by water. The
            // vector draws after them are 12 grass blades, 4 clouds and 16 water particles.
            Assert.Equal(new[] { "Renderers/Terrain/Stone.xml", "Renderers/Terrain/Grass.xml", "Renderers/Water/Shader.xml" },
                draws.Take(3).Select(d => ResourceManager.GetPath(d.Shader)));
            Assert.Equal(12 + 4 + 16, draws.Skip(3).Count(d => ResourceManager.GetPath(d.Shader) == "Renderers/Vector/Shader.xml"));
            // 4 pool quads, then 16 walls down the outer border and 8 down into the pool.
            Assert.Equal(4 * 6 + 24 * 6, draws[0].IndexCount);
            // The 12 Grass cells all lie at height 1 and are drawn with the identity world matrix.
            Assert.Equal(12 * 6, draws[1].IndexCount);
            Assert.All((TerrainVertex[])draws[1].Binding.VertexBuffer.Data, v => Assert.Equal(1f, v.Position.Y, 3));
            Assert.Equal(Matrix.Identity, draws[1].Parameters["terrain_World"]);
            Assert.Equal(4f, draws[1].Parameters["terrain_CurveFactor"]);
            Assert.Equal(stage.RenderManager.GetProperty<Matrix>("3D/Projection"), draws[1].Parameters["terrain_Projection"]);
        }

        [Fact]
        public void EntitiesAreBuiltFromPrimitiveStringStructAndArrayFieldsWithTheirOwnSkeleton()
        {
            Harness.NewFolder();
            // ProbeEntity gets its own Description.xml and Skeleton.xml, so it does not take
            // Entities/Entity's skeleton: hand is bone 0 and root is absent.
            Harness.Write("Content/Entities/ProbeEntity/Description.xml", "<description/>");
            Harness.Write("Content/Entities/ProbeEntity/Skeleton.xml",
                "<skeleton><bones><bone name=\"hand\" parent=\"0\" x=\"0\" y=\"0\" rotation=\"0\" anchor-x=\"0\" anchor-y=\"0\"/></bones>" +
                "<z-order><reference bone=\"1\"/></z-order><animations/></skeleton>");
            string point = Field("X", 3) + Field("Y", 4);
            // The field named Unknown matches no member and must not stop loading. The second
            // entity sets only its Name.
            WriteStage("Probe", Entity(Probe, Field("Name", "Probe"), Field("Count", 7), Field("Label", "seven"),
                Vector("Position", 1.5f, -2f), Field("Weights", 0.5, 2), Field("Tags", "a", "b", "c"), Field("Points", point, point),
                Field("Unknown", "x")) + Entity(Probe, Field("Name", "Probe")));
            Stage stage = StageState.Load("Probe").Stage;

            EntityHandle[] handles = stage.GetHandlesByName("Probe");
            // Handles are numbered from 1 in spawn order.
            Assert.Equal(new[] { 1, 2 }, handles.Select(h => h.ToInt32()));
            var probe = Assert.IsType<ProbeEntity>(stage.GetEntityByHandle(handles[0]));
            Assert.Equal(7, probe.Count);
            Assert.Equal("seven", probe.Label);
            Assert.Equal(-2f, probe.Position.Y, 3);
            Assert.Equal(new[] { 0.5f, 2f }, probe.Weights);
            Assert.Equal(new[] { "a", "b", "c" }, probe.Tags);
            Assert.Equal(4f, probe.Points[1].Y, 3);
            var skeleton = stage.GetEntityDataByHandle(handles[0]).Skeleton;
            Assert.Equal(0, skeleton.GetBoneIndexByName("hand"));
            Assert.Equal(-1, skeleton.GetBoneIndexByName("root"));
        }

        [Theory]
        [InlineData(1, "RalviRel.Fixels.World.NoSuchEntity, RalviRel.Fixels")]
        [InlineData(2, "")]
        public void BrokenStageUnloadsEverythingAndRethrows(int cells, string secondType)
        {
            // With an unknown entity type, or with more cells than the terrain holds.
            Stage stage = StageState.Start("Test").Stage;
            // Keeps a handle from the first stage to show that it is gone after the failed load.
            EntityHandle water = stage.GetHandlesByName("Water").Single();
            string spawn = Entity(Water, Field("Name", "Water"), Field("TileSize", 1)) + (secondType == "" ? "" : Entity(secondType));
            WriteStage("Broken", spawn, cells);

            // Loading another map over a loaded stage must throw and leave neither stage behind.
            Assert.ThrowsAny<Exception>(() => stage.Load("Broken"));

            Assert.False(stage.IsLoaded);
            Assert.Null(stage.Terrain);
            Assert.Empty(stage.GetHandlesByName("Water"));
            Assert.False(stage.IsHandleValid(water));
            Assert.Null(stage.GetEntityByHandle(water));
            Assert.Null(stage.GetEntityDataByHandle(water));
        }

        [Fact]
        public void CameraSpringsTowardItsTargetAndLooksAtIt()
        {
            var state = StageState.Start("Test");
            Camera camera = state.Stage.Camera;
            // The camera follows the Clouds entity. One 0.25 s update moves it part of the way, to
            // (1, 1.5, 1).
            camera.Target(state.Stage.GetHandlesByName("Clouds").Single());

            state.Stage.Update(0.25f);

            Assert.Equal(1f, camera.Position.X, 3);
            Assert.Equal(1.5f, camera.Position.Y, 3);
            Assert.Equal(1f, camera.Position.Z, 3);

            state.TestGame.Frame();
            Matrix view = camera.GetMatrix();
            // The terrain is drawn with the camera's current view matrix.
            Assert.Equal(view, state.TestGame.GraphicsDevice.DrawCalls[0].Parameters["terrain_View"]);
            // In view space the camera's Position lies Distance straight ahead. So Position is the
            // point looked at, and the eye sits Distance behind it.
            Assert.Equal(-camera.Distance, Vector3.Transform(camera.Position, view).Z, 3);
            // Through the frustum matrix, the looked-at point lands in the centre of the screen
            // and inside the depth range.
            Vector3 clip = Vector3.Transform(camera.Position, camera.GetFrustum().Matrix);
            Assert.Equal(0f, clip.X, 3);
            Assert.Equal(0f, clip.Y, 3);
            Assert.InRange(clip.Z, -1f, 1f);
        }
    }
}
