// Stand-in for the Unity player loop (not a Unity type): Boot, Step and Reset, the lifecycle
// messages, deferred destruction and the scene registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        private static readonly List<Behaviour> PendingStart = new List<Behaviour>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> DelayedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), Func<object, object, object>> Methods =
            new Dictionary<(Type, string), Func<object, object, object>>();
        private static readonly HashSet<Component> Enabled = new HashSet<Component>();
        private static readonly HashSet<Behaviour> Started = new HashSet<Behaviour>();
        private static bool _booted;
        private static float _fixedAccumulator;

        /// <summary>The assemblies that hold game code: every loaded one that references UnityEngine.</summary>
        internal static IEnumerable<Assembly> GameAssemblies
        {
            get
            {
                var mine = typeof(Engine).Assembly.GetName().Name;
                return AppDomain.CurrentDomain.GetAssemblies().Where(a =>
                    a == typeof(Engine).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == mine));
            }
        }

        /// <summary>Loads the game's assemblies and runs every [RuntimeInitializeOnLoadMethod] once.</summary>
        public static void Boot()
        {
            if (_booted) return;
            _booted = true;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var an = AssemblyName.GetAssemblyName(file);
                    if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == an.Name)) continue;
                    var asm = Assembly.Load(an);
                    asm.GetReferencedAssemblies();
                }
                catch (Exception) { }
            }
            foreach (var asm in GameAssemblies.ToArray())
            foreach (var type in SafeTypes(asm))
            foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null && !m.ContainsGenericParameters)
                    Guard(() => m.Invoke(null, null));
        }

        internal static Type[] SafeTypes(Assembly asm)
        {
            try { return asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        /// <summary>Destroys every object and clears the engine's state, for tests.</summary>
        public static void Reset()
        {
            foreach (var go in SceneObjects.ToArray())
                if (go && go.transform.parent == null) DestroyNow(go);
            SceneObjects.Clear();
            PendingStart.Clear();
            DestroyQueue.Clear();
            DelayedDestroy.Clear();
            Enabled.Clear();
            Started.Clear();
            Coroutines.Clear();
            _fixedAccumulator = 0;
            _booted = false;
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            Debug.ClearListeners();
            SceneManagement.SceneManager.ResetState();
            ResetHook?.Invoke();
        }

        /// <summary>Stand-in parts that keep state of their own clear it here.</summary>
        internal static event Action ResetHook;

        /// <summary>Runs the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        internal static bool InFrame { get; private set; }

        private static void Frame()
        {
            InFrame = true;
            Time.BeginFrame();
            Input.BeginFrame();
            _fixedAccumulator += Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixed();
                RunStarts();
                Broadcast("FixedUpdate");
                Guard(Physics2D.Step);
                Time.EndFixed();
            }
            RunStarts();
            Broadcast("Update");
            Coroutines.Tick();
            Broadcast("LateUpdate");
            GUI.BeginFrame();
            // OnGUI is sent once per frame here. Unity calls it at least twice per frame, for a
            // layout pass and a repaint pass, and again for each input event.
            Broadcast("OnGUI");
            foreach (var pair in DelayedDestroy.ToArray())
            {
                if (pair.Value > Time.time) continue;
                DelayedDestroy.Remove(pair);
                QueueDestroy(pair.Key);
            }
            FlushDestroyed();
            InFrame = false;
            SceneManagement.SceneManager.RunPendingLoad();
        }

        private static void RunStarts()
        {
            foreach (var b in PendingStart.ToArray())
            {
                if (!b) { PendingStart.Remove(b); continue; }
                if (!b.isActiveAndEnabled) continue;
                PendingStart.Remove(b);
                Started.Add(b);
                if (Call(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var go in SceneObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is Behaviour b && Started.Contains(b) && b.isActiveAndEnabled)
                        Call(b, message);
            }
        }

        /// <summary>Sends a message to every enabled behaviour on the object, as physics does.</summary>
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            // Disabled behaviours get no message here. Unity sends collision and trigger messages
            // to disabled MonoBehaviours as well, so that a script can enable itself in response.
            if (!go || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && b.isActiveAndEnabled)
                    Call(b, message, arg);
        }

        /// <summary>Calls the named message method (any access level, base classes included) if the object has one.</summary>
        internal static object Call(object target, string message, object arg = null)
        {
            var fn = Find(target.GetType(), message);
            if (fn == null) return null;
            try { return fn(target, arg); }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        private static Func<object, object, object> Find(Type type, string message)
        {
            if (Methods.TryGetValue((type, message), out var fn)) return fn;
            MethodInfo method = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters);
                if (method != null) break;
            }
            if (method != null)
            {
                var self = Expression.Parameter(typeof(object));
                var arg = Expression.Parameter(typeof(object));
                var ps = method.GetParameters();
                Expression call = Expression.Call(Expression.Convert(self, method.DeclaringType), method,
                    ps.Select(p => (Expression)Expression.Convert(arg, p.ParameterType)));
                call = method.ReturnType == typeof(void)
                    ? Expression.Block(call, Expression.Constant(null))
                    : Expression.Convert(call, typeof(object));
                fn = Expression.Lambda<Func<object, object, object>>(call, self, arg).Compile();
            }
            Methods[(type, message)] = fn;
            return fn;
        }

        /// <summary>Runs an action, logging an exception as Unity does instead of stopping the loop.</summary>
        internal static void Guard(Action act)
        {
            try { act(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        internal static Component CreateComponent(Type type, GameObject go)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var old = go.transform;
                if (old.GetType() == type) return old;
                var t = (Transform)Activator.CreateInstance(type);
                go.ReplaceTransform(t);
                return t;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            Serializer.InitializeFields(c);
            go.components.Add(c);
            return c;
        }

        /// <summary>Runs Awake and OnEnable through an object that has become active.</summary>
        internal static void Awaken(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c && go.activeInHierarchy) AwakenComponent(c);
            foreach (var child in go.transform.children.ToArray())
                Awaken(child.gameObject);
        }

        internal static void AwakenComponent(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!c || !c.gameObject.activeInHierarchy) return;
            if (c is Behaviour b && !b.enabled_) return;
            if (!Enabled.Add(c)) return;
            Call(c, "OnEnable");
            if (c is Behaviour beh && !Started.Contains(beh) && !PendingStart.Contains(beh)) PendingStart.Add(beh);
        }

        internal static void DisableComponent(Component c)
        {
            if (!Enabled.Remove(c)) return;
            Call(c, "OnDisable");
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabled_ == value) return;
            b.enabled_ = value;
            if (!b.gameObject || !b.gameObject.activeInHierarchy) return;
            if (value) AwakenComponent(b);
            else DisableComponent(b);
        }

        /// <summary>Runs OnDisable through an object that has become inactive and stops its coroutines.</summary>
        internal static void Deactivated(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                DisableComponent(c);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var child in go.transform.children.ToArray())
                Deactivated(child.gameObject);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!DestroyQueue.Contains(obj)) DestroyQueue.Add(obj);
        }

        internal static void DestroyLater(Object obj, float time) => DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, time));

        private static void FlushDestroyed()
        {
            while (DestroyQueue.Count > 0)
            {
                var batch = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                // As Unity: every component's OnDisable runs (siblings still alive) before any is destroyed.
                foreach (var c in go.components.ToArray()) DisableComponent(c);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go._destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                SceneObjects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                Call(obj, "OnDisable");
                Call(obj, "OnDestroy");
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            DisableComponent(c);
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (c.awoken) Call(c, "OnDestroy");
            c._destroyed = true;
            if (c is Behaviour b)
            {
                PendingStart.Remove(b);
                Started.Remove(b);
            }
        }
    }
}
