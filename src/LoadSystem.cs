using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LoadSystem
{
    /// <summary>
    /// Loads the level behind a black loading screen that fades out once it is in.
    /// </summary>
    public static void Load(GameLevels level)
    {
        Debug.Log($"Loading {level}...");
        OverlayController.SetOverlayColor(Color.black);
        LoadWithoutScreen(level);
        CoroutineManager.Run(RevealLevel());
    }

    public static void LoadWithoutScreen(GameLevels level)
    {
        SceneManager.LoadScene(level.ToString());
    }

    private static IEnumerator RevealLevel()
    {
        yield return null;
        yield return OverlayController.Fade(0.5f, 0f);
    }
}
