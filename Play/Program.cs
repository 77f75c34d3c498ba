/*
 * Starts the game without an editor and drives it from standard input. Main reads the level name
 * and player count from the arguments, checks the name against GameLevels, boots the engine,
 * registers the level builders and loads the level. It then runs one command per input line until
 * end of input or quit. Commands advance the engine by a number of frames while keys or pad
 * buttons are held, and release them afterwards. The screen command prints ScreenReport's
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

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
            var level = GameLevels.MainMenu.ToString();
            int players = 0;
            // Any argument other than "--players" becomes the level, so the last one wins;
            // "--players" takes the next argument as the count.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--players" && i + 1 < args.Length)
                    players = int.Parse(args[++i]);
                else
                    level = args[i];
            }
            // An unknown name prints the valid names and exits with code 2 before the engine is
            // booted.
            if (!Enum.TryParse<GameLevels>(level, out _))
            {
                Console.Error.WriteLine($"Unknown level {level}; levels: {string.Join(", ", Enum.GetNames(typeof(GameLevels)))}");
                return 2;
            }
            Engine.Boot();
            Levels.RegisterAll();
            // With no players no join state is made, and the level's SpawnPlayers spawns its debug
            // player instead.
            if (players > 0)
                Levels.Join(players);
            SceneManager.LoadScene(level);
            string line;
            // ReadLine returns null at end of input, which ends the loop with exit code 0 just
            // like quit does.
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
            // RemoveEmptyEntries keeps repeated spaces from producing empty words; blank lines and
            // lines starting with # are skipped and do not stop the loop.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            // Only these exception types are reported and survive: bad numbers, unknown key or
            // button names, missing words and unconnected pads. The loop then continues, and any
            // other exception leaves Run.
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
                        // The last word is the frame count and the words between are keys: "hold W
                        // D 30" holds W and D for 30 frames, and "hold 30" just waits 30 frames.
                        Hold(words.Skip(1).Take(words.Length - 2), int.Parse(words[words.Length - 1]));
                        break;
                    case "pad":
                        // words[1] is the pad number, words[2] the verb, and the remaining words
                        // are the verb's arguments.
                        Pad((PlayerIndex)int.Parse(words[1]), words[2], words.Skip(3).ToArray());
                        break;
                    case "screen":
                        Console.Write(ScreenReport.Describe());
                        break;
                    default:
                        Console.Error.WriteLine($"Unknown command {words[0]}: use hold KEY.. FRAMES, press KEY.., wait FRAMES, pad N connect|press BUTTON..|hold BUTTON.. FRAMES|stick left|right X Y, screen, quit");
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException)
            {
                Console.Error.WriteLine($"Bad command '{line}': {e.Message}");
            }
            return true;
        }

        /// <summary>
        /// Gamepad N (0-3): connect; press/hold buttons (A, B, X, Y, Start, Back, LeftBumper,
        /// RightBumper, LeftTrigger, RightTrigger, DPadUp, DPadDown, DPadLeft, DPadRight); set a stick.
        /// </summary>
        private static void Pad(PlayerIndex pad, string verb, string[] args)
        {
            // The current state is read first because every verb except connect needs the pad to
            // be connected.
            var state = GamePad.GetState(pad);
            if (verb == "connect")
            {
                GamePad.Connect(pad);
                return;
            }
            if (!state.IsConnected)
                throw new InvalidOperationException($"pad {(int)pad} is not connected (use pad {(int)pad} connect)");
            if (verb == "stick")
            {
                // args[0] picks the stick: "right" sets the right one and any other word the left.
                // For example, "pad 0 stick left 1 0" pushes the left stick fully along X.
                var value = new GamePadThumbSticks.StickValue { X = float.Parse(args[1]), Y = float.Parse(args[2]) };
                if (args[0] == "right")
                    state.ThumbSticks.Right = value;
                else
                    state.ThumbSticks.Left = value;
                GamePad.SetState(pad, state);
                return;
            }
            // With hold the last argument is the frame count and the rest are buttons; press holds
            // its buttons for a single frame.
            int frames = verb == "hold" ? int.Parse(args[args.Length - 1]) : 1;
            var held = state;
            // Every name is checked before SetState is called, so an unknown button throws before
            // anything is pressed.
            foreach (var button in verb == "hold" ? args.Take(args.Length - 1) : args)
            {
                var p = ButtonState.Pressed;
                switch (button)
                {
                    case "A": held.Buttons.A = p; break;
                    case "B": held.Buttons.B = p; break;
                    case "X": held.Buttons.X = p; break;
                    case "Y": held.Buttons.Y = p; break;
                    case "Start": held.Buttons.Start = p; break;
                    case "Back": held.Buttons.Back = p; break;
                    case "LeftBumper": held.Buttons.LeftShoulder = p; break;
                    case "RightBumper": held.Buttons.RightShoulder = p; break;
                    // Triggers are analog and are set to 1, fully pulled.
                    case "LeftTrigger": held.Triggers.Left = 1; break;
                    case "RightTrigger": held.Triggers.Right = 1; break;
                    case "DPadUp": held.DPad.Up = p; break;
                    case "DPadDown": held.DPad.Down = p; break;
                    case "DPadLeft": held.DPad.Left = p; break;
                    case "DPadRight": held.DPad.Right = p; break;
                    default: throw new ArgumentException($"unknown pad button {button}");
                }
            }
            GamePad.SetState(pad, held);
            Engine.Step(frames);
            // The state read before the press is set back, which releases the buttons after the
            // frames have run.
            GamePad.SetState(pad, state);
        }

        private static void Hold(IEnumerable<string> keys, int frames)
        {
            // Names are parsed ignoring case, so "space" gives KeyCode.Space. All names are parsed
            // before any key goes down, so one bad name leaves every key up.
            var codes = keys.Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToList();
            foreach (var k in codes)
                Input.SetKey(k, true);
            Engine.Step(frames);
            foreach (var k in codes)
                Input.SetKey(k, false);
        }
    }
}
