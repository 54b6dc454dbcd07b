/*
 * Checks skeletal and cue-driven animation: a skeleton parsed from inline XML, frame stepping and
 * finish events in each loop mode, pausing, property fades from a cue collection, and an entity's
 * animation switching, bone attachments and tilt turns on a loaded stage. Mark and Probe write
 * what they are applied or pre-drawn with into a list the test owns. Marks builds a cue animation
 * of numbered marks, and LoadWater loads the "Test" stage after Harness.NewFolder and hands back
 * its "Water" entity data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RalviRel.Algae;
using RalviRel.Fixels.Cue;
using RalviRel.Fixels.Graphics;
using RalviRel.Fixels.World;
using Xunit;

namespace RalviRel.Fixels.Tests
{
    public class AnimationTests
    {
        /// <summary>
        /// Bone parents and bone references are 1-based here, with parent 0 meaning none, so the
        /// test expects parents -1, 0 and 1. A bone's place in z-order becomes its depth: arm is
        /// listed first, so it gets depth 0.
        /// </summary>
        const string SkeletonXml = @"<skeleton>
  <bones>
    <bone name='body' parent='0' x='1' y='2' rotation='0' anchor-x='0' anchor-y='0'/>
    <bone name='arm' parent='1' x='0' y='0' rotation='0.5' anchor-x='3' anchor-y='0'/>
    <bone name='hand' parent='2' x='1' y='0' rotation='0' anchor-x='0' anchor-y='0'/>
  </bones>
  <z-order><reference bone='2'/><reference bone='1'/><reference bone='3'/></z-order>
  <animations>
    <animation name='Wave'>
      <frames>
        <frame><bone-frame bone='1' x='0' y='0' rotation='0'/><bone-frame bone='2' x='0' y='0' rotation='0'/></frame>
        <frame><bone-frame bone='1' x='4' y='0' rotation='0'/><bone-frame bone='2' x='0' y='0' rotation='1'/></frame>
      </frames>
    </animation>
  </animations>
</skeleton>";

        public class Lamp
        {
            public float Brightness { get; set; }
        }

        /// <summary>
        /// Records its own id and the mu it was applied with each time it runs, so the log shows
        /// which frame ran and how far into it.
        /// </summary>
        class Mark : CueEvent
        {
            readonly int id;
            readonly List<(int Id, float Mu)> log;

            public Mark(int id, List<(int, float)> log)
            {
                this.id = id;
                this.log = log;
            }

            public override void Apply(float mu)
            {
                log.Add((id, mu));
            }
        }

        /// <summary>
        /// Logs "name:priority" when it is pre-drawn, so the log order is the draw queue order.
        /// </summary>
        class Probe : DescriptionData
        {
            readonly string name;
            readonly List<string> log;

            public Probe(string name, List<string> log)
            {
                this.name = name;
                this.log = log;
            }

            public override void PreDraw(float depth, int priority, Matrix transform, RenderManager renderManager)
            {
                log.Add(name + ":" + priority);
            }
        }

        /// <summary>
        /// Puts count marks under the single cue "walk"; the loop test reads each mark as one
        /// frame.
        /// </summary>
        static Animation Marks(List<(int, float)> log, int count)
        {
            var cues = new CueCollection();
            cues.AddCue("walk", Enumerable.Range(0, count).Select(i => (CueEvent)new Mark(i, log)).ToArray());
            return cues.CreateAnimation("walk");
        }

        /// <summary>
        /// Returns the stage as well as the data, because Draw and Update are driven through the
        /// stage.
        /// </summary>
        static (Stage Stage, EntityDescriptionData Data) LoadWater()
        {
            Harness.NewFolder();
            var stage = new Stage(TestGame.Start());
            stage.Load("Test");
            return (stage, stage.GetEntityDataByHandle(stage.GetHandlesByName("Water")[0]));
        }

        [Fact]
        public void SkeletonFromFileBlendsEachFrameIntoTheNextAndCombinesChildWithParent()
        {
            var skeleton = Skeleton.FromStream(new MemoryStream(Encoding.UTF8.GetBytes(SkeletonXml)));
            Assert.Equal(new[] { -1, 0, 1 }, skeleton.Select(b => b.Parent));
            Assert.Equal(new[] { 1, 0, 2 }, skeleton.Select(b => b.Depth));
            Assert.Equal(1, skeleton.GetBoneIndexByName("arm"));
            Assert.Equal(-1, skeleton.GetBoneIndexByName("leg"));
            Assert.Null(skeleton.CreateAnimation("Run"));

            var wave = skeleton.CreateAnimation("Wave");
            // Traced: body x goes from 0 toward 4, so 0.25 gives 1, plus bind x 1 gives 2. Arm
            // rotation goes from 0 toward 1, so 0.25 gives 0.25, plus bind 0.5 gives 0.75.
            wave.Update(0.25f);
            var pose = skeleton.CurrentPose;
            Assert.Equal(2.0f, pose[0].Transform.Position.X, 3);
            Assert.Equal(0.75f, pose[1].Transform.Angle, 3);
            // The hand is in no frame, so it stays in its bind transform.
            Assert.Equal(1.0f, pose[2].Transform.Position.X, 3);
            // The expected values fit a turn of 0.75 about the arm's anchor (3, 0), then the
            // body's offset (2, 2): 3 + cos 0.75 + 2 and 0 + sin 0.75 + 2.
            var tip = Vector3.Transform(new Vector3(4, 0, 0), pose.GetTransforms()[1]);
            Assert.Equal(5.0f + (float)Math.Cos(0.75), tip.X, 3);
            Assert.Equal(2.0f + (float)Math.Sin(0.75), tip.Y, 3);

            // Second frame, halfway back to the first: the last key frame wraps round.
            wave.Update(1.0f);
            wave.Update(0.5f);
            // Time is now 1.75, so frame 2 is halfway back to frame 1. Body x is lerp(4, 0, 0.5) +
            // 1 = 3, and arm rotation is lerp(1, 0, 0.5) + 0.5 = 1.
            Assert.Equal(3.0f, pose[0].Transform.Position.X, 3);
            Assert.Equal(1.0f, pose[1].Transform.Angle, 3);
        }

        /// <summary>
        /// Each update of 1.0 moves exactly one frame, and the first update already lands on frame
        /// 1. Rock repeats the end frame as it turns, giving 1, 2, 2, 1, 0, 0. Both modes fire
        /// finished once every three frames.
        /// </summary>
        [Theory]
        [InlineData(AnimationLoopMode.Loop, false, "120120120")]
        [InlineData(AnimationLoopMode.Loop, true, "210210210")]
        [InlineData(AnimationLoopMode.Rock, false, "122100122")]
        [InlineData(AnimationLoopMode.Rock, true, "012210012")]
        public void AnimationStepsThroughFramesAndFinishesOncePerPass(AnimationLoopMode mode, bool reversed, string frames)
        {
            var log = new List<(int, float)>();
            var animation = Marks(log, 3);
            animation.LoopMode = mode;
            int finished = 0;
            animation.AnimationFinished += (s, e) => finished++;
            if (reversed)
            {
                animation.Reverse();
            }

            for (int i = 0; i < 9; i++)
            {
                animation.Update(1.0f);
            }

            Assert.Equal(frames, string.Concat(log.Select(e => e.Item1)));
            Assert.Equal(3, finished);
        }

        [Fact]
        public void PausedAnimationNeitherAppliesNorAdvancesUntilPlayed()
        {
            var log = new List<(int, float)>();
            var animation = Marks(log, 2);
            // Time is counted while playing only: 0.5 before the pause plus 0.25 after it gives mu
            // 0.75, still in frame 0. The paused 5.0 adds no entry and no time.
            animation.Update(0.5f);
            animation.Pause();
            animation.Update(5.0f);
            Assert.True(animation.IsPaused);
            Assert.Single(log);

            animation.Play();
            animation.Update(0.25f);
            Assert.Equal((0, 0.75f), log[1]);
        }

        [Fact]
        public void CueCollectionFadesLampBrightnessWithFirstCueUnderNameWinning()
        {
            var lamp = new Lamp();
            var other = new Lamp();
            var cues = new CueCollection();
            // Both cues share the name "fade". Only the first one runs, which is why
            // other.Brightness stays at 0 rather than becoming 5.
            cues.AddCue("fade", new KeyFrame(new SingleLinearChannel<Lamp>(new AnimatableInstance(lamp), "Brightness") { From = 2, To = 10 }));
            cues.AddCue("fade", new KeyFrame(new SingleLinearChannel<Lamp>(new AnimatableInstance(other), "Brightness") { From = 5, To = 5 }));
            Assert.Null(cues.CreateAnimation("dim"));

            var fade = cues.CreateAnimation("fade");
            // Brightness is 2 + (10 - 2) * mu: 0.25 gives 4, and after another 0.5 (mu 0.75) it
            // gives 8.
            fade.Update(0.25f);
            Assert.Equal(4.0f, lamp.Brightness, 3);
            fade.Update(0.5f);
            Assert.Equal(8.0f, lamp.Brightness, 3);
            Assert.Equal(0.0f, other.Brightness, 3);
        }

        [Fact]
        public void EntityDataSwitchesToKnownAnimationsOnly()
        {
            var (_, data) = LoadWater();
            Assert.True(data.SwitchAnimation("Idle"));
            Assert.Equal("Idle", data.CurrentAnimation.Name);
            // The current animation's frame length follows data.FrameDuration, both when switching
            // and after a later change.
            Assert.Equal(data.FrameDuration, data.CurrentAnimation.FrameDuration, 3);
            data.FrameDuration = 2.0f;
            Assert.Equal(2.0f, data.CurrentAnimation.FrameDuration, 3);

            // A failed switch clears the current animation as well as returning false.
            Assert.False(data.SwitchAnimation("Fly"));
            Assert.Null(data.CurrentAnimation);
        }

        [Fact]
        public void DataAttachedToKnownBoneIsQueuedInDepthIndexOrder()
        {
            var (stage, data) = LoadWater();
            var log = new List<string>();
            // Attached at index 2 and then index 1, yet "front" (index 1) is drawn first; both
            // come out with priority 0. The unknown bone "tail" returns false, and its probe is
            // never drawn.
            Assert.True(data.AttachDataToBone("root", 2, new Probe("back", log)));
            Assert.True(data.AttachDataToBone("root", 1, new Probe("front", log)));
            Assert.False(data.AttachDataToBone("tail", 0, new Probe("lost", log)));

            stage.Draw();

            Assert.Equal(new[] { "front:0", "back:0" }, log);
        }

        [Fact]
        public void BoneDataTurnsAboutYAsTheTiltTransitionRuns()
        {
            var (stage, data) = LoadWater();
            var device = stage.GraphicsDevice;
            var water = (VectorDescription)data.GetResource("Water/water").GetDescription();
            data.SetParticleArray(null);
            data.AttachDataToBone("root", 0, new DescriptionDataWrapper<VectorDescription, VectorRenderer>(water));
            // The test relies on BeginFrame leaving only this frame's draw calls, so that Single
            // finds one call bound to the water buffer. It then reads the world matrix set on that
            // call.
            Func<Matrix> world = () =>
            {
                device.BeginFrame();
                stage.Draw();
                return (Matrix)device.DrawCalls.Single(d => d.Binding == water.Collection.BufferBinding).Parameters["vector_World"];
            };
            var facing = world();

            // Angles are relative to the first frame: pi after one frame with no tilt, back to 0
            // after a frame tilted to +X and still 0 when that tilt repeats, and pi/2 halfway
            // through a frame tilted to -X.
            stage.Update(data.FrameDuration);
            AssertTurned(Math.PI, facing, world());

            data.SetTilt(new Vector2(1, 0));
            stage.Update(data.FrameDuration);
            AssertTurned(0, facing, world());

            data.SetTilt(new Vector2(1, 0));
            stage.Update(data.FrameDuration);
            AssertTurned(0, facing, world());

            data.SetTilt(new Vector2(-1, 0));
            stage.Update(data.FrameDuration / 2);
            AssertTurned(Math.PI / 2, facing, world());
        }

        static void AssertTurned(double angle, Matrix from, Matrix to)
        {
            // The water entity stands on the Y axis, so the turn about it is a plain rotation.
            var expected = Matrix.Rotation(Vector3.UnitY, (float)angle);
            // Since A * B applies B first, this is the change applied on top of from. Only the
            // entries of a turn about Y and the X/Z translation are compared, the translation
            // being 0 in the expected rotation.
            var turn = to * Matrix.Invert(from);
            var e = new[] { expected.M11, expected.M13, expected.M22, expected.M31, expected.M33, expected.M14, expected.M34 };
            var a = new[] { turn.M11, turn.M13, turn.M22, turn.M31, turn.M33, turn.M14, turn.M34 };
            for (int i = 0; i < e.Length; i++)
            {
                Assert.Equal(e[i], a[i], 3);
            }
        }
    }
}
