using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        public const string Boss2Prefab = "Prefabs/Bosses/Boss2";

        /// <summary>
        /// The nature Guardian stands above the middle of a 30 x 20 arena; its roots, minion spawns
        /// and boulder bounds are in its prefab. The players below it with their status cards, and
        /// the level end with its banners.
        /// </summary>
        private static void Boss2Room()
        {
            Camera();
            Walls(Vector2.zero, new Vector2(30, 20));
            var boss = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(Boss2Prefab));
            boss.name = "Boss2";
            Players(SpawnRow);
            StatusUI();
            LevelEndUI(boss.GetComponent<PlayerController>(), "BOSS2_");
        }
    }
}
