/*
 * Raises roots under every living enemy. After a windup it records each living enemy's position,
 * waits SpawnDelay, then spawns a damaging root at each recorded spot; after LoopTime it cools
 * down and completes. Spawned roots are kept in SpawnedRoots and destroyed when the attack
 * completes, including by Interrupt. With the defaults a run lasts 2 + 2 + 1 = 5 s.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3RootSlam : Boss3BaseAttack
    {
        public bool Firing;

        private bool fading;

        public List<GameObject> SpawnedRoots = new List<GameObject>();

        public GameObject RootPrefab
        {
            get
            {
                return Assignment.RootPrefab;
            }
        }

        public float Damage
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(4f, "Boss3.Attacks.RootSlam.Damage");
            }
        }

        public float WindupTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(2f, "Boss3.Attacks.RootSlam.WindupTime");
            }
        }

        public float LoopTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(2f, "Boss3.Attacks.RootSlam.LoopTime");
            }
        }

        public float CooldownTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(1f, "Boss3.Attacks.RootSlam.CooldownTime");
            }
        }

        public float AudioFadeTime
        {
            get
            {
                return 0.2f;
            }
        }

        public float SpawnDelay
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(0.2f, "Boss3.Attacks.RootSlam.SpawnDelay");
            }
        }

        public override void SetupAttack()
        {
            base.SetupAttack();
            Windup();
        }

        public override void Update()
        {
            base.Update();
            // Holding the desired move at zero keeps the boss still for the whole attack.
            Player.Move.DesiredMove = Vector2.zero;
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            base.OnAttackCompleted();
            WindingUp = false;
            CoolingDown = false;
            Firing = false;
            foreach (var root in SpawnedRoots)
            {
                // The Unity truth test skips roots already destroyed elsewhere, so Destroy is only
                // called on live objects.
                if (root)
                {
                    Destroy(root);
                }
            }
            // Clearing the list keeps the next run from touching these objects again.
            SpawnedRoots.Clear();
        }

        void Windup()
        {
            WindingUp = true;
            RunDelayed(() =>
            {
                // Each delayed step is dropped once the attack is no longer current.
                if (!IsCurrentAttack) return;
                WindingUp = false;
                Loop();
            }, WindupTime);
        }

        void Loop()
        {
            Firing = true;
            var positions = new List<Vector3>();
            // Positions are taken now, not when the roots appear, so an enemy that moves during
            // SpawnDelay (0.2 s by default) can leave the spot before its root rises.
            foreach(var p in PlayerManager.GetEnemiesOf(Player))
            {
                // Skips entries whose objects are destroyed as well as enemies that are no longer
                // alive.
                if(p && p.Health.IsAlive)
                {
                    positions.Add(p.transform.position);
                }
            }
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                foreach (var pos in positions)
                {
                    var obj = Instantiate(RootPrefab, pos, Quaternion.identity);
                    // Roots right of x = 0 are mirrored by negating the x scale; for example, a
                    // scale of (1, 1) becomes (-1, 1).
                    if (pos.x > 0)
                    {
                        var scale = obj.transform.localScale;
                        scale.x = -scale.x;
                        obj.transform.localScale = scale;
                    }
                    var projectile = obj.GetComponentInChildren<Projectile>();
                    // Gets a speed of 0 and keeps the projectile's own damage type, so only the
                    // damage comes from this attack's setting.
                    projectile.Setup(Player.Attacker, 0f, Damage, projectile.Type);
                    SpawnedRoots.Add(obj);

                    SoundManager.PlaySpatialSound(obj.transform.position, "Sounds/Bosses/Boss3/Boss3_RootSlam_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                    ScreenShake.AddScreenShake(2, 0.25f, 4f, "Boss3.Attacks.RootSlam.RootShake");
                }
            }, SpawnDelay);
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                fading = true;
                Firing = false;
                Cooldown();
            }, LoopTime);
        }

        void Cooldown()
        {
            CoolingDown = true;
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                CompleteAttack();
            }, CooldownTime);
        }
    }
}
