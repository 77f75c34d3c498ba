/*
 * Each test instance resets and boots the engine, registers Play's levels and copies every Debug
 * line into its own Log. Tests run one at a time because they share this static engine state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a fresh engine with Play's scenes registered.
    /// </summary>
    public abstract class GameTest
    {
        protected readonly List<string> Log = new List<string>();

        protected GameTest()
        {
            Engine.Reset();
            Engine.Boot();
            Play.Levels.RegisterAll();
            Debug.Logged += (line, error) => Log.Add(line);
        }

        protected static void Load(GameLevels level) => SceneManager.LoadScene(level.ToString());

        protected static void Step(int frames = 1) => Engine.Step(frames);

        /// <summary>
        /// Keys are down for all the frames and released afterwards, so Hold(1, key) is a one-frame
        /// press.
        /// </summary>
        protected static void Hold(int frames, params KeyCode[] keys)
        {
            foreach (var k in keys)
                Input.SetKey(k, true);
            Engine.Step(frames);
            foreach (var k in keys)
                Input.SetKey(k, false);
        }
    }
}
