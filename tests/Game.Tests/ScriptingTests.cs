/*
 * These tests write Lua mods into ScriptLoader.ScriptPath, boot the engine, and check the lines
 * that Lua prints and the loader logs. Start always writes Core/hooks.lua first, then the test's
 * files; it then resets the engine, forwards Debug.Logged into Log and boots. Dispose resets the
 * engine and deletes the whole script folder. Add is reachable from Lua as add_numbers through its
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Scripting;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Lua mods written into the game's StreamingAssets/Scripts, loaded by the ScriptLoader that
    /// boot creates; the folder is removed after each test.
    /// </summary>
    public class ScriptingTests : GameTest, IDisposable
    {
        /// <summary>
        /// hook.Call prints "hook" followed by its arguments joined with spaces, and core_ready
        /// lets other scripts show that the core ran before them.
        /// </summary>
        private const string Core = "hook = {}\nfunction hook.Call(...) print('hook ' .. table.concat({...}, ' ')) end\ncore_ready = 'yes'\n";

        [GlobalScriptFunction("add_numbers")]
        private static int Add(int a, float b) => a + (int)b;

        public void Dispose()
        {
            Engine.Reset();
            // The delete is recursive, so subfolders such as Core and mods go with it.
            Directory.Delete(ScriptLoader.ScriptPath, true);
        }

        private static void Write(string name, string lua)
        {
            var path = Path.Combine(ScriptLoader.ScriptPath, name);
            // Creates subfolders such as mods before the file is written.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, lua);
        }

        /// <summary>Writes the mods, then starts the game as Play does.</summary>
        private void Start(params (string name, string lua)[] files)
        {
            Write("Core/hooks.lua", Core);
            foreach (var (name, lua) in files)
                Write(name, lua);
            Engine.Reset();
            // Subscribing after Reset and before Boot captures what scripts print while the game
            // boots.
            Debug.Logged += (line, error) => Log.Add(line);
            Engine.Boot();
        }

        /// <summary>Runs frames until the watcher's report has been applied.</summary>
        private void StepUntilLogged(string line)
        {
            // Up to 100 tries 20 ms apart, about two seconds, give the watcher time to report, and
            // each Step lets a frame apply the reload.
            for (int i = 0; i < 100 && !Log.Contains(line); i++)
            {
                Thread.Sleep(20);
                Step();
            }
            Assert.Contains(line, Log);
        }

        [Fact]
        public void CoreScriptsRunFirstThenTheOthers()
        {
            Start(("a.lua", "print('a sees core ' .. core_ready)"), ("mods/b.lua", "print('b loaded')"));
            Assert.Contains("a sees core yes", Log);
            // Scripts in subfolders are loaded at boot too, and each load is logged by its path
            // relative to ScriptPath.
            Assert.Contains("Reloading script \"mods/b.lua\"", Log);
            Assert.Contains("b loaded", Log);
            Assert.True(GameObject.Find("_LuaManager"));
        }

        [Fact]
        public void ChangedCreatedAndRenamedScriptsReloadInTheFrameLoop()
        {
            Start(("mods/b.lua", "print('b v1')"));
            var loaded = new List<string>();
            ScriptLoader.Instance.OnScriptLoaded += loaded.Add;
            Write("mods/b.lua", "print('b v2')");
            StepUntilLogged("b v2");
            Write("mods/c.lua", "print('c new')");
            StepUntilLogged("c new");
            // A rename is picked up as a script under the new name.
            File.Move(Path.Combine(ScriptLoader.ScriptPath, "mods/c.lua"), Path.Combine(ScriptLoader.ScriptPath, "mods/d.lua"));
            StepUntilLogged("Reloading script \"mods/d.lua\"");
            Assert.Contains("mods/b.lua", loaded);
            Assert.Contains("mods/c.lua", loaded);
            Assert.Contains("mods/d.lua", loaded);
        }

        [Fact]
        public void GlobalScriptFunctionIsCalledWithConvertedArguments()
        {
            Start(("sum.lua", "print('sum ' .. add_numbers(2, 3.5))"), ("extra.lua", "add_numbers(1, 2, 3)"));
            Assert.Contains("sum 5", Log);
            // Three arguments to the two-parameter function log an error naming the C# method
            // instead of running it.
            Assert.Contains(Log, l => l.Contains("Invalid number of arguments for lua->C# call to ScriptingTests.Add"));
        }

        [Fact]
        public void CStyleCommentsAreStrippedButNotFromLuaStringsOrComments()
        {
            Start(("url.lua", "print('see http://a.b') // gone\n-- also http://a.b\nprint(\"x /* y */\") /* gone */\nprint([[//z]])\nprint('end') // gone"));
            Assert.Contains("see http://a.b", Log);
            Assert.Contains("x /* y */", Log);
            Assert.Contains("//z", Log);
            Assert.Contains("end", Log);
        }

        [Fact]
        public void CallHookCallsLuaHookCall()
        {
            Start();
            // The name and the number reach Lua's hook.Call, which prints them as hook BossDied 3.
            ScriptLoader.Instance.CallHook("BossDied", 3);
            Assert.Contains("hook BossDied 3", Log);
        }

        [Fact]
        public void SyntaxErrorIsReportedAndOtherScriptsStillLoad()
        {
            // The syntax error is logged with the file's name and the exception type, and
            // b_fine.lua still runs.
            Start(("a_broken.lua", "print('broken'"), ("b_fine.lua", "print('fine')"));
            Assert.Contains(Log, l => l.Contains("a_broken.lua") && l.Contains("SyntaxErrorException"));
            Assert.Contains("fine", Log);
        }
    }
}
