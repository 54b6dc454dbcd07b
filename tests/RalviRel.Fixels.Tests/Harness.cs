using System;
using System.IO;
using RalviRel.Algae.Graphics;

namespace RalviRel.Fixels.Tests
{
    /// <summary>
    /// A game driven frame by frame by the tests, as Game.Run drives it.
    /// </summary>
    public class TestGame : FixelsGame
    {
        /// <summary>
        /// Initializes the game and loads its content from the working directory.
        /// </summary>
        public static TestGame Start()
        {
            var game = new TestGame();
            game.Initialize();
            game.LoadContent();
            return game;
        }

        /// <summary>
        /// Runs one frame: update, then draw, with the device's record of the frame starting empty.
        /// </summary>
        public void Frame()
        {
            GraphicsDevice.BeginFrame();
            Update();
            Draw();
        }
    }

    public static class Harness
    {
        /// <summary>
        /// The Editor's own Inputs.xml, Graphics.xml and Content, as copied beside the tests.
        /// </summary>
        public static readonly string EditorFolder = AppContext.BaseDirectory;

        /// <summary>
        /// Makes a new temporary folder holding a copy of the Editor's data, and makes it the
        /// working directory; tests change its files with Write.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fixels-" + Guid.NewGuid().ToString("N"));
            Copy(EditorFolder, folder, "Inputs.xml");
            Copy(EditorFolder, folder, "Graphics.xml");
            foreach (string file in Directory.GetFiles(Path.Combine(EditorFolder, "Content"), "*", SearchOption.AllDirectories))
            {
                Copy(EditorFolder, folder, Path.GetRelativePath(EditorFolder, file));
            }
            Directory.SetCurrentDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a file under the working directory, making its folders.
        /// </summary>
        public static void Write(string relativePath, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(relativePath)));
            File.WriteAllText(relativePath, text);
        }

        static void Copy(string from, string to, string relativePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(to, relativePath)));
            File.Copy(Path.Combine(from, relativePath), Path.Combine(to, relativePath));
        }
    }
}
