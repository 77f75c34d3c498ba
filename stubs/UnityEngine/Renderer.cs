// Stand-in for Unity's renderers, sprites, materials and gizmos: nothing is drawn; they keep their state.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        /// <summary>A plain flag: a Renderer is not a Behaviour, so no OnEnable/OnDisable.</summary>
        public bool enabled = true;
        public int sortingOrder;

        /// <summary>World box of a 1-unit sprite: centred on the position, scaled by lossyScale, flat in z.</summary>
        public virtual Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    /// <summary>A blank sprite asset.</summary>
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
        }

        /// <summary>Nothing reads a material's colours here, so none is kept.</summary>
        public void SetColor(string name, Color value) { }
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public Material sharedMaterial;
        public float startWidth = 1f;
        public float endWidth = 1f;
        [SerializeField] private Vector3[] m_Positions = { Vector3.zero, Vector3.forward };
        private Material _instance;

        /// <summary>This renderer's own material: a copy of sharedMaterial made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!sharedMaterial) return null;
                if (!ReferenceEquals(sharedMaterial, _instance))
                {
                    _instance = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial = _instance;
                }
                return _instance;
            }
        }

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError($"LineRenderer.SetPosition index {index} out of bounds");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError($"LineRenderer.GetPosition index {index} out of bounds");
                return Vector3.zero;
            }
            return m_Positions[index];
        }

        /// <summary>The box around the line's points (in world space).</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(World(m_Positions[0]), Vector3.zero);
                for (int i = 1; i < m_Positions.Length; i++) b.Encapsulate(new Bounds(World(m_Positions[i]), Vector3.zero));
                return b;
            }
        }

        private Vector3 World(Vector3 p) => useWorldSpace ? p : transform.TransformPoint(p);
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Only so that the namespace exists: the game imports it and uses nothing from it.</summary>
    internal static class RenderingPlaceholder
    {
    }
}
