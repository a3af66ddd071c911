// The start: a console program that does the Unity player's part for the game's boot scene (which is
// not written): it runs the [RuntimeInitializeOnLoadMethod]s, creates the scene's root objects with
// their serialized references, then runs frames and reads typed commands, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using FairyGUI;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private const int SHOW_TEAM_COUNT = 3;

        public static int Main(string[] args)
        {
            Boot();
            Run(Console.In, Console.Out);
            return 0;
        }

        /// <summary>What Unity does from launch to the first frame of the boot scene.</summary>
        public static void Boot()
        {
            Assembly game = typeof(GameDriver).Assembly;
            EngineLoop.RunInitializeOnLoadMethods(game, afterSceneLoad: false);
            CreateScene();
            EngineLoop.RunInitializeOnLoadMethods(game, afterSceneLoad: true);
            EngineLoop.RunFrame();
        }

        private static void CreateScene()
        {
            var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraObject.AddComponent<Camera>().orthographic = true;
            var transparentWindow = cameraObject.AddComponent<TransparentWindow>();

            var front = new GameObject("FrontUI");
            var frontPanel = front.AddComponent<UIPanel>();
            frontPanel.sortingOrder = 1;

            // Serialized references are set before Awake, as Unity's scene loading does.
            var main = new GameObject("MainUI");
            main.SetActive(false);
            main.AddComponent<UIPanel>();
            var menu = main.AddComponent<MainMenuController>();
            SetField(menu, "_frontUIPanel", frontPanel);
            SetField(menu, "transparentWindow", transparentWindow);
            main.AddComponent<GameDriver>();
            main.SetActive(true);

            new GameObject("PassengerManager").AddComponent<PassengerManager>();

            var damageText = new GameObject("DamageTextManager");
            damageText.SetActive(false);
            var damageTextManager = damageText.AddComponent<DamageTextManager>();
            string[] elements = { "Physical", "Fire", "Ice", "Thunder", "Light", "Dark", "Poison" };
            SetField(damageTextManager, "damageTextPrefabs", elements.Select(e => Resources.Load<GameObject>("Prefab/DamageText/DamageText_" + e)).ToArray());
            SetField(damageTextManager, "blockTextPrefab", Resources.Load<GameObject>("Prefab/DamageText/DamageText_Block"));
            SetField(damageTextManager, "missTextPrefab", Resources.Load<GameObject>("Prefab/DamageText/DamageText_Miss"));
            SetField(damageTextManager, "healTextPrefab", Resources.Load<GameObject>("Prefab/DamageText/DamageText_Heal"));
            SetField(damageTextManager, "canvasTransform", Enumerable.Range(0, SHOW_TEAM_COUNT).Select(i => Child(damageText, "Canvas" + i).transform).ToArray());
            damageText.SetActive(true);

            var background = new GameObject("BackgroundManager");
            background.SetActive(false);
            var backgroundManager = background.AddComponent<BackgroundManager>();
            foreach (var layer in new[] { "_backgroundRenderer", "_foregroundRenderer", "_shadeRenderer" })
            {
                SetField(backgroundManager, layer, Enumerable.Range(0, SHOW_TEAM_COUNT)
                    .Select(i => Child(background, layer.TrimStart('_') + i).AddComponent<SpriteRenderer>()).ToArray());
            }
            background.SetActive(true);

            // The battle floors the fighters stand on, one per show team (their feet at the spawn height).
            for (int i = 0; i < SHOW_TEAM_COUNT; i++)
            {
                var ground = new GameObject("Ground" + i) { tag = "Enviorment" };
                ground.transform.position = new Vector3(0f, SpawnFighterManager.SPAWN_BASE_Y + SpawnFighterManager.SPAWN_Y_OFFSET_PER_TEAM * i - 0.5f, 0f);
                ground.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
            }

            // The debug menu reads a UIPanel on its own GameObject.
            var debug = new GameObject("GameInputHelper");
            var debugPanel = debug.AddComponent<UIPanel>();
            debugPanel.packageName = "MainPackage";
            debugPanel.componentName = "Panel_Debug";
            debugPanel.sortingOrder = 2;
            debug.AddComponent<GameInputHelper>();
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>
        /// Unity's scene loading fills only serialized fields and quietly skips data for a field
        /// that is not there, while this writes any instance field of that name on the type or a
        /// base type and throws MissingFieldException when none has it.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>Reads commands until quit or the end of input, then quits as closing the window does.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                output.WriteLine("> " + line);
                try
                {
                    if (!Execute(line, output))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // An exception from a command is printed and reading goes on with the next
                    // line, much as the Unity player logs an exception thrown in a script callback
                    // and keeps running.
                    output.WriteLine("error: " + e.Message);
                }
                output.Flush();
            }
            EngineLoop.Quit();
            output.Flush();
        }

        /// <summary>Runs one command; false when it ends the game.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            string[] parts = line.Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "screen":
                    output.Write(StandInInput.Dump(arg.Length == 0 ? GRoot.inst : Find(arg)));
                    return true;
                case "click":
                    GObject target = Find(arg);
                    if (StandInInput.Problem(target) is string problem)
                    {
                        throw new ArgumentException(problem);
                    }
                    StandInInput.Click(target);
                    EngineLoop.RunFrame();
                    return true;
                case "set":
                    int split = arg.LastIndexOf(' ');
                    if (split < 0)
                    {
                        throw new ArgumentException("usage: set path value");
                    }
                    GObject field = Find(arg.Substring(0, split));
                    if (StandInInput.Problem(field) is string notSettable)
                    {
                        throw new ArgumentException(notSettable);
                    }
                    StandInInput.Set(field, arg.Substring(split + 1));
                    EngineLoop.RunFrame();
                    return true;
                case "key":
                    Input.SimulateKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    EngineLoop.RunFrame();
                    EngineLoop.RunFrame();
                    return true;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    return true;
                case "quit":
                    return false;
                default:
                    throw new ArgumentException("unknown command: " + parts[0]);
            }
        }

        /// <summary>Runs frames for that much time (unscaled, so a paused game still lets time pass).</summary>
        public static void Wait(float seconds)
        {
            // Time here moves in whole frames of EngineLoop.FrameTime, not by the wall clock as in
            // the Unity player, so the wait is rounded up and at least one frame runs even for
            // zero or negative seconds.
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / EngineLoop.FrameTime));
            for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
            {
                EngineLoop.RunFrame();
            }
        }

        /// <summary>Names from GRoot joined by '/'; a number picks a list item by its index.</summary>
        public static GObject Find(string path)
        {
            return StandInInput.Find(path) ?? throw new ArgumentException("nothing at " + path);
        }
    }
}
