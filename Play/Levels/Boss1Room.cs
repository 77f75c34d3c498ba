using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        public const string Boss1Prefab = "Prefabs/Bosses/Boss1";

        /// <summary>
        /// The fire Guardian's arena: the boss in the middle, the players below it with their status
        /// cards, "World" walls that phase 2 aims at, and the level end with its banners.
        /// </summary>
        private static void Boss1Room()
        {
            Camera();
            Walls(Vector2.zero, new Vector2(40, 24));
            Players(SpawnRow);
            StatusUI();
            var boss = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(Boss1Prefab));
            boss.name = "Boss1";
            // The corner and firestorm points belong to the room, not to the moving boss.
            boss.transform.Find("Arena").SetParent(null);
            LevelEndUI(boss.GetComponent<PlayerController>(), "BOSS1_");
        }
    }
}
