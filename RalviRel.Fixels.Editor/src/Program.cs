/*
 * Entry point that runs an EditorGame, disposes it afterward, and logs any exception that escapes
 * to a file.
 */
using System;
using System.IO;
using RalviRel.Algae;

namespace RalviRel.Fixels.Editor
{
    class Program
    {
        static void Main()
        {
            try
            {
                using 
                (
                    Game game = new EditorGame()
                )
                {
                    game.Run();
                }
            }
            catch (Exception ex)
            {
                // WriteAllText overwrites Error.txt with the message and stack trace on each
                // crash.
                File.WriteAllText("Error.txt", string.Format("Exception: {0}\n{1}", ex.Message, ex.StackTrace));
            }
        }
    }
}
