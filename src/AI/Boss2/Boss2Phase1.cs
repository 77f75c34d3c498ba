/*
 * Phase one of boss two: a four-step rotation of RootSlam, BoulderRain, RootSlam, Gust. Each entry
 * reads its enabled flag and cooldown from GlobalConfig every time it is checked. Update adds a
 * minion switch. When health falls to or below PhasePercent of base health, every root is told to
 * produce minions. If health climbs back above that line, they are told to stop. ShouldTransition
 * returns the base value, which is false, so the base Update never takes its transition branch in
 * this phase.
 */
using UnityEngine;
using Attacks.Boss2;
using Configuration;

namespace AI.Boss2
{   
    public class Boss2Phase1 : Boss2BaseState
    {
        private bool phased = false;
        /// <summary>
        /// With a base health of 300 and a fraction of .66, minions turn on at 198 health or below.
        /// </summary>
        public override bool ShouldSpawnMinions => Player.Health.CurrentHealth <= Player.Health.BaseHealth * PhasePercent;

        /// <summary>
        /// The 2-second default applies to every attack in this phase that has no cooldown override
        /// of its own.
        /// </summary>
        public float DefaultCooldown => GlobalConfig.GetConfiguredOverride(2, "Boss2.Phase1.DefaultCooldown");
        public float PhasePercent => GlobalConfig.GetConfiguredOverride(.66f, "Boss2.Phase1.PhaseFraction");
        public override bool ShouldTransition => base.ShouldTransition;

        public override void Transition()
        {
            Machine.SetState<Boss2Phase2>();
        }
        /// <summary>
        /// The base state cycles in the order added here, so RootSlam comes up twice in every four
        /// turns.
        /// </summary>
        public override void SetupAttacks()
        {
            Attacks.Add(new AttackWrapper()
            {
                Attack = Boss2AttackAssignment.AttackIndex.RootSlam,
                IsActiveFunc = () => GlobalConfig.GetConfiguredOverride(true, "Boss2.Phase1.RootSlamEnabled"),
                CooldownValue = () => GlobalConfig.GetConfiguredOverride(DefaultCooldown, "Boss2.Phase1.RootSlamCooldown")
            });
            Attacks.Add(new AttackWrapper()
            {
                Attack = Boss2AttackAssignment.AttackIndex.BoulderRain,
                IsActiveFunc = () => GlobalConfig.GetConfiguredOverride(true, "Boss2.Phase1.BoulderRainEnabled"),
                CooldownValue = () => GlobalConfig.GetConfiguredOverride(DefaultCooldown, "Boss2.Phase1.BoulderRainCooldown")
            });
            // This entry reads the same config keys as the first RootSlam entry, so one setting
            // enables or retimes both turns.
            Attacks.Add(new AttackWrapper()
            {
                Attack = Boss2AttackAssignment.AttackIndex.RootSlam,
                IsActiveFunc = () => GlobalConfig.GetConfiguredOverride(true, "Boss2.Phase1.RootSlamEnabled"),
                CooldownValue = () => GlobalConfig.GetConfiguredOverride(DefaultCooldown, "Boss2.Phase1.RootSlamCooldown")
            });
            Attacks.Add(new AttackWrapper()
            {
                Attack = Boss2AttackAssignment.AttackIndex.Gust,
                IsActiveFunc = () => GlobalConfig.GetConfiguredOverride(true, "Boss2.Phase1.GustEnabled"),
                CooldownValue = () => GlobalConfig.GetConfiguredOverride(DefaultCooldown, "Boss2.Phase1.GustCooldown")
            });
        }

        public override void Update()
        {
            base.Update();
            
            // The phased flag makes each switch happen once per threshold crossing, not on every
            // frame.
            if (!phased && ShouldSpawnMinions)
            {
                foreach (Boss2_Root_Projectile root in Assignment.Roots)
                {
                    root.SetupMinions(true, Assignment.MinionPrefabs);
                }
                phased = true;
            }

            // Healing back above the threshold reverses the switch and clears the flag, so a later
            // drop turns minions on again.
            if (phased && !ShouldSpawnMinions)
            {
                foreach (Boss2_Root_Projectile root in Assignment.Roots)
                {
                    root.SetupMinions(false, Assignment.MinionPrefabs);
                }
                phased = false;
            }
        }
    }
}
