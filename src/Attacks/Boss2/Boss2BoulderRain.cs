/*
 * Drives a boulder rain. After WindupTime, Firing is on for LoopTime, then CooldownTime passes
 * before the attack completes. During firing, each spawn wave walks across the width of the
 * assigned spawn bounds and may drop a holy-damage boulder projectile at each step. Waves repeat
 * at the configured spawn rate, and emit sounds are capped at ten per second.
 */
using Attacks;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace Attacks.Boss2
{
    public class Boss2BoulderRain : Boss2BaseAttack
    {
        private float _Damage = 2;
        public float Damage { get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss2.Attacks.BoulderRain.Damage"); } }

        private float _WindupTime = 1;
        public float WindupTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss2.Attacks.BoulderRain.WindupTime"); } }

        private float _LoopTime = 4;
        public float LoopTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_LoopTime, "Boss2.Attacks.BoulderRain.LoopTime"); } }

        private float _CooldownTime = 1;
        public float CooldownTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_CooldownTime, "Boss2.Attacks.BoulderRain.CooldownTime"); } }
        
        public override void SetupAttack()
        {
            Windup();
        }
        
        private float nextSoundTime = 0;
        
        public override void FixedUpdate()
        {
            if (Firing)
            {
                // nextSpawn starts at zero, so the first wave fires on the first physics step
                // after Firing turns on.
                if (Time.timeSinceLevelLoad > nextSpawn)
                {
                    float spawnX = Assignment.BoulderSpawnBounds.min.x;

                    // Example with the defaults: bounds from x = -10 to 10 and a step of 2 test x
                    // = -10, -8, ..., 8. That is ten columns, each with a 15% chance, or about 1.5
                    // boulders per wave. The loop ends only when SpawnDistance is positive.
                    while (spawnX < Assignment.BoulderSpawnBounds.max.x)
                    {
                        if (Random.Range(0f, 100f) < Configuration.GlobalConfig.GetConfiguredOverride(15f, "Boss2.Attacks.BoulderRain.SpawnChance"))
                        {
                            GameObject projectileObject = Instantiate(Assignment.BoulderProjectile);
                            projectileObject.transform.position = new Vector3(spawnX, Assignment.BoulderSpawnBounds.center.y, 0);
                            // Together these two lines rotate the boulder -90° about z, so its
                            // local up points along world right and its local right points down.
                            projectileObject.transform.up = Vector2.right;
                            projectileObject.transform.right = -Vector2.up;
                            projectileObject.transform.localScale *= Configuration.GlobalConfig.GetConfiguredOverride(2f, "Boss2.Attacks.BoulderRain.ProjectileScale");
                            
                            if (Time.timeSinceLevelLoad > nextSoundTime)
                            {
                                SoundManager.PlaySpatialSound(projectileObject.transform.position, new List<string>
                                {
                                    "Sounds/Bosses/Boss2/Boss2_BoulderRain_Emit",
                                    "Sounds/Bosses/Boss2/Boss2_BoulderRain_Emit_2",
                                }.Random(), null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                                // At most one emit sound per 0.1 s, however many boulders a wave
                                // spawns.
                                nextSoundTime = Time.timeSinceLevelLoad + 1f / 10;
                            }
                                
                            Projectile p = projectileObject.GetComponent<Projectile>();

                            p.WorldHits = 1;

                            p.Setup(Attacker, Configuration.GlobalConfig.GetConfiguredOverride(30f, "Boss2.Attacks.BoulderRain.ProjectileSpeed"), Damage, DamageType.Holy, true, "Sounds/Bosses/Boss2/Boss2_BoulderRain_1");
                        }

                        spawnX += Configuration.GlobalConfig.GetConfiguredOverride(2f, "Boss2.Attacks.BoulderRain.SpawnDistance");
                    }

                    // The next wave is due SpawnRate seconds (0.4 by default) after this one.
                    nextSpawn = Time.timeSinceLevelLoad + Configuration.GlobalConfig.GetConfiguredOverride(0.4f, "Boss2.Attacks.BoulderRain.SpawnRate");
                }
            }
        }
        
        public override void OnAttackCompleted()
        {
            WindingUp = CoolingDown = false;
        }

        private float nextSpawn;

        private void Windup()
        {
            WindingUp = true;

            RunDelayed(() => {
                WindingUp = false;
                Loop();
            }, WindupTime);
        }

        private void Loop()
        {
            Firing = true;

            RunDelayed(() => {
                Firing = false;
                Cooldown();
            }, LoopTime);

        }

        private void Cooldown()
        {
            CoolingDown = true;
            RunDelayed(() =>
            {
                CompleteAttack();            
            }, CooldownTime);
        }
    }
}
