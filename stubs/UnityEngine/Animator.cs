// Stand-in for Unity's Animator: keeps its bool parameters, speed and the current state's time; nothing is animated
// but the clip's keys that switch objects under it on and off.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private double _stateTime;

        public float speed { get; set; } = 1f;

        /// <summary>Stand-in for the current clip's length in seconds: normalized time grows by speed / clipLength a second.</summary>
        public float clipLength = 1f;

        /// <summary>Stand-in for a clip's active-state curves: at each normalized time the object at path under this one is switched.</summary>
        public List<ActiveKey> activeKeys;

        [Serializable]
        public class ActiveKey
        {
            public float time;
            public string path;
            public bool active;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        /// <summary>Nothing reads integer parameters here, so none is kept.</summary>
        public void SetInteger(string name, int value) { }
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;

        /// <summary>Starts the named state from its beginning.</summary>
        public void Play(string stateName)
        {
            _stateTime = 0;
        }

        /// <summary>The current state (every layer shares it).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo((float)_stateTime);

        private void OnEnable()
        {
            _stateTime = 0;
            ApplyKeys(-1, 0);
        }

        private void Update()
        {
            var from = _stateTime;
            _stateTime += Time.deltaTime * speed / clipLength;
            ApplyKeys(from, _stateTime);
        }

        private void ApplyKeys(double from, double to)
        {
            foreach (var key in activeKeys)
                if (key.time > from && key.time <= to)
                    transform.Find(key.path)?.gameObject.SetActive(key.active);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(float normalizedTime)
        {
            _normalizedTime = normalizedTime;
        }

        public float normalizedTime => _normalizedTime;
    }

    /// <summary>A blank controller asset.</summary>
    public class RuntimeAnimatorController : Object
    {
    }
}
