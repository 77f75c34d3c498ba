/*
 * Runs the boss's opening state. The boss drifts toward a random point that is re-picked every 3
 * seconds. It offers a single punch attack that becomes available 60 seconds after Enter, and it
 * moves to DemoBossPhase1 once the Player's ImmortalUntilDamagedByType says it is no longer
 * immortal. Enter has to run before Update so the attack list holds that punch.
 */
using System;
using Attacks.Boss0;
using UnityEngine;

namespace AI.DemoBoss
{
	public class DemoBossPrePhase : DemoBossBaseState
	{
		private float _nextPositionSearch;
		[SerializeField] private bool _hasTransitioned;

		private Vector3 _wanderTarget = Vector3.zero;
		private Vector2 move = Vector2.zero;

		void UpdateWanderTarget()
		{
			if (Time.timeSinceLevelLoad > _nextPositionSearch)
			{
				// Picks a point up to 20 units away from the current position, in the XY plane.
				_wanderTarget = transform.position + (Vector3) UnityEngine.Random.insideUnitCircle * 20;
				_nextPositionSearch = Time.timeSinceLevelLoad + 3;
			}
		}

		void TryAttack()
		{
			if (Attacking)
			{
				return;
			}

			SelectAttackFromList();
		}

		private bool ShouldTransition
		{
			get
			{
				// If the component is missing, this returns false, so the state never leaves this
				// phase by itself.
				ImmortalUntilDamagedByType immortal =
					Player.GetComponent<ImmortalUntilDamagedByType>();
				if (immortal && !immortal.IsImmortal)
				{
					return true;
				}

				return false;
			}
		}

		public override void Enter()
		{
			PotentialAtk.Clear();
			// The huge weight and the 60-second NextAttack make this punch a timeout. When it is
			// selected, it zeroes the punch windup, sets the quest stage and divides every
			// player's endurance regen by 10.
			AttackWrapper wrapper = new AttackWrapper()
			{
				Index = (int)DemoBossAttack.Punch,
				Weight = 100000f,
				Cooldown = 0f,
				CheckFunc = () => !_hasTransitioned,
				OnSelect = () =>
				{
					Boss0Punch punch = Player.LightAttacks[(int)DemoBossAttack.Punch] as Boss0Punch;
					if (punch != null)
					{
						punch.WindupFloatTime = 0f;
					}

					Debug.Log("Selected");
					QuestManager.SetQuestStage("BOSS0_DIDTIMEOUT", 1);
					foreach (PlayerController ply in PlayerManager.GetAllPlayers())
					{
						ply.EnduranceComponent.RegenRate /= 10f;
					}
				},
				DontSetGlobalCooldown = true,
			};
			wrapper.NextAttack = Time.timeSinceLevelLoad + 60f;
			PotentialAtk.Add(wrapper);
		}

		public override void Update()
		{
			UpdateWanderTarget();
			TryAttack();

			if (ShouldTransition)
			{
				ScreenShake.AddScreenShake(4, 1f, 2);
				_hasTransitioned = true;
				// Sets the quest stage to -1 to undo the stage that a selected timeout punch set
				// to 1.
				QuestManager.SetQuestStage("BOSS0_DIDTIMEOUT", -1);
				Machine.SetState<DemoBossPhase1>();
			}
		}

		public override Vector2 GetMoveVector()
		{

            Vector3 currentPos = transform.position;
            Vector3 toTarget = _wanderTarget - currentPos;
            // Caps the wanted move at unit length and eases toward it by deltaTime*3 each frame,
            // so turns are smoothed rather than instant.
            move = Vector2.Lerp(move, Vector3.ClampMagnitude(toTarget, 1), Time.deltaTime * 3);
            
			return move;
		}
	}
}
