// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: platform input
// events and the display. There is no window; the display only holds its settings.
using System;

namespace RalviRel.Algae.Platform
{
    /// <summary>
    /// Keyboard keys.
    /// </summary>
    public enum KeyCode
    {
        Escape, Enter, Space,
        Up, Down, Left, Right
    }

    public class KeyboardEventArgs : EventArgs
    {
        public KeyCode Key { get; set; }
    }

    public class MouseEventArgs : EventArgs
    {
        public Vector2 Position { get; set; }
        public int Button { get; set; }
    }

    /// <summary>
    /// Identifies one joystick device.
    /// </summary>
    public struct JoystickHandle
    {
        public int Id;

        public JoystickHandle(int id)
        {
            Id = id;
        }
    }

    public class JoystickEventArgs : EventArgs
    {
        public JoystickHandle Handle { get; set; }
        public int Stick { get; set; }
        public int Axis { get; set; }
        public float Position { get; set; }
        public int Button { get; set; }
    }

    public class DisplaySettings
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public DisplaySettings(int width, int height, bool fullscreen, int samples)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// The display the game draws to.
    /// </summary>
    public class Display
    {
        public DisplaySettings Settings { get; set; }

        public float AspectRatio
        {
            get { return (float)Settings.Width / Settings.Height; }
        }

        public Display()
        {
            Settings = new DisplaySettings(800, 600, false, 0);
        }
    }
}
