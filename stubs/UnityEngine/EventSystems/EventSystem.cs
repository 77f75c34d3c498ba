// Stand-in for Unity's EventSystem and ExecuteEvents: the current selection, Return to submit it, and events sent by hand.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        /// <summary>The most recently enabled live EventSystem.</summary>
        public static EventSystem current => _current ? _current : null;

        public GameObject currentSelectedGameObject => _selected ? _selected : null;

        public void SetSelectedGameObject(GameObject selected) => _selected = selected;

        /// <summary>Return clicks the selection: the standalone input module's submit key.</summary>
        private void Update()
        {
            // Return sends a pointer click to the selection, and no input module is needed. In
            // Unity, the standalone input module sends a submit event (ISubmitHandler) instead.
            if (Input.GetKeyDown(KeyCode.Return) && currentSelectedGameObject)
                ExecuteEvents.Execute(currentSelectedGameObject, new PointerEventData(this), ExecuteEvents.pointerClickHandler);
        }

        private void OnEnable() => _current = this;

        /// <summary>
        /// No system becomes current after this one is disabled, even if another is still enabled.
        /// Unity falls back to another enabled EventSystem.
        /// </summary>
        private void OnDisable()
        {
            if (ReferenceEquals(_current, this)) _current = null;
        }
    }

    public class StandaloneInputModule : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (handler, eventData) =>
            handler.OnPointerClick(eventData as PointerEventData ??
                throw new ArgumentException($"Invalid type: {eventData?.GetType()} passed to event expecting {typeof(PointerEventData)}"));

        /// <summary>Calls the function on every enabled component of the target that handles T; whether any did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (!target || !target.activeInHierarchy) return false;
            var handlers = new List<T>();
            foreach (var c in target.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(handler);
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }
}
