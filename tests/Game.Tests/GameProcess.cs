using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game through stubs/Player in a fresh process with its own PERSISTENT_DATA_PATH,
    /// types the commands into it and hands back what it printed.
    /// </summary>
    internal sealed class GameProcess
    {
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        public int ExitCode { get; private set; }

        public GameProcess()
        {
            Directory.CreateDirectory(DataPath);
        }

        /// <summary>The player program, or the tests' runner that begins behind the trial flag.</summary>
        public string Run(params string[] commands) => Start("Player.dll", "", commands);

        public string RunFullGame(string runnerArgs, params string[] commands) => Start("FullGameRunner.dll", runnerArgs, commands);

        public string SaveFile(int slot) => Path.Combine(DataPath, $"Save{slot}.json_main");

        private string Start(string program, string args, string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, program)}\" {args}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.Environment["PERSISTENT_DATA_PATH"] = DataPath;
            using var process = Process.Start(info);
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
            if (!process.WaitForExit(180_000))
            {
                process.Kill(true);
                throw new TimeoutException("the game did not end:\n" + output.Result);
            }
            ExitCode = process.ExitCode;
            return output.Result + error.Result;
        }
    }

    /// <summary>
    /// Tests that run the game's classes inside this process share its singletons, so they run
    /// one at a time, after the tests that start the game in processes of their own.
    /// </summary>
    [Xunit.CollectionDefinition("InProcessGame", DisableParallelization = true)]
    public class InProcessGameCollection
    {
    }
}
