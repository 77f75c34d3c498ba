using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The start: does the engine's part (boot, scenes, the frame loop) and drives it from
    /// commands on standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var level = GameLevels.HubLevel.ToString();
            int players = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--players" && i + 1 < args.Length)
                    players = int.Parse(args[++i]);
                else
                    level = args[i];
            }
            if (!Enum.TryParse<GameLevels>(level, out _))
            {
                Console.Error.WriteLine($"Unknown level {level}; levels: {string.Join(", ", Enum.GetNames(typeof(GameLevels)))}");
                return 2;
            }
            Engine.Boot();
            Levels.RegisterAll();
            if (players > 0)
                Levels.Join(players);
            SceneManager.LoadScene(level);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Run(line))
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Runs one command; false for quit.
        /// </summary>
        public static bool Run(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            try
            {
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "wait":
                        Engine.Step(int.Parse(words[1]));
                        break;
                    case "press":
                        Hold(words.Skip(1), 1);
                        break;
                    case "hold":
                        Hold(words.Skip(1).Take(words.Length - 2), int.Parse(words[words.Length - 1]));
                        break;
                    case "screen":
                        Console.Write(ScreenReport.Describe());
                        break;
                    default:
                        Console.Error.WriteLine($"Unknown command {words[0]}: use hold KEY.. FRAMES, press KEY.., wait FRAMES, screen, quit");
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine($"Bad command '{line}': {e.Message}");
            }
            return true;
        }

        private static void Hold(IEnumerable<string> keys, int frames)
        {
            var codes = keys.Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToList();
            foreach (var k in codes)
                Input.SetKey(k, true);
            Engine.Step(frames);
            foreach (var k in codes)
                Input.SetKey(k, false);
        }
    }
}
