/*
 * Spawns minions on the boss's team in a ring around it. After a windup it schedules one delayed
 * spawn per minion, spread evenly in angle and staggered in time, then cools down and completes.
 * Every delayed step first checks that the attack is still current. The spawns share one sound
 * field, so each new spawn stops the last one's sound.
 */
using System;
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3MinionSpawn : Boss3BaseAttack
    {
        public int NumMinions
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(4, "Boss3.Attacks.MinionSpawn.NumMinions");
            }
        }
        
        public float WindupTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(1f, "Boss3.Attacks.MinionSpawn.WindupTime");
            }
        }
        
        public float LoopTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(2f, "Boss3.Attacks.MinionSpawn.LoopTime");
            }
        }
        
        public float CooldownTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(1f, "Boss3.Attacks.MinionSpawn.CooldownTime");
            }
        }

        public float SpawnDistance
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(1f, "Boss3.Attacks.MinionSpawn.SpawnDistance");
            }
        }

        private bool fading;

        private AudioSource sound;

        public override void SetupAttack()
        {
            base.SetupAttack();
            Windup();
        }

        public override void Update()
        {
            base.Update();
            // Movement is held at zero every frame, so every spawn is placed around the same spot.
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
            // The next run's first spawn must not stop a pooled source now playing another sound.
            sound = null;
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
            var count = NumMinions;
            for (var i = 0f; i < NumMinions; i++)
            {
                // Spaces the minions evenly around a circle of radius SpawnDistance. With the
                // default 4 minions the angles are 0, π/2, π and 3π/2, placing them right of,
                // above, left of and below the boss.
                var angle = (i / count) * Mathf.PI * 2;
                var offset = (Vector3.up * Mathf.Sin(angle) + Vector3.right * Mathf.Cos(angle)) * SpawnDistance;
                // offset is declared inside the loop, so each callback keeps its own position. The
                // delay is i divided by LoopTime, so with the defaults of 2 s and 4 minions the
                // spawns fall at 0, 0.5, 1 and 1.5 s, all before the cooldown step at LoopTime.
                RunDelayed(() =>
                {
                    if (!IsCurrentAttack) return;
                    // The previous spawn's sound gives way to this one's.
                    if (sound) sound.Stop();
                    sound = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss3/Boss3_MinionSpawn_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f, 1.5f);
                    var obj = Instantiate(Assignment.MinionPrefabs.Random(), transform.position + offset, Quaternion.identity);
                    var pc = obj.GetComponentInChildren<PlayerController>();
                    if (pc)
                    {
                        // The minion joins the boss's team only when its object carries a
                        // PlayerController.
                        pc.Team = Player.Team;
                    }
                }, i / LoopTime);
            }
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                fading = true;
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
