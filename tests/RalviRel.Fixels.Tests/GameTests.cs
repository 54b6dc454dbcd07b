/*
 * Drives the game's input, state stack and transitions directly, without a window. Recorder logs
 * every callback together with the state stored at that moment, which shows whether stored state
 * changes before handlers run. CountingState logs each update and draw, which exposes the order in
 * which the game visits its states. Tests that need configuration or content first call
 * Harness.NewFolder and TestGame.Start.
 */
using System;
using System.Collections.Generic;
using RalviRel.Algae;
using RalviRel.Algae.Platform;
using RalviRel.Fixels.Core;
using RalviRel.Fixels.Input;
using RalviRel.Fixels.World;
using Xunit;

namespace RalviRel.Fixels.Tests
{
    public class GameTests
    {
        /// <summary>
        /// One joystick handle shared by all tests so that Recorder can look up its state in the
        /// reconfiguration callback.
        /// </summary>
        static readonly JoystickHandle Pad = new JoystickHandle(1);

        /// <summary>
        /// Input must be set before any event arrives, because every raw callback reads the current
        /// state back through it.
        /// </summary>
        class Recorder : IInputHandler, IRawKeyboardInputHandler, IRawMouseInputHandler, IRawJoystickInputHandler
        {
            public InputManager Input;
            public List<string> Log = new List<string>();

            public void OnCommandPressed(InputEventArgs e) => Log.Add($"pressed {e.Identifier} {e.Position}");
            public void OnCommandReleased(InputEventArgs e) => Log.Add($"released {e.Identifier} {e.Position}");
            /// <summary>
            /// Reading KeyboardState here rather than from the event shows the state the manager
            /// has already stored when the handler runs.
            /// </summary>
            public void OnKeyDown(KeyboardEventArgs e) => Log.Add($"key {Input.KeyboardState[e.Key]}");
            public void OnKeyUp(KeyboardEventArgs e) => Log.Add($"key {Input.KeyboardState[e.Key]}");
            public void OnMouseMove(MouseEventArgs e) => Log.Add($"move {Input.MouseState.Position.X}");
            public void OnMouseButtonDown(MouseEventArgs e) => Log.Add($"mouse {Input.MouseState[e.Button]}");
            public void OnMouseButtonUp(MouseEventArgs e) => Log.Add($"mouse {Input.MouseState[e.Button]}");
            public void OnJoystickAxisChange(JoystickEventArgs e) => Log.Add($"axis {Input.JoystickStates[e.Handle].Sticks[e.Stick].Current.Y}");
            public void OnJoystickButtonDown(JoystickEventArgs e) => Log.Add($"pad {Input.JoystickStates[e.Handle][e.Button]}");
            public void OnJoystickButtonUp(JoystickEventArgs e) => Log.Add($"pad {Input.JoystickStates[e.Handle][e.Button]}");
            /// <summary>
            /// Logs button 2 of Pad after a reconfiguration, showing whether a held button survives
            /// it.
            /// </summary>
            public void OnJoystickReconfiguration(EventArgs e) => Log.Add($"reconfigured {Input.JoystickStates[Pad][2]}");
        }

        /// <summary>
        /// Counts and logs calls, and still calls base.Update, so the game's own status and
        /// transition handling runs as usual.
        /// </summary>
        class CountingState : GameState
        {
            readonly string name;
            readonly List<string> log;
            public int Updates, Draws;

            public CountingState(FixelsGame game, string name, List<string> log, bool popup = false)
                : base(game)
            {
                this.name = name;
                this.log = log;
                IsPopup = popup;
            }

            public override void Update(float delta)
            {
                Updates++;
                log.Add("update " + name);
                base.Update(delta);
            }

            public override void Draw()
            {
                Draws++;
                log.Add("draw " + name);
            }
        }

        static KeyboardEventArgs Key(KeyCode key) => new KeyboardEventArgs { Key = key };

        [Fact]
        public void ConfigurationMapsKeysToCommandsAndSizesTheProjections()
        {
            Harness.NewFolder();
            Harness.Write("Inputs.xml", "<inputs><keyboard id=\"Jump\" key=\"Space\"/><keyboard id=\"Bad\" key=\"NoSuchKey\"/></inputs>");
            Harness.Write("Graphics.xml", "<graphics><display width=\"1000\" height=\"500\" fullscreen=\"false\" samples=\"0\"/></graphics>");
            var game = TestGame.Start();
            var recorder = new Recorder { Input = game.InputManager };
            game.InputManager.RegisterInputHandler(recorder);

            game.InputManager.OnKeyDown(Key(KeyCode.Space));
            game.InputManager.OnKeyUp(Key(KeyCode.Space));
            game.InputManager.OnKeyDown(Key(KeyCode.Escape));

            // The number after the identifier is the command's position: 1 while pressed and 0
            // after release.
            Assert.Equal(new[] { "pressed Jump 1", "released Jump 0" }, recorder.Log);
            var renderManager = new Stage(game).RenderManager;
            var projection2D = renderManager.GetProperty<Matrix>("2D/Projection");
            // The 2D projection maps the 1000x500 display onto clip space, so (0,0) lands on
            // (-1,-1) and (1000,500) on (1,1).
            var corner = Vector3.Transform(new Vector3(1000, 500, 0), projection2D);
            var origin = Vector3.Transform(Vector3.Zero, projection2D);
            Assert.Equal(1.0f, corner.X, 3);
            Assert.Equal(1.0f, corner.Y, 3);
            Assert.Equal(-1.0f, origin.X, 3);
            Assert.Equal(-1.0f, origin.Y, 3);
            var projection3D = renderManager.GetProperty<Matrix>("3D/Projection");
            // M22/M11 equals the aspect ratio, 1000 / 500 = 2, which shows the 3D projection takes
            // its shape from Graphics.xml.
            Assert.Equal(2.0f, projection3D.M22 / projection3D.M11, 3);
        }

        [Fact]
        public void GameStoresTheJustInputStatesOncePerFrame()
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            var input = game.InputManager;
            input.OnKeyDown(Key(KeyCode.Space));
            input.OnMouseMove(new MouseEventArgs { Position = new Vector2(3, 4) });
            input.OnMouseButtonDown(new MouseEventArgs { Button = 1 });
            input.OnJoystickButtonDown(new JoystickEventArgs { Handle = Pad, Button = 2 });
            input.OnJoystickAxisChange(new JoystickEventArgs { Handle = Pad, Stick = 0, Axis = 0, Position = 0.5f });

            // Before a frame, each new press reads JustPressed. The mouse difference is the move
            // from (0,0) to (3,4), and the stick's Previous value is still 0.
            Assert.Equal(ButtonState.JustPressed, input.KeyboardState[KeyCode.Space]);
            Assert.Equal(ButtonState.JustPressed, input.MouseState[1]);
            Assert.Equal(ButtonState.JustPressed, input.JoystickStates[Pad][2]);
            Assert.Equal(3.0f, input.MouseState.Difference.X, 3);
            Assert.Equal(4.0f, input.MouseState.Difference.Y, 3);
            Assert.Equal(0.0f, input.JoystickStates[Pad].Sticks[0].Previous.X, 3);

            // A frame stores the input: Just states become steady ones, the mouse difference
            // resets, and Previous takes the stick's Current value of 0.5.
            game.Frame();

            Assert.Equal(ButtonState.Pressed, input.KeyboardState[KeyCode.Space]);
            Assert.Equal(ButtonState.Pressed, input.MouseState[1]);
            Assert.Equal(ButtonState.Pressed, input.JoystickStates[Pad][2]);
            Assert.Equal(0.0f, input.MouseState.Difference.X, 3);
            Assert.Equal(0.0f, input.MouseState.Difference.Y, 3);
            Assert.Equal(0.5f, input.JoystickStates[Pad].Sticks[0].Previous.X, 3);

            // A release reads JustReleased until the next frame turns it into Released.
            input.OnKeyUp(Key(KeyCode.Space));
            Assert.Equal(ButtonState.JustReleased, input.KeyboardState[KeyCode.Space]);
            game.Frame();

            Assert.Equal(ButtonState.Released, input.KeyboardState[KeyCode.Space]);
        }

        [Fact]
        public void RawHandlersGetEachEventOnceAfterTheStoredStateChanges()
        {
            var input = new InputManager();
            var recorder = new Recorder { Input = input };
            // Each Register call returns true only the first time for the same handler, and false
            // for null.
            Assert.True(input.RegisterKeyboardHandler(recorder));
            Assert.True(input.RegisterMouseHandler(recorder));
            Assert.True(input.RegisterJoystickHandler(recorder));
            Assert.False(input.RegisterKeyboardHandler(recorder));
            Assert.False(input.RegisterMouseHandler(recorder));
            Assert.False(input.RegisterJoystickHandler(recorder));
            Assert.False(input.RegisterKeyboardHandler(null));
            Assert.False(input.RegisterMouseHandler(null));
            Assert.False(input.RegisterJoystickHandler(null));

            input.OnKeyDown(Key(KeyCode.Space));
            input.OnKeyUp(Key(KeyCode.Space));
            input.OnMouseMove(new MouseEventArgs { Position = new Vector2(3, 4) });
            input.OnMouseButtonDown(new MouseEventArgs { Button = 1 });
            input.OnMouseButtonUp(new MouseEventArgs { Button = 1 });
            // Axis 1 with position 1 shows up as Current.Y = 1 in the log, so axis 1 is the
            // stick's Y.
            input.OnJoystickAxisChange(new JoystickEventArgs { Handle = Pad, Stick = 0, Axis = 1, Position = 1 });
            input.OnJoystickButtonDown(new JoystickEventArgs { Handle = Pad, Button = 2 });
            input.OnJoystickButtonUp(new JoystickEventArgs { Handle = Pad, Button = 2 });
            input.OnJoystickReconfiguration(EventArgs.Empty);
            // Once the handler is unregistered, the following key press is not logged.
            Assert.True(input.UnregisterKeyboardHandler(recorder));
            input.OnKeyDown(Key(KeyCode.Space));

            // Each entry already shows the new state, so the stored state changes before the
            // handler is called. The last entry shows that a reconfiguration releases button 2.
            Assert.Equal(new[]
            {
                "key JustPressed", "key JustReleased", "move 3", "mouse JustPressed", "mouse JustReleased",
                "axis 1", "pad JustPressed", "pad JustReleased", "reconfigured Released",
            }, recorder.Log);
        }

        [Fact]
        public void EveryCommandBoundToTheKeyReachesEachInputHandlerOnce()
        {
            var input = new InputManager();
            var recorder = new Recorder { Input = input };
            var jump = new KeyboardCommand("Jump", KeyCode.Space);
            // Adding the same command instance a second time returns false.
            Assert.True(input.AddCommand(jump));
            Assert.False(input.AddCommand(jump));
            input.AddCommand(new KeyboardCommand("Confirm", KeyCode.Space));
            input.AddCommand(new KeyboardCommand("Back", KeyCode.Escape));
            Assert.True(input.RegisterInputHandler(recorder));
            Assert.False(input.RegisterInputHandler(recorder));
            Assert.False(input.RegisterInputHandler(null));

            // Both commands bound to Space fire on one press, in the order they were added. Jump
            // is removed before the release, so only Confirm reports it.
            input.OnKeyDown(Key(KeyCode.Space));
            Assert.True(input.RemoveCommand(jump));
            input.OnKeyUp(Key(KeyCode.Space));

            Assert.Equal(new[] { "pressed Jump 1", "pressed Confirm 1", "released Confirm 0" }, recorder.Log);
        }

        [Fact]
        public void UpdateAxisLeavesTheStickAsItIsForAnAxisAboveOne()
        {
            var sticks = new StickCollection();
            // Stick 3 has received no earlier event, and axis 2 names neither X nor Y, so every
            // value stays 0.
            sticks.UpdateAxis(3, 2, 0.5f);

            Assert.Equal(0.0f, sticks[3].Current.X, 3);
            Assert.Equal(0.0f, sticks[3].Current.Y, 3);
            Assert.Equal(0.0f, sticks[3].Previous.X, 3);
            Assert.Equal(0.0f, sticks[3].Previous.Y, 3);
        }

        [Fact]
        public void JoystickReconfigurationDropsHeldButtonsAndSticks()
        {
            var joysticks = new JoystickInputStateCollection();
            joysticks.OnJoystickButtonDown(new JoystickEventArgs { Handle = Pad, Button = 2 });
            joysticks.OnJoystickAxisChange(new JoystickEventArgs { Handle = Pad, Stick = 0, Axis = 0, Position = 1 });
            // Store copies Current X = 1 into Previous. The reconfiguration must then clear both.
            joysticks.Store();

            joysticks.OnJoystickReconfiguration(EventArgs.Empty);

            Assert.Equal(0.0f, joysticks[Pad].Sticks[0].Current.X, 3);
            Assert.Equal(0.0f, joysticks[Pad].Sticks[0].Previous.X, 3);
        }

        [Fact]
        public void StatesUpdateTopDownDrawBottomUpAndPopupsCoverOnlyTheStateBelow()
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            var log = new List<string>();
            var world = new CountingState(game, "World", log);
            var pause = new CountingState(game, "Pause", log, true);
            var menu = new CountingState(game, "Menu", log);
            // Pause is a popup pushed over World.
            game.AddState(world);
            game.AddState(pause);

            game.Frame();

            // A popup leaves the state below Covered, and that state's transition turns Backward.
            Assert.Equal(GameStateStatus.Active, pause.Status);
            Assert.Equal(GameStateStatus.Covered, world.Status);
            Assert.Equal(TransitionDirection.Backward, world.Transition.Direction);
            Assert.Equal(TransitionDirection.Forward, pause.Transition.Direction);

            // Menu is not a popup, so both states below it become Hidden. They are still updated
            // and drawn in the same frame.
            game.AddState(menu);
            log.Clear();
            game.Frame();

            // Updates run from the top of the stack down, and draws run from the bottom up.
            Assert.Equal(new[] { "update Menu", "update Pause", "update World", "draw World", "draw Pause", "draw Menu" }, log);
            Assert.Equal(GameStateStatus.Active, menu.Status);
            Assert.Equal(GameStateStatus.Hidden, pause.Status);
            Assert.Equal(GameStateStatus.Hidden, world.Status);

            // The frame after RemoveState does not touch Menu again: its counts stay at the one
            // frame it had. Pause becomes Active again over a Covered World.
            game.RemoveState(menu);
            game.Frame();

            Assert.Equal(1, menu.Updates);
            Assert.Equal(1, menu.Draws);
            Assert.Equal(GameStateStatus.Active, pause.Status);
            Assert.Equal(GameStateStatus.Covered, world.Status);
        }

        [Fact]
        public void ExitingStateKeepsRunningUntilItsTransitionRestsThenIsDropped()
        {
            Harness.NewFolder();
            var game = TestGame.Start();
            var state = new CountingState(game, "Fading", new List<string>());
            // The state keeps updating after Exit until its transition comes to rest. Only then is
            // it marked exited and dropped.
            state.Transition.ForwardDuration = 0.5f;
            game.AddState(state);
            state.Exit();

            for (int i = 0; i < 20; i++)
            {
                game.Frame();
            }
            Assert.False(state.IsExited);
            Assert.Equal(20, state.Updates);
            for (int i = 0; i < 20; i++)
            {
                game.Frame();
            }

            Assert.True(state.IsExited);
            // The range allows one frame either way. Updates equal Draws, so every frame that
            // updated the state also drew it.
            Assert.InRange(state.Updates, 30, 31);
            Assert.Equal(state.Updates, state.Draws);
        }

        [Fact]
        public void TransitionMovesMuAtOnePerDurationClampedAndBackOnReverse()
        {
            var transition = new Transition { ForwardDuration = 2.0f, BackwardDuration = 0.5f };
            // Mu moves by delta / duration: 0.5 / 2.0 = 0.25. An update of 5 s clamps it at 1, and
            // it is then idle.
            transition.Update(0.5f);
            Assert.Equal(0.25f, transition.Mu, 3);
            Assert.False(transition.IsIdle);
            transition.Update(5.0f);
            Assert.Equal(1.0f, transition.Mu, 3);
            Assert.True(transition.IsIdle);

            transition.Reverse();
            Assert.Equal(TransitionDirection.Backward, transition.Direction);
            Assert.False(transition.IsIdle);
            // Going backward, 0.25 / 0.5 = 0.5 is taken off 1, which leaves 0.5. The next large
            // update clamps at 0.
            transition.Update(0.25f);
            Assert.Equal(0.5f, transition.Mu, 3);
            transition.Update(5.0f);
            Assert.Equal(0.0f, transition.Mu, 3);
            Assert.True(transition.IsIdle);

            // With its default durations, a transition reaches its end on an update of zero delta,
            // in either direction.
            var instant = new Transition();
            instant.Update(0.0f);
            Assert.Equal(1.0f, instant.Mu, 3);
            instant.Reverse();
            instant.Update(0.0f);
            Assert.Equal(0.0f, instant.Mu, 3);
        }
    }
}
