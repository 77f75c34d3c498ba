// Stand-in for Unity's UI (uGUI) graphics, images, selectables and buttons: nothing is drawn; they keep their state.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        /// <summary>The object's transform, swapped for a RectTransform first if it is a plain one.</summary>
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] private float m_FillAmount = 1f;

        /// <summary>Clamped to 0..1, as Unity does.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        /// <summary>Makes this the current EventSystem's selection.</summary>
        public void Select()
        {
            var system = EventSystem.current;
            if (system) system.SetSelectedGameObject(gameObject);
        }

        public Selectable FindSelectableOnUp() => FindSelectable(Vector2.up);
        public Selectable FindSelectableOnDown() => FindSelectable(new Vector2(0, -1));
        public Selectable FindSelectableOnLeft() => FindSelectable(Vector2.left);
        public Selectable FindSelectableOnRight() => FindSelectable(Vector2.right);

        /// <summary>The nearest other active, enabled, interactable Selectable whose position lies that way, or null.</summary>
        private Selectable FindSelectable(Vector2 direction)
        {
            Vector2 here = transform.position;
            Selectable best = null;
            float bestDistance = float.PositiveInfinity;
            foreach (var other in FindObjectsOfType<Selectable>())
            {
                if (ReferenceEquals(other, this) || !other.isActiveAndEnabled || !other.interactable) continue;
                Vector2 offset = (Vector2)other.transform.position - here;
                if (Vector2.Dot(offset, direction) <= 0) continue;
                if (offset.sqrMagnitude < bestDistance)
                {
                    bestDistance = offset.sqrMagnitude;
                    best = other;
                }
            }
            return best;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>Not saved: never null, created with the button (so on AddComponent and Instantiate alike).</summary>
        private UnityEvent _onClick = new UnityEvent();

        public UnityEvent onClick
        {
            get => _onClick;
            set => _onClick = value ?? new UnityEvent();
        }

        /// <summary>Invokes onClick when the button is active, enabled and interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable) return;
            onClick.Invoke();
        }
    }
}
