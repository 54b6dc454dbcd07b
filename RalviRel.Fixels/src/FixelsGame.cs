using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Platform;
using RalviRel.Algae.Resources;
using RalviRel.Fixels.Core;
using RalviRel.Fixels.Input;

namespace RalviRel.Fixels
{
    /// <summary>
    /// Represents a Fixels game.
    /// </summary>
    public class FixelsGame : Game
    {
        /// <summary>
        /// A collection of game states.
        /// </summary>
        private List<GameState> gameStates = new List<GameState>();

        /// <summary>
        /// Gets the input manager for this game.
        /// </summary>
        public InputManager InputManager { get; private set; }

        /// <summary>
        /// Gets the resources for this game.
        /// </summary>
        public ResourceManager Resources { get; private set; }

        /// <summary>
        /// Initializes the game.
        /// </summary>
        public override void Initialize()
        {
            // Create the input manager.
            InputManager = new InputManager();

            // Load input mappings.
            LoadConfiguration();

            // Base initialize.
            base.Initialize();
        }

        /// <summary>
        /// Loads the configuration files.
        /// </summary>
        private void LoadConfiguration()
        {
            // Attempt to load input configuration.
            var inputs = XDocument.Load("Inputs.xml");

            // Go through the input elements.
            var inputElements = inputs.Root.Elements();
            // Only "keyboard" elements are read, and other element names are ignored.
            foreach (var inputElement in inputElements)
            {
                // Find the input type.
                if (inputElement.Name.LocalName == "keyboard")
                {
                    // Try to get the key.
                    KeyCode key;
                    // Key names that do not parse are skipped silently, while a missing "key" or
                    // "id" attribute throws. TryParse is case-sensitive here and also accepts
                    // numeric strings.
                    if (Enum.TryParse<KeyCode>(inputElement.Attribute("key").Value, out key))
                    {
                        // Add the command.
                        InputManager.AddCommand(
                            new KeyboardCommand(inputElement.Attribute("id").Value, key));
                    }
                }
            }

            // Attempt to load graphics configuration.
            var graphics = XDocument.Load("Graphics.xml");

            // Get the display settings.
            var displayElement = graphics.Root.Element("display");
            // The invariant culture makes numbers parse the same on every locale. A missing
            // attribute or an invalid number throws, and no defaults are used.
            var width = int.Parse(displayElement.Attribute("width").Value, CultureInfo.InvariantCulture);
            var height = int.Parse(displayElement.Attribute("height").Value, CultureInfo.InvariantCulture);
            var full = bool.Parse(displayElement.Attribute("fullscreen").Value);
            var samples = int.Parse(displayElement.Attribute("samples").Value, CultureInfo.InvariantCulture);

            // Set the display settings.
            Display.Settings = new DisplaySettings(width, height, full, samples);
        }

        /// <summary>
        /// Loads game assets.
        /// </summary>
        protected override void LoadContent()
        {
            // Initialize the resources.
            Resources = new ResourceManager(GraphicsDevice, "Content/");

            // Base load.
            base.LoadContent();
        }

        /// <summary>
        /// Updates all game states.
        /// </summary>
        protected override void Update()
        {
            // Before update--remove all exited game states by converting to an array.
            gameStates.RemoveAll(s => s.IsExited);
            // Exited states are dropped first. The snapshot lets states add or remove states
            // during Update without breaking the loop.
            var states = gameStates.ToArray();

            // Set flags to determine whether we are going to update and/or draw.
            // After determining value, contact the state to update their status.
            int i = states.Length;
            // States are visited from the last added down. The top state gets (false, false).
            // Every state below it gets updateInvoked true, and states below the first non-popup
            // also get firstDrawInvoked true. For example, with [Game, Pause as a popup], Pause
            // gets (false, false) and Game gets (true, false).
            bool updateInvoked = false, firstDrawInvoked = false;
            while ((--i) >= 0)
            {
                // Invoke the status update.
                states[i].UpdateStatus(updateInvoked, firstDrawInvoked);

                // Update the state.
                states[i].Update(UpdateInterval);

                // Update invoke flag.
                updateInvoked = true;

                // If this is not a popup, set the draw flag.
                if (!states[i].IsPopup)
                    firstDrawInvoked = true;
            }

            // The input read this frame has been seen, so the Just states become held ones.
            InputManager.KeyboardState.Store();
            InputManager.MouseState.Store();
            InputManager.JoystickStates.Store();

            // Base update.
            base.Update();
        }

        /// <summary>
        /// Draws all game states.
        /// </summary>
        protected override void Draw()
        {
            // Clear the frame.
            GraphicsDevice.Clear(Color.Black);

            // Draw the game states.
            foreach (var state in gameStates)
                state.Draw();

            // Base draw.
            base.Draw();
        }

        /// <summary>
        /// Invoked when the mouse moves.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            InputManager.OnMouseMove(e);
        }

        /// <summary>
        /// Invoked when a mouse button is pressed.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnMouseButtonDown(MouseEventArgs e)
        {
            InputManager.OnMouseButtonDown(e);
        }

        /// <summary>
        /// Invoked when a mouse button is released.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnMouseButtonUp(MouseEventArgs e)
        {
            InputManager.OnMouseButtonUp(e);
        }

        /// <summary>
        ///  Invoked when a keyboard key is pressed.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnKeyDown(KeyboardEventArgs e)
        {
            InputManager.OnKeyDown(e);
        }

        /// <summary>
        /// Invoked when a keyboard key is released.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnKeyUp(KeyboardEventArgs e)
        {
            InputManager.OnKeyUp(e);
        }

        /// <summary>
        /// Invoked when a joystick axis changes.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnJoystickAxisChange(JoystickEventArgs e)
        {
            InputManager.OnJoystickAxisChange(e);
        }

        /// <summary>
        /// Invoked when a joystick button is pressed.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnJoystickButtonDown(JoystickEventArgs e)
        {
            InputManager.OnJoystickButtonDown(e);
        }

        /// <summary>
        /// Invoked when a joystick button is released.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnJoystickButtonUp(JoystickEventArgs e)
        {
            InputManager.OnJoystickButtonUp(e);
        }

        /// <summary>
        /// Invoked when a joystick is connected or disconnected.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnJoystickReconfiguration(EventArgs e)
        {
            InputManager.OnJoystickReconfiguration(e);
        }

        /// <summary>
        /// Adds a game state.
        /// </summary>
        /// <param name="state">A game state.</param>
        public void AddState(GameState state)
        {
            // New states go on top, and nothing stops the same state being added twice.
            gameStates.Add(state);
        }

        /// <summary>
        /// Removes a game state.
        /// </summary>
        /// <param name="state">A game state.</param>
        public void RemoveState(GameState state)
        {
            // Only the first occurrence is removed. Removing a state that is not present does
            // nothing.
            gameStates.Remove(state);
        }
    }
}
