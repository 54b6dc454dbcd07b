/*
 * Game state that loads and runs the "Test" stage, draws a frames-per-second counter over it and
 * exits the game on Escape. The constructor registers the state for keyboard events; Update rolls
 * the one-second timing window while Draw counts frames.
 */
using RalviRel.Fixels.Core;
using RalviRel.Fixels.World;
using RalviRel.Fixels.Input;
using RalviRel.Algae;
using RalviRel.Algae.Graphics;
using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Editor
{
    public class TestState : GameState, IRawKeyboardInputHandler
    {
        Stage stage;

        /// <summary>
        /// Game time at which the current one-second measurement window began; it starts at zero.
        /// </summary>
        float lastTime;

        /// <summary>
        /// fps holds the draw count from the last completed window, and draws counts Draw calls in
        /// the current window.
        /// </summary>
        int fps;
        int draws;

        Font font;

        FontPrinter fontPrinter;

        public TestState(FixelsGame game)
            : base(game)
        {
            stage = new Stage(game);

            stage.Load("Test");

            font = Game.Resources.Load<Font>("Fonts/Demo.font");

            fontPrinter = new FontPrinter(Game.GraphicsDevice);

            game.InputManager.RegisterKeyboardHandler(this);
        }

        public override void Update(float delta)
        {
            float t = Game.GetTime();

            // Once a second has passed, the frames drawn become the shown rate; for example, 60
            // draws over 1.02 s displays FPS: 60.
            if (t - lastTime >= 1.0f)
            {
                fps = draws;
                draws = 0;

                lastTime = t;
            }

            stage.Update(delta);

            base.Update(delta);
        }

        public override void Draw()
        {
            stage.Draw();

            // These device states are reset after the stage draws, so the overlay text does not
            // use whatever states the stage left set.
            Game.GraphicsDevice.DepthState = DepthState.TwoDimensional;
            Game.GraphicsDevice.BlendState = BlendState.Default;
            Game.GraphicsDevice.ColorState = ColorState.Default;
            Game.GraphicsDevice.RenderState = RenderState.Default;
            Game.GraphicsDevice.StencilState = StencilState.Default;

            fontPrinter.SetProjection(stage.RenderManager.GetProperty<Matrix>("2D/Projection"));
            fontPrinter.SetView(Matrix.Identity);

            fontPrinter.Write(font, Vector2.Zero, 1.0f, Color.White, string.Format("FPS: {0}", fps));

            draws++;

            base.Draw();
        }

        #region IRawKeyboardInputHandler Members

        public void OnKeyDown(KeyboardEventArgs e)
        {
            if (e.Key == KeyCode.Escape)
                Game.Exit();
        }

        public void OnKeyUp(KeyboardEventArgs e)
        {

        }

        #endregion
    }
}
