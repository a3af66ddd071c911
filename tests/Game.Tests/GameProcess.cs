using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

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

        /// <summary>The slot's save, parsed.</summary>
        public JsonNode Save(int slot)
        {
            Assert.True(File.Exists(SaveFile(slot)), "no save written");
            return JsonNode.Parse(File.ReadAllText(SaveFile(slot)));
        }

        /// <summary>Puts an edited save back in its slot, for the next run to load.</summary>
        public void WriteSave(int slot, JsonNode save) => File.WriteAllText(SaveFile(slot), save.ToJsonString());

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
    /// The commands the tests type into the Player most often, and readers of what it prints back.
    /// </summary>
    internal static class Play
    {
        /// <summary>A new game in a fresh data path (slot 0), else the newest slot is continued.</summary>
        public const string StartGame = "click Panel_MainFront/Panel_Start/Btn_Start";
        public const string SkipGuide = "click Panel_MainFront/Btn_Skip";
        public const string ToggleDebugMenu = "key F2";
        public const string OpenMap = "click Panel_Main/Panel_Camp/Btn_MapQuest/Btn_Map";
        public const string OpenQuests = "click Panel_Main/Panel_Camp/Btn_MapQuest/Btn_Quest";
        public const string CloseBonfire = "click Panel_MainFront/BoneFireView/closeButton";
        public const string ClickSaveAndExit = "click Panel_MainFront/Comp_RightOption/Btn_SaveAndExit";
        public const string StageViewPath = "Panel_MainFront/StageView/";
        public const string TeamTabPath = "Panel_MainFront/BoneFireView/Tab_Team/";
        public const string FirstBattlePath = "Panel_MainFront/Panel_BattleContainer/Panel_Battle1/";

        /// <summary>The right-hand menu (Escape) and Save and exit; a centre view open takes a second Escape.</summary>
        public static readonly string[] SaveAndExit = { "key Escape", "wait 0.1", ClickSaveAndExit };
        public static readonly string[] CloseViewSaveAndExit = { "key Escape", "wait 0.1", "key Escape", "wait 0.1", ClickSaveAndExit };

        /// <summary>
        /// An item of the open debug menu: 0 gold, 1 experience, 2 followers, 4 every material, 5 unlock a class,
        /// 7 beat a stage's boss, 8 clear a hell stage (those three take Panel_Debug/Input_Index), 9 clear every
        /// stage, 10 complete the main quest, 12 one fighter of every class.
        /// </summary>
        public static string DebugItem(int index) => "click Panel_Debug/List/" + index;

        /// <summary>The main quest completed through the debug menu, the quest tab opened after each so the title rises.</summary>
        public static IEnumerable<string> CompleteMainQuests(int times) =>
            Enumerable.Repeat(new[] { DebugItem(10), "wait 0.1", OpenQuests, "wait 0.3" }, times).SelectMany(commands => commands);

        /// <summary>A new game brought to title 2 with the debug menu (the given items, then twelve main quests), the tutorial skipped.</summary>
        public static string[] TitleTwo(params int[] debugItems) => Commands(
            StartGame, "wait 1", ToggleDebugMenu, "wait 0.1", debugItems.Select(DebugItem),
            CompleteMainQuests(12), ToggleDebugMenu, "wait 3", SkipGuide, "wait 0.1");

        public static string Location(int stage) => "click Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location" + stage;

        /// <summary>The stage's view, opened from the map.</summary>
        public static string[] OpenStage(int stage) => new[] { OpenMap, "wait 1", Location(stage), "wait 1" };

        /// <summary>In the stage view: the team picked and sent into the battle.</summary>
        public static string[] StartBattle(int team) =>
            new[] { "click " + StageViewPath + "List_OwnTeam/" + team + "/Btn_Selected", "click " + StageViewPath + "Btn_StartBattle" };

        /// <summary>In the team tab: a fighter of the list put in a slot of the team being edited.</summary>
        public static string[] PutInTeam(int fighter, int slot) =>
            new[] { "click " + TeamTabPath + "TeamMemberComp/CharList/" + fighter, "click " + TeamTabPath + "TeamEditComp/ListMember/" + slot };

        public static string SelectTeam(int team) => "click " + TeamTabPath + "TeamEditComp/ListTeam/" + team;

        /// <summary>One list of commands from single commands and lists of them, in order.</summary>
        public static string[] Commands(params object[] parts) => parts.SelectMany(part => part switch
        {
            string command => new[] { command },
            IEnumerable<string> commands => commands,
            _ => throw new ArgumentException("not a command: " + part),
        }).ToArray();

        /// <summary>The lines the game printed for the n-th "screen path" (a bare "screen" for ""), up to the next command.</summary>
        public static string Screen(string output, string path, int n = 0)
        {
            output = output.Replace("\r", "");
            string command = path.Length == 0 ? "> screen\n" : "> screen " + path + "\n";
            int at = -1;
            for (int i = 0; i <= n; i++)
            {
                at = output.IndexOf(command, at + 1, StringComparison.Ordinal);
                Assert.True(at >= 0, "no screen of " + path);
            }
            int end = output.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
            return output.Substring(at, (end < 0 ? output.Length : end) - at);
        }

        /// <summary>What the game printed right after the first `command`.</summary>
        public static string After(string output, string command)
        {
            int at = output.IndexOf("> " + command + "\n", StringComparison.Ordinal);
            Assert.True(at >= 0, "not run: " + command);
            at += command.Length + 3;
            int end = output.IndexOf("\n> ", at - 1, StringComparison.Ordinal);
            return output.Substring(at, (end < 0 ? output.Length : end) - at);
        }

        /// <summary>The quoted text of the first line in the screen that starts with the field's name.</summary>
        public static string Text(string screen, string field)
        {
            string line = screen.Split('\n').First(l => l.TrimStart().StartsWith(field + " "));
            int q = line.IndexOf('"');
            return line.Substring(q + 1, line.LastIndexOf('"') - q - 1);
        }

        /// <summary>The quoted text of the first line after `from` that starts with the field's name.</summary>
        public static string TextAfter(string screen, string from, string field)
        {
            int at = screen.IndexOf(from, StringComparison.Ordinal);
            Assert.True(at >= 0, "not on screen: " + from + "\n" + screen);
            return Text(screen.Substring(at), field);
        }

        /// <summary>How often the part occurs in the text.</summary>
        public static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

        /// <summary>How many lines of the text hold the part.</summary>
        public static int CountLines(string text, string part) => text.Split('\n').Count(line => line.Contains(part));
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
