/*
 * Sets up the final phase. It turns off animator speed modulation and facing flips, forces a
 * positive x scale, and sets up the slam plus two attacks with infinite IdealDistance. Those two
 * fire from where the boss stands and restart the global cooldown from their end. The boss is
 * stunned and its phase 3 collider is off for 2.5 s after entering.
 */
using System;
using UnityEngine;

namespace AI.Boss1
{
	public class Boss1Phase3 : Boss1BaseState
	{
		public override float AttackInterval
		{
			get
			{
				return Configuration.GlobalConfig.GetConfiguredOverride(4f, "Boss1.Phase3.AttackInterval");
			}
		}

        public override void Enter()
        {
	        Player.Anim.Anim.speed = 1f;
			Player.Anim.ConfigEnableSpeedModulation = false;
			Player.Anim.ConfigEnableMoveDirectionFlip = false;
			// Undoes any mirroring left from earlier phases, since flips are now disabled.
			if (Player.Anim.transform.localScale.x < 0)
			{
				var scale = Player.Anim.transform.localScale;
				scale.x = -scale.x;
				Player.Anim.transform.localScale = scale;
			}
			PhaseAssignment.Phase = 2;
			Assignment.SetupColliders();
			Debug.Log("Setting up phase 3");
			Player.Attacker.Interrupt();
			Player.Anim.CustomLookDirection = true;

			//Configure all the potential attacks
			PotentialAtk.Clear();
			NextAttack = Time.timeSinceLevelLoad + AttackInterval;
			PotentialAtk.Add(new AttackWrapper()
			{
				Index = (int)Boss1AttackAssignment.AttackIndex.Slam,
				IdealDistance = 0.01f,
				Weight = 12,
				Cooldown = 4,
				DistanceComparison = Conditions.ConditionOp.LessEqual,
				TargetPosition = delegate () {
					// The slam aims one unit above the target.
					return Target.transform.position + Vector3.up;
				}
			});
			PotentialAtk.Add(new AttackWrapper()
			{
				Index = (int)Boss1AttackAssignment.AttackIndex.Firestorm,
				IdealDistance = float.PositiveInfinity,
				Weight = 12,
				Cooldown = 12,
				DistanceComparison = Conditions.ConditionOp.Less,
				GlobalCooldownFromEnd = true
			});
			PotentialAtk.Add(new AttackWrapper()
			{
				Index = (int)Boss1AttackAssignment.AttackIndex.Swoop,
				IdealDistance = float.PositiveInfinity,
				Weight = 12,
				Cooldown = 12,
				DistanceComparison = Conditions.ConditionOp.Less,
				GlobalCooldownFromEnd = true
			});
			Player.Anim.Stunned = true;
			Player.Attacker.RunDelayed(delegate {
				Player.Anim.Stunned = false;
			}, 2.5f);
			// SetupColliders has just enabled this collider for phase 2, so it stays off during
			// the stun.
			Assignment.Phase3Collider.SetActive(false);
			Player.Attacker.RunDelayed(delegate {
				Assignment.Phase3Collider.SetActive(true);
			}, 2.5f);
	        // This last assignment sets the first attack to 4 seconds after entering.
	        NextAttack = Time.timeSinceLevelLoad + 4;
        }
    }
}
