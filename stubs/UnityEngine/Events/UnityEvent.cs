// Stand-in for Unity's UnityEvent: runtime listeners only (none are saved, as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        /// <summary>Removes every registration of that method on that target.</summary>
        public void RemoveListener(UnityAction call) => _listeners.RemoveAll(l => l.Equals(call));

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray()) listener?.Invoke();
        }
    }
}
