/*
 * A global debug cheat layer that exists in every scene from startup. A secret Right Shift + K + P
 * chord unlocks it. Once unlocked, keyboard shortcuts jump to fixed levels, toggle an on-screen
 * help panel and switch player immortality. Update reads input and writes the shared flags, and
 * OnGUI only reads those same flags to draw the panel, so nothing is shown or applied until the
 * unlock chord has been pressed.
 */
using UnityEngine;

public class CheatsScript : SingletonBehavior<CheatsScript>
{
    /// <summary>
    /// Gate for every other shortcut and for the help panel; it starts false, so a fresh run
    /// behaves normally until the chord is pressed.
    /// </summary>
    public bool CheatsEnabled;
    public bool ShowGui = true;
    /// <summary>
    /// Starts true, so the first unlock makes players unable to die straight away; it is copied
    /// onto each player every frame while cheats are on.
    /// </summary>
    public bool NoDeath = true;
    
    /// <summary>
    /// Runs automatically when the game starts, with no scene object needed. DontDestroyOnLoad
    /// keeps the object alive across level loads, and DontSave keeps the editor from writing it
    /// into a scene.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void CreateCheats()
    {
        GameObject obj = new GameObject("_CheatsGlobal");
        // Stores the new component in the inherited _inst field directly.
        _inst = obj.AddComponent<CheatsScript>();
        DontDestroyOnLoad(obj);
        obj.hideFlags = HideFlags.DontSave;
    }

    private void Update()
    {
        // GetKey for the held keys and GetKeyDown for P makes the chord fire once per P press
        // rather than on every frame P is held.
        if (Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.K) && Input.GetKeyDown(KeyCode.P))
        {
            CheatsEnabled = !CheatsEnabled;
            // The same P press must not also toggle immortality below.
            return;
        }
        if (CheatsEnabled)
        {
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.H))
            {
                ShowGui = !ShowGui;
            }
            // Time.timeScale is global and survives scene loads, so each jump sets it back to 1
            // before loading; the return skips the rest of this frame's cheat handling.
            if (Input.GetKey(KeyCode.RightShift))
            {
                if (Input.GetKeyDown(KeyCode.M))
                {
                    Time.timeScale = 1;
                    LoadSystem.Load(GameLevels.MainMenu);
                    return;
                }
                else if (Input.GetKeyDown(KeyCode.H))
                {
                    Time.timeScale = 1;
                    LoadSystem.Load(GameLevels.HubLevel);
                    return;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    Time.timeScale = 1;
                    LoadSystem.Load(GameLevels.DemoLevel);
                    return;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    Time.timeScale = 1;
                    LoadSystem.Load(GameLevels.Boss1Room);
                    return;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    Time.timeScale = 1;
                    LoadSystem.Load(GameLevels.Boss2Room);
                    return;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    Time.timeScale = 1;
                    LoadSystem.Load(GameLevels.FinalBossRoom);
                    return;
                }
            }
            if (Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.P))
            {
                NoDeath = !NoDeath;
            }
            // Written every frame so that players spawned later also get the flag; once cheats are
            // turned off this loop stops, and players keep the last value written.
            foreach (PlayerController player in PlayerManager.GetAllPlayers())
            {
                player.Health.NoDeath = NoDeath;
            }
        }
    }

    
    void OnGUI()
    {
        if (CheatsEnabled)
        {
            if (ShowGui)
            {
                // Integer division: on a 1920-wide screen the panel is 480 pixels wide and full
                // height, anchored top-left. The Box draws the background, and the layout area
                // over the same rect holds the labels.
                GUI.Box(new Rect(0, 0, Screen.width / 4, Screen.height), GUIContent.none);
                GUILayout.BeginArea(new Rect(0, 0, Screen.width / 4, Screen.height));
                GUILayout.Label("Cheats Enabled.  Press [Left Shift] + [H] to toggle this menu.");
                GUILayout.Label(
                    "Use [Right Shift] + [1,2,3,4] to load the matching boss scene." +
                    "  [Right Shift] + [H] to load Hub." +
                    "  [Right Shift] + [M] to return to main menu.");
                GUILayout.Label("Press Right Shift + P to toggle player immortality (can take damage, cannot die)");
                if (NoDeath)
                {
                    GUILayout.Label("Players cannot die");
                }
                GUILayout.EndArea();
            }
        }
    }
}
