/*
 * Collects raw keyboard, mouse and joystick events, keeps their current state and passes them on.
 * Each raw event first updates InputManager's own state object and then goes to every registered
 * raw handler of that kind. Key events are also matched against each registered Command, and each
 * match is sent to every IInputHandler as a command press or release. Joystick state is kept per
 * device handle and per stick, and entries are created the first time they are looked up. Store
 * copies the current stick values into Previous and stores button state, so a caller can compare
 * two frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalviRel.Algae;
using RalviRel.Algae.Platform;

namespace RalviRel.Fixels.Input
{
    /// <summary>
    /// A struct, so any value read from a collection is a copy; a change reaches the collection
    /// only when it is written back.
    /// </summary>
    public struct JoystickAxis
    {
        public Vector2 Previous;
        public Vector2 Current;

        public static readonly JoystickAxis Zero = new JoystickAxis { Previous = Vector2.Zero, Current = Vector2.Zero };
    }

    public class StickCollection : IInputState
    {
        Dictionary<int, JoystickAxis> sticks = new Dictionary<int, JoystickAxis>();

        /// <summary>
        /// Reading an unknown stick returns zero and also adds a zero entry for it, so even a plain
        /// read grows the dictionary.
        /// </summary>
        public JoystickAxis this[int stick]
        {
            get
            {
                var axis = JoystickAxis.Zero;
                if (this.sticks.ContainsKey(stick))
                {
                    axis = this.sticks[stick];
                }
                else
                {
                    this.sticks.Add(stick, JoystickAxis.Zero);
                }
                return axis;
            }
        }

        /// <summary>
        /// Axis 0 sets X and axis 1 sets Y; any other axis index changes nothing but still creates
        /// the stick entry through the indexer.
        /// </summary>
        public void UpdateAxis(int stick, int axis, float value)
        {
            var s = this[stick];

            if (axis == 0)
            {
                s.Current.X = value;
            }
            else if (axis == 1)
            {
                s.Current.Y = value;
            }

            // Writes the changed copy back, since s is a copy of the stored struct.
            this.sticks[stick] = s;
        }

        public void Store()
        {
            foreach (var stick in this.sticks)
            {
                // Previous takes the current value and Current is kept, e.g. Current (0.5, 0)
                // becomes Previous (0.5, 0), Current (0.5, 0), until the next axis event changes
                // Current.
                this.sticks[stick.Key] = new JoystickAxis { Previous = stick.Value.Current, Current = stick.Value.Current };
            }
        }
    }

    public class JoystickInputState : IRawJoystickInputHandler, IInputState
    {
        /// <summary>
        /// Button state is keyed by the button number carried in the joystick events.
        /// </summary>
        ButtonStateCollection<int> buttons;

        public ButtonState this[int button]
        {
            get { return this.buttons[button]; }
        }

        public StickCollection Sticks { get; private set; }

        public JoystickInputState()
        {
            this.Sticks = new StickCollection();
            this.buttons = new ButtonStateCollection<int>();
        }
        
        public void OnJoystickAxisChange(JoystickEventArgs e)
        {
            this.Sticks.UpdateAxis(e.Stick, e.Axis, e.Position);
        }

        public void OnJoystickButtonDown(JoystickEventArgs e)
        {
            this.buttons.Press(e.Button);
        }

        public void OnJoystickButtonUp(JoystickEventArgs e)
        {
            this.buttons.Release(e.Button);
        }

        public void OnJoystickReconfiguration(EventArgs e)
        {
        }

        /// <summary>
        /// Stores buttons and sticks together, so both keep the same previous frame.
        /// </summary>
        public void Store()
        {
            this.buttons.Store();
            this.Sticks.Store();
        }
    }

    public class JoystickInputStateCollection : IRawJoystickInputHandler, IInputState
    {
        Dictionary<JoystickHandle, JoystickInputState> joysticks = new Dictionary<JoystickHandle, JoystickInputState>();

        /// <summary>
        /// An unknown handle gets a new, empty state, which is registered right away, so later
        /// events from that device reach the same object.
        /// </summary>
        public JoystickInputState this[JoystickHandle handle]
        {
            get
            {
                var joystick = new JoystickInputState();
                if (this.joysticks.ContainsKey(handle))
                {
                    joystick = this.joysticks[handle];
                }
                else
                {
                    this.joysticks.Add(handle, joystick);
                }
                return joystick;
            }
        }

        public void OnJoystickAxisChange(JoystickEventArgs e)
        {
            this[e.Handle].OnJoystickAxisChange(e);
        }

        public void OnJoystickButtonDown(JoystickEventArgs e)
        {
            this[e.Handle].OnJoystickButtonDown(e);
        }

        public void OnJoystickButtonUp(JoystickEventArgs e)
        {
            this[e.Handle].OnJoystickButtonUp(e);
        }

        /// <summary>
        /// Drops every per-device state; objects fetched earlier are no longer updated, and the
        /// next event for a handle starts from a new state.
        /// </summary>
        public void OnJoystickReconfiguration(EventArgs e)
        {
            this.joysticks.Clear();
        }

        public void Store()
        {
            foreach (var joystick in this.joysticks)
            {
                joystick.Value.Store();
            }
        }
    }

    public class InputManager : IRawKeyboardInputHandler, IRawMouseInputHandler, IRawJoystickInputHandler
    {
        /// <summary>
        /// Raw handlers get every event of their device kind, unfiltered.
        /// </summary>
        List<IRawKeyboardInputHandler> keyboardHandlers = new List<IRawKeyboardInputHandler>();
        List<IRawMouseInputHandler> mouseHandlers = new List<IRawMouseInputHandler>();
        List<IRawJoystickInputHandler> joystickHandlers = new List<IRawJoystickInputHandler>();
        
        /// <summary>
        /// Command handlers get only events that some registered Command matches.
        /// </summary>
        List<IInputHandler> inputHandlers = new List<IInputHandler>();

        List<Command> commands = new List<Command>();

        public KeyboardState KeyboardState { get; private set; }
        public MouseState MouseState { get; private set; }
        public JoystickInputStateCollection JoystickStates { get; private set; }

        public InputManager()
        {
            this.KeyboardState = new KeyboardState();
            this.MouseState = new MouseState();
            this.JoystickStates = new JoystickInputStateCollection();
        }

        /// <summary>
        /// Duplicates are detected with List.Contains, which uses Equals; unlike the handler lists,
        /// null is not rejected here.
        /// </summary>
        public bool AddCommand(Command command)
        {
            if (commands.Contains(command) == false)
            {
                this.commands.Add(command);
                return true;
            }
            return false;
        }

        public bool RemoveCommand(Command command)
        {
            return this.commands.Remove(command);
        }

        /// <summary>
        /// Rejects null and a handler already in the list, and returns whether it was added; the
        /// Unregister methods return List.Remove's result.
        /// </summary>
        public bool RegisterInputHandler(IInputHandler handler)
        {
            if ((handler != null) && (this.inputHandlers.Contains(handler) == false))
            {
                this.inputHandlers.Add(handler);
                return true;
            }
            return false;
        }

        public bool UnregisterInputHandler(IInputHandler handler)
        {
            return this.inputHandlers.Remove(handler);
        }

        public bool RegisterKeyboardHandler(IRawKeyboardInputHandler handler)
        {
            if ((handler != null) && (this.keyboardHandlers.Contains(handler) == false))
            {
                this.keyboardHandlers.Add(handler);
                return true;
            }
            return false;
        }

        public bool UnregisterKeyboardHandler(IRawKeyboardInputHandler handler)
        {
            return this.keyboardHandlers.Remove(handler);
        }

        public bool RegisterMouseHandler(IRawMouseInputHandler handler)
        {
            if ((handler != null) && (this.mouseHandlers.Contains(handler) == false))
            {
                this.mouseHandlers.Add(handler);
                return true;
            }
            return false;
        }

        public bool UnregisterMouseHandler(IRawMouseInputHandler handler)
        {
            return this.mouseHandlers.Remove(handler);
        }

        public bool RegisterJoystickHandler(IRawJoystickInputHandler handler)
        {
            if ((handler != null) && (this.joystickHandlers.Contains(handler) == false))
            {
                this.joystickHandlers.Add(handler);
                return true;
            }
            return false;
        }

        public bool UnregisterJoystickHandler(IRawJoystickInputHandler handler)
        {
            return this.joystickHandlers.Remove(handler);
        }

        /// <summary>
        /// The state is updated first, so raw and command handlers that read KeyboardState already
        /// see this key as down.
        /// </summary>
        public void OnKeyDown(KeyboardEventArgs e)
        {
            this.KeyboardState.OnKeyDown(e);
            this.keyboardHandlers.ForEach(h => h.OnKeyDown(e));

            // Every command that matches fires on its own, so two commands on the same key both
            // reach the handlers; changing the command list from inside a handler makes this
            // foreach throw.
            foreach (var command in this.commands)
            {
                if (command.Check(e))
                {
                    // A press is reported with Position 1, and the original key event goes along
                    // in InternalEvent.
                    var data = new InputEventArgs
                    {
                        Identifier = command.Identifier,
                        Position = 1.0f,
                        InternalEvent = e
                    };
                    this.inputHandlers.ForEach(h => h.OnCommandPressed(data));
                }
            }
        }

        public void OnKeyUp(KeyboardEventArgs e)
        {
            this.KeyboardState.OnKeyUp(e);
            this.keyboardHandlers.ForEach(h => h.OnKeyUp(e));

            foreach (var command in this.commands)
            {
                if (command.Check(e))
                {
                    // A release of the same key reports Position 0, so a handler can treat
                    // commands like a 0-to-1 axis.
                    var data = new InputEventArgs
                    {
                        Identifier = command.Identifier,
                        Position = 0.0f,
                        InternalEvent = e
                    };
                    this.inputHandlers.ForEach(h => h.OnCommandReleased(data));
                }
            }
        }

        /// <summary>
        /// Mouse and joystick events update state and reach raw handlers only; no commands are
        /// checked for them.
        /// </summary>
        public void OnMouseMove(MouseEventArgs e)
        {
            this.MouseState.OnMouseMove(e);
            this.mouseHandlers.ForEach(h => h.OnMouseMove(e));
        }

        public void OnMouseButtonDown(MouseEventArgs e)
        {
            this.MouseState.OnMouseButtonDown(e);
            this.mouseHandlers.ForEach(h => h.OnMouseButtonDown(e));
        }

        public void OnMouseButtonUp(MouseEventArgs e)
        {
            this.MouseState.OnMouseButtonUp(e);
            this.mouseHandlers.ForEach(h => h.OnMouseButtonUp(e));
        }

        public void OnJoystickAxisChange(JoystickEventArgs e)
        {
            this.JoystickStates.OnJoystickAxisChange(e);
            this.joystickHandlers.ForEach(h => h.OnJoystickAxisChange(e));
        }

        public void OnJoystickButtonDown(JoystickEventArgs e)
        {
            this.JoystickStates.OnJoystickButtonDown(e);
            this.joystickHandlers.ForEach(h => h.OnJoystickButtonDown(e));
        }

        public void OnJoystickButtonUp(JoystickEventArgs e)
        {
            this.JoystickStates.OnJoystickButtonUp(e);
            this.joystickHandlers.ForEach(h => h.OnJoystickButtonUp(e));
        }

        public void OnJoystickReconfiguration(EventArgs e)
        {
            // States are cleared before the handlers are told, so a handler that reads
            // JoystickStates during this call finds them empty.
            this.JoystickStates.OnJoystickReconfiguration(e);
            this.joystickHandlers.ForEach(h => h.OnJoystickReconfiguration(e));
        }
    }
}
