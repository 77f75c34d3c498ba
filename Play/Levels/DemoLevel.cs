using UnityEngine;

namespace Play
{
    public static partial class Levels
    {
        public const string DemoBossPrefab = "Prefabs/Bosses/DemoBoss";

        /// <summary>
        /// The first Guardian's arena: the boss, the totem that feeds its shield, the players and
        /// their cards, the level end.
        /// </summary>
        private static void DemoLevel()
        {
            Camera();
            Walls(Vector2.zero, new Vector2(32, 20));
            // The punch hovers 4.5 units above its target, through walls: a deep north wall pushes
            // the boss back into the arena when it ends up there.
            var north = GameObject.Find("North").GetComponent<BoxCollider2D>();
            north.size = new Vector2(60, 10);
            north.transform.position += new Vector3(0, 4.5f);
            var boss = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(DemoBossPrefab), new Vector3(0, 5), Quaternion.identity);
            boss.name = "DemoBoss";

            // The shield breaks only with Unholy damage, which no player deals: the totem's
            // death lands that hit, a light one, on the Guardian's health.
            var totem = Object("Totem", new Vector3(-13, 7));
            totem.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            var health = totem.AddComponent<HealthComponent>();
            health.BaseHealth = health.CurrentHealth = 20;
            var shield = boss.GetComponent<ImmortalUntilDamagedByType>();
            var death = totem.AddComponent<DeathComponent>();
            death.DestroyOnDeath = true;
            death.OnDeath += () => boss.GetComponent<HealthComponent>().TakeDamage(new DamageInfo { BaseAmount = 1, Type = shield.Type });

            Players(SpawnRow);
            StatusUI();
            LevelEndUI(boss.GetComponent<PlayerController>(), "BOSS0_");
        }
    }
}
