/*
 * Runs the built Editor as a child `dotnet` process with redirected standard input and output,
 * types text into it, and checks its exit code and what it prints or writes. RunEditor is shared
 * by all three tests. The working directory decides which Inputs.xml, Graphics.xml and Content the
 * Editor finds, so starting it in an empty folder makes its start-up fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RalviRel.Fixels.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Returns the exit code and everything written to standard output. With closeInput true,
        /// standard input is closed after the text is sent, so the Editor reaches end of input.
        /// </summary>
        static (int ExitCode, string Output) RunEditor(string workingDirectory, string input, bool closeInput)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = workingDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add(Path.Combine(Harness.EditorFolder, "RalviRel.Fixels.Editor.dll"));
            using (var process = Process.Start(info))
            {
                // The read of standard output starts before any input is written. If the child
                // filled the output pipe while nobody read it, it would block and never reach
                // exit.
                var output = process.StandardOutput.ReadToEndAsync();
                process.StandardInput.Write(input);
                process.StandardInput.Flush();
                if (closeInput)
                {
                    process.StandardInput.Close();
                }
                // After 30 s the whole process tree is killed and awaited, so that output.Result
                // can complete and the failure message shows what was printed.
                if (!process.WaitForExit(30000))
                {
                    process.Kill(true);
                    process.WaitForExit();
                    Assert.Fail("The Editor did not exit within 30 s; output: " + output.Result);
                }
                return (process.ExitCode, output.Result);
            }
        }

        [Fact]
        public void EditorDrawsTheTestStageWithFpsTextAndQuitsOnEscape()
        {
            // Input stays open, so only the Escape line can make the Editor quit.
            var (exitCode, output) = RunEditor(Harness.EditorFolder, "Escape\n", false);

            Assert.Equal(0, exitCode);
            Assert.Contains("frame 1: ", output);
            Assert.Contains("Renderers/Terrain/", output);
            Assert.Contains("Renderers/Water/", output);
            Assert.Contains("Renderers/Vector/", output);
            Assert.Contains("text \"FPS: ", output);
        }

        [Fact]
        public void EditorQuitsWhenTheWindowCloses()
        {
            var (exitCode, output) = RunEditor(Harness.EditorFolder, "", true);

            Assert.Equal(0, exitCode);
            Assert.Contains("Renderers/Terrain/", output);
        }

        [Fact]
        public void EditorFailingToStartWritesErrorTxtWithMessageAndStackTrace()
        {
            // A fresh folder holding no Inputs.xml makes configuration loading throw.
            string folder = Path.Combine(Path.GetTempPath(), "fixels-empty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            var (exitCode, output) = RunEditor(folder, "", true);

            string error = File.ReadAllText(Path.Combine(folder, "Error.txt"));
            // A failed start still exits with 0 and prints nothing; the message and stack trace go
            // only to Error.txt in the working directory.
            Assert.Equal(0, exitCode);
            Assert.StartsWith("Exception: ", error);
            Assert.Contains("Inputs.xml", error);
            Assert.Contains("at RalviRel.Fixels.FixelsGame.LoadConfiguration()", error);
            Assert.Equal("", output);
        }
    }
}
