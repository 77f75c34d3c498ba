using Dialogue;
using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        /// <summary>
        /// The hub: Floaty, whom a player talks to with Confirm (conversation GAMESTART), the
        /// tutorial's pieces, and the doors to the Guardians, each opened by beating the one before.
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
            // A use during a running conversation (the tutorial unfreezes players while GAMESTART stays
            // active) does not start it again.
            floaty.AddComponent<UsableComponent>().OnUse += user =>
            {
                if (!DialogueManager.Instance.Active) DialogueManager.StartDialogue("GAMESTART", user);
            };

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

            Door(Object("Door to DemoLevel", new Vector3(-13, 21)), GameLevels.DemoLevel, null);
            Door(Object("Door to Boss1Room", new Vector3(13, 21)), GameLevels.Boss1Room, "BOSS0_VICTORY");
            Door(Object("Door to Boss2Room", new Vector3(-14, 5)), GameLevels.Boss2Room, "BOSS1_VICTORY");
            Door(Object("Door to FinalBossRoom", new Vector3(14, 5)), GameLevels.FinalBossRoom, "BOSS2_VICTORY");
        }
    }
}
