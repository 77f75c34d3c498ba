// Stand-in for Unity's GameObject: components, hierarchy activity, layers and the scene registry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        private Transform _transform;

        public int layer;
        /// <summary>
        /// A plain field: any string is accepted. Unity's tag setter throws for a tag that is not
        /// defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            _transform = new Transform();
            _transform.Attach(this);
            components.Add(_transform);
            if (!asset) Engine.SceneObjects.Add(this);
        }

        public Transform transform => _transform;

        /// <summary>Swaps the plain Transform for a RectTransform, keeping its place and children.</summary>
        internal void ReplaceTransform(Transform t)
        {
            var old = _transform;
            t.Attach(this);
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t._parent = old._parent;
            if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = t;
            foreach (var child in old.children)
            {
                child._parent = t;
                t.children.Add(child);
            }
            components[components.IndexOf(old)] = t;
            old._destroyed = true;
            _transform = t;
        }

        public GameObject gameObject => this;

        public bool activeSelf => activeSelf_;

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || isAsset) return false;
                for (var t = _transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelf_) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool wasActive = activeInHierarchy;
            activeSelf_ = value;
            bool nowActive = activeInHierarchy;
            if (wasActive && !nowActive) Engine.Deactivated(this);
            else if (!wasActive && nowActive) Engine.Awaken(this);
        }

        /// <summary>
        /// Only the object's own name is compared, so a name with '/' never matches. Unity also
        /// accepts a hierarchy path such as "Parent/Child".
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.SceneObjects)
                if (go && go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = Engine.CreateComponent(type, this);
            if (activeInHierarchy) Engine.AwakenComponent(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (c && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => components.Where(c => c && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!go) return;
            if (!includeInactive && !go.activeSelf_) return;
            foreach (var c in go.components)
                if (c && c is T t) list.Add(t);
            foreach (var child in go._transform.children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy && !isAsset) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default;
        }
    }
}
