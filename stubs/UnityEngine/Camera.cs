// Stand-in for Unity's Camera, Canvas and RectTransform: nothing is drawn; they keep their state.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float farClipPlane = 1000f;
        public float nearClipPlane = 0.3f;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace,
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class RectTransform : Transform
    {
        /// <summary>The rect's size, centred on the position (pivot in the middle) and scaled by lossyScale.</summary>
        public Vector2 sizeDelta;

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCorners)
        {
            if (fourCorners == null || fourCorners.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            float x = sizeDelta.x * 0.5f, y = sizeDelta.y * 0.5f;
            fourCorners[0] = TransformPoint(new Vector3(-x, -y, 0));
            fourCorners[1] = TransformPoint(new Vector3(-x, y, 0));
            fourCorners[2] = TransformPoint(new Vector3(x, y, 0));
            fourCorners[3] = TransformPoint(new Vector3(x, -y, 0));
        }
    }
}
