/*
 * Sets up the third boss's second phase. On entry it records phase index 1, cancels whatever
 * attack the boss was making, and rebuilds the attack pool with root slam, leech and minion spawn.
 * It also holds off the first attack for one AttackInterval. ShouldTransition and Transition hand
 * control to Boss3Phase3 once health falls under 40 percent.
 */
using System;
using AI.Boss3;
using Conditions;
using UnityEngine;
using Input = UnityEngine.Input;
using Random = UnityEngine.Random;


namespace AI.Boss3
{
    public class Boss3Phase2 : Boss3BaseState
    {
        public override float AttackInterval
        {
            get
            {
                return 2f;
            }
        }

        public override void Enter()
        {
            // Phase numbers here run one below the class name: this phase writes 1, Boss3Phase3
            // writes 2 and the weak phase writes 3.
            PhaseAssignment.Phase = 1;
            Player.Attacker.Interrupt();
            PotentialAtk.Clear();
            // The first attack of the phase can come no sooner than 2 seconds after entry.
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;

            Boss3BaseState.AttackWrapper rootSlam = new Boss3BaseState.AttackWrapper();
            rootSlam.Index = (int)Boss3AttackAssignment.AttackIndex.RootSlam;
            rootSlam.IdealDistance = Mathf.Infinity;
            // Root slam weighs 12 against 8 each for leech and minion spawn, and its 4 second
            // cooldown is half of theirs.
            rootSlam.Weight = 12;
            rootSlam.Cooldown = 4f;
            rootSlam.DistanceComparison = ConditionOp.Less;
            PotentialAtk.Add(rootSlam);

            Boss3BaseState.AttackWrapper Leech = new Boss3BaseState.AttackWrapper();
            Leech.Index = (int)Boss3AttackAssignment.AttackIndex.Leech;
            Leech.IdealDistance = Mathf.Infinity;
            Leech.Weight = 8;
            Leech.Cooldown = 8;
            Leech.DistanceComparison = ConditionOp.Less;
            PotentialAtk.Add(Leech);

            Boss3BaseState.AttackWrapper Minion = new Boss3BaseState.AttackWrapper();
            Minion.Index = (int)Boss3AttackAssignment.AttackIndex.MinionSpawn;
            Minion.IdealDistance = Mathf.Infinity;
            Minion.Weight = 8;
            Minion.Cooldown = 8;
            Minion.DistanceComparison = ConditionOp.Less;
            PotentialAtk.Add(Minion);
        }

        /// <summary>
        /// Player.Health is checked for existence before it is read. With BaseHealth 1000, the
        /// switch happens once CurrentHealth drops below 400.
        /// </summary>
        protected override bool ShouldTransition => Player.Health && Player.Health.CurrentHealth < Player.Health.BaseHealth * 0.4f;
        protected override void Transition()
        {
            Machine.SetState<Boss3Phase3>();
        }
    }
}
