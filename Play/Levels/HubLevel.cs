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
            // The room reaches up to where the tutorial parks its Shadow Guardian, (0, 20).
            Walls(new Vector2(0, 7), new Vector2(30, 30));
            Players(SpawnRow);
            StatusUI();

            var floaty = Object("Floaty", new Vector3(0, 1));
            var pc = floaty.AddComponent<PlayerController>();
            pc.Team = Team.Player;
            Object("Sprite", floaty.transform.position, floaty.transform).AddComponent<SpriteRenderer>();
            floaty.AddComponent<CameraTrackTarget>();
            floaty.AddComponent<UsableComponent>().OnUse += user => DialogueManager.StartDialogue("GAMESTART", user);

            var tutorial = new GameObject("TutorialAssets").AddComponent<TutorialAssetComponent>();
            tutorial.Floaty = pc;

            // The Shadow Guardian: the demo boss kept asleep under an inactive holder, set up for the
            // tutorial (no AI phases, no totem shield); the tutorial wakes copies of it.
            var holder = new GameObject("TutorialBossTemplate");
            holder.SetActive(false);
            var boss = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(DemoBossPrefab), holder.transform);
            boss.name = "Shadow Guardian";
            boss.GetComponent<DemoBossAttackAssignment>().isTutorial = true;
            boss.GetComponent<ImmortalUntilDamagedByType>().enabled = false;
            tutorial.TutorialBoss = boss;
        }
    }
}
