/*
 * Sets up the first combat phase with three melee attacks chosen by weight. The kick and fire ring
 * close to near contact, and the lunge kick approaches 7 units from either side. The state hands
 * over to Phase2 below two thirds of base health.
 */
using System;
using UnityEngine;

namespace AI.Boss1
{
	public class Boss1Phase1 : Boss1BaseState
	{
		public override float AttackInterval
		{
			get
			{
				return Configuration.GlobalConfig.GetConfiguredOverride(2f, "Boss1.Phase1.AttackInterval");
			}
		}

		public override void Enter()
        {
			PhaseAssignment.Phase = 0;
			Assignment.SetupColliders();
			Player.Anim.CustomLookDirection = true;

            //Configure all the potential attacks
            PotentialAtk.Clear();
            // The first attack waits one full AttackInterval after entering.
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            PotentialAtk.Add(new AttackWrapper()
            {
                Index = (int)Boss1AttackAssignment.AttackIndex.Kick,
                IdealDistance = 0.005f,
                Weight = 12,
                Cooldown = 4,
                DistanceComparison = Conditions.ConditionOp.LessEqual
            });
            // Count lets Update decide from the current distance whether to close in or back off
            // to 7 units.
            PotentialAtk.Add(new AttackWrapper()
            {
                Index = (int)Boss1AttackAssignment.AttackIndex.LungeKick,
                IdealDistance = 7,
                Weight = 12,
                Cooldown = 4,
                DistanceComparison = Conditions.ConditionOp.Count
            });
            // The initial delay keeps the fire ring unavailable for its first 12 seconds.
            PotentialAtk.Add(new AttackWrapper()
            {
                Index = (int)Boss1AttackAssignment.AttackIndex.FireRing,
                IdealDistance = 0.5f,
                Weight = 8,
                Cooldown = 12,
                DistanceComparison = Conditions.ConditionOp.LessEqual
            }.HasInitialDelay()
            );
        }

        protected override bool ShouldTransition
        {
            get
            {
                // Example: with BaseHealth 900, the transition happens below 600. It requires a
                // Health component.
                return Player.Health && Player.Health.CurrentHealth < Player.Health.BaseHealth * 2f / 3f;
            }
        }

        protected override void Transition()
        {
            Machine.SetState<Boss1Phase2>();
        }
    }
}
