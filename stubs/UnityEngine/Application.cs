// Stand-in for Unity's Application, Screen and HideFlags.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying => true;

        /// <summary>The output folder's Assets, where the build copies the game's assets.</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61,
    }
}
