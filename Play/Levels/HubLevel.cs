using Dialogue;
using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        /// <summary>
        /// The hub: Floaty, whom a player talks to with Confirm (conversation GAMESTART), and the
        /// tutorial's pieces.
        /// </summary>
        private static void HubLevel()
        {
            Camera();
            Walls(new Vector2(0, 0), new Vector2(24, 14));
            Players(new Vector3(0, -4), new Vector3(2, -4), new Vector3(-2, -4), new Vector3(4, -4));

            var floaty = Object("Floaty", new Vector3(0, 1));
            var pc = floaty.AddComponent<PlayerController>();
            pc.Team = Team.Player;
            Object("Sprite", floaty.transform.position, floaty.transform).AddComponent<SpriteRenderer>();
            floaty.AddComponent<CameraTrackTarget>();
            floaty.AddComponent<UsableComponent>().OnUse += user => DialogueManager.StartDialogue("GAMESTART", user);

            var tutorial = new GameObject("TutorialAssets").AddComponent<TutorialAssetComponent>();
            tutorial.Floaty = pc;
        }
    }
}
