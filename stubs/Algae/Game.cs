// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: the game loop.
// There is no window. Each line of standard input names a key pressed and released in the next
// frame, and the end of standard input closes the window. After each frame whose drawing differs
// from the frame before, a line tells what was drawn.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using RalviRel.Algae.Graphics;
using RalviRel.Algae.Platform;

namespace RalviRel.Algae
{
    public class Game : IDisposable
    {
        private Stopwatch clock = new Stopwatch();
        private bool isExiting;

        public Display Display { get; private set; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Seconds between two frames.
        /// </summary>
        public float UpdateInterval { get; set; }

        public Game()
        {
            Display = new Display();
            UpdateInterval = 1.0f / 60.0f;
        }

        /// <summary>
        /// Makes the graphics device for the display.
        /// </summary>
        public virtual void Initialize()
        {
            GraphicsDevice = new GraphicsDevice(Display);
        }

        /// <summary>
        /// Seconds since Run began.
        /// </summary>
        public float GetTime()
        {
            return (float)clock.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Ends the loop after the current frame.
        /// </summary>
        public void Exit()
        {
            isExiting = true;
        }

        public void Run()
        {
            clock.Restart();
            Initialize();
            LoadContent();

            var input = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    input.Enqueue(line);
                }
                input.Enqueue(null);
            });
            reader.IsBackground = true;
            reader.Start();

            string last = null;
            for (long frame = 1; !isExiting; frame++)
            {
                GraphicsDevice.BeginFrame();

                string line;
                while (input.TryDequeue(out line))
                {
                    KeyCode key;
                    if (line == null)
                    {
                        OnClose();
                    }
                    else if (Enum.TryParse(line.Trim(), true, out key) && Enum.IsDefined(typeof(KeyCode), key))
                    {
                        OnKeyDown(new KeyboardEventArgs { Key = key });
                        OnKeyUp(new KeyboardEventArgs { Key = key });
                    }
                }

                Update();
                Draw();

                string drawn = GraphicsDevice.Describe();
                if (drawn != last)
                {
                    Console.WriteLine("frame {0}: {1}", frame, drawn);
                    last = drawn;
                }

                int wait = (int)((frame * UpdateInterval - GetTime()) * 1000.0f);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void Draw()
        {
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseButtonDown(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseButtonUp(MouseEventArgs e)
        {
        }

        protected virtual void OnKeyDown(KeyboardEventArgs e)
        {
        }

        protected virtual void OnKeyUp(KeyboardEventArgs e)
        {
        }

        protected virtual void OnJoystickAxisChange(JoystickEventArgs e)
        {
        }

        protected virtual void OnJoystickButtonDown(JoystickEventArgs e)
        {
        }

        protected virtual void OnJoystickButtonUp(JoystickEventArgs e)
        {
        }

        protected virtual void OnJoystickReconfiguration(EventArgs e)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
