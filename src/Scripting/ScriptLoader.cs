/*
 * Runs Lua scripts from the streaming assets Scripts folder in one shared MoonSharp environment,
 * which is built lazily with C# methods marked GlobalScriptFunction exposed as Lua globals. On
 * enable, scripts under Core load at once, then the rest are queued and drained. A file watcher
 * queues changed, created or renamed files from its own thread, and Update drains that queue so
 * reloads run on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions ;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;
using MoonSharp.Interpreter.Loaders;
using UnityEngine;

namespace Scripting {
	public class ScriptLoader : SingletonBehavior<ScriptLoader> {
		public static string ScriptPath { get { return Application.streamingAssetsPath + "/Scripts"; } }
		public List<DynValue> LoadedScripts;
		Script _env;
		public Action<string> OnScriptLoaded;
		ConcurrentQueue<string> PathsToLoad = new ConcurrentQueue<string>();
		/// <summary>
		/// Built on first access, so the registration below runs once per instance; the
		/// AutomaticRegistrationPolicy is set globally for all UserData.
		/// </summary>
		public Script LuaEnvironment {
			get {
				if (_env == null) {
					_env = new Script();
					UserData.RegistrationPolicy = new AutomaticRegistrationPolicy();
					_env.Options.DebugPrint = s => Debug.Log(s, this);
					_env.Options.ScriptLoader = new FileSystemScriptLoader() ;
					InitialLoadManager.RunMethodsWithAttribute<GlobalScriptFunction>((type, method, attr) => {
						var par = method.GetParameters();
						// Each wrapper converts Lua arguments by position to the C# parameter
						// types and invokes the method with a null target, as a static call.
						_env.Globals[attr.Name] = (Func<CallbackArguments, object>)(args => {
							object[] parameters = new object[par.Length];
							var arr = args.GetArray();
							if (arr.Length > par.Length) {
								throw new ArgumentException("Invalid number of arguments for lua->C# call to " + type.Name + "." + method.Name);
							}
							// Fewer arguments than parameters leave the rest null: a
							// three-parameter method called with one argument gets [arg, null,
							// null].
							for (int i = 0; i < Math.Min(par.Length, arr.Length); i++) {
								var dyn = arr[i];
								var obj = dyn.ToObject(par[i].ParameterType);
								// A conversion that yields null rejects the call, so an explicit
								// nil argument throws here.
								if (obj == null) {
									throw new ArgumentException("Invalid argument (" + i + ") for lua->C# call to " + type.Name + "." + method.Name);
								}
								parameters[i] = obj;
							}
							return method.Invoke(null, parameters);
						});
					});
				}
				return _env;
			}
		}

		public FileSystemWatcher Watcher { get; internal set; }
		private void OnEnable() {
			// With no Scripts folder nothing loads and no watcher is made, which OnDisable allows
			// for with its null check.
			if (!Directory.Exists(ScriptPath)) return;
			InitialScriptLoad();
			Watcher = new FileSystemWatcher(ScriptPath, "*.lua");
			Watcher.IncludeSubdirectories = true;
			Watcher.Changed += ScriptChanged;
			Watcher.Created += ScriptChanged;
			Watcher.Renamed += ScriptChanged;
			Watcher.EnableRaisingEvents = true;
		}

		private void OnDisable() {
			if (Watcher != null) {
				Watcher.EnableRaisingEvents = false;
				Watcher.Dispose();
			}
		}

		void ScriptChanged (object sender, FileSystemEventArgs e) {
			// Runs on the watcher's thread; after spinning about 0.1 s it queues the path for
			// Update to load on the main thread.
			var start = DateTime.Now;
			while ((DateTime.Now - start).TotalSeconds <= 0.1);
			PathsToLoad.Enqueue(e.FullPath);
		}

		void Update() {
			MainThreadLoadQueuedScripts();
		}

		private void MainThreadLoadQueuedScripts() {
			string path;
			while (PathsToLoad.TryDequeue(out path)) {
				Debug.Log("Reloading script \"" + DirectoryEx.MakeRelativePath(ScriptPath, path) + "\"");
				LoadScript(path, 0);
			}
		}

		public void LoadScript(string path, int attempts = 0) {
			// Attempts 0, 1 and 2 run; each IOException waits 16 ms and recurses, so a third
			// failure logs an error at attempt 3. Other exceptions are logged without retry.
			if (attempts > 2) {
				Debug.LogError("Failed to load script");
				return;
			}
			try {
				var txt = File.ReadAllText(path);
				// C-style comments are stripped; Lua strings and "--" comments are kept whole.
				var noComments = Regex.Replace(txt, @"(""(\\.|[^""\\\n])*""|'(\\.|[^'\\\n])*'|\[(=*)\[[\s\S]*?\]\4\]|--[^\n]*)|((//(\\\n|[^\n])*\n?)|(/\*[\s\S]*?\*/))", m => m.Groups[1].Success ? m.Value : string.Empty);
				var name = DirectoryEx.MakeRelativePath(ScriptPath, path);
				LuaEnvironment.DoString(noComments, codeFriendlyName:name);
				if ( OnScriptLoaded != null)
					OnScriptLoaded(name);
			} catch (IOException e) {
				System.Threading.Thread.Sleep(16);
				Debug.Log("Trying again... (" + e + ")");
				LoadScript(path, attempts: attempts + 1);
			} catch (Exception e) {
				Debug.LogError("Error while loading lua script at (" + path + "): " + e);
			}
		}

		public void CallHook(params object[] args) {
			// Passes args to the Lua function at hook.Call, so a loaded script must have set a
			// global hook table first.
			LuaEnvironment.Call((LuaEnvironment.Globals["hook"] as Table)["Call"], args);
		}

		void InitialScriptLoad() {
			if (!Directory.Exists(Path.Combine(ScriptPath, "Core")))
				return;
			Debug.Log("Loading lua scripts...");
			foreach (var script in Directory.GetFiles(Path.Combine(ScriptPath, "Core"), "*.lua", SearchOption.AllDirectories)) {
				LoadScript(script);
			}
			foreach (var fullPath in Directory.GetFiles(ScriptPath, "*.lua", SearchOption.AllDirectories)) {
				// Skips Core files, which were already loaded above.
				if (fullPath.Contains(Path.Combine(ScriptPath, "Core")))
					continue;
				PathsToLoad.Enqueue(fullPath);
			}
			MainThreadLoadQueuedScripts();
		}

		[DelayedLoadMethod(RunOnAssemblyReload = true)]
		static void _init() {

			// When no instance exists, creates the loader on a GameObject kept across scene loads.
			if (!Instance) {
				var go = new GameObject("_LuaManager");
				DontDestroyOnLoad(go);
				_inst = go.AddComponent<ScriptLoader>();
			}
		}
	}
}
