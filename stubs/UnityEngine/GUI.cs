// Stand-in for Unity's immediate-mode GUI: nothing is drawn; the labels of this frame are recorded
// so that the host can print them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public static GUIContent none => new GUIContent("");
    }

    public static class GUI
    {
        private static readonly List<string> Drawn = new List<string>();

        /// <summary>The labels drawn by OnGUI in the last frame (stand-in only).</summary>
        public static IReadOnlyList<string> Labels { get; private set; } = new List<string>();

        internal static void BeginFrame()
        {
            Labels = new List<string>(Drawn);
            Drawn.Clear();
        }

        internal static void Record(string text)
        {
            if (!string.IsNullOrEmpty(text)) Drawn.Add(text);
        }

        public static void Label(Rect position, string text) => Record(text);

        public static void Box(Rect position, GUIContent content) => Record(content?.text);
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text) => GUI.Record(text);
    }
}
