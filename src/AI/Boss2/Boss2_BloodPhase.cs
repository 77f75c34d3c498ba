/*
 * Moves a minion toward a target and starts light attack 0 every AttackInterval seconds. A dead or
 * missing target is replaced by a random player, which is also passed to the assignment component.
 * Movement speed pulses with a sine wave.
 */
using UnityEngine;

namespace AI.Boss2
{
	public class Boss2_BloodPhase : BossAIState
	{
		protected float NextAttack;
		bool _attacking = false;

		private Boss2_BloodAttackAssignment _assign;

		public Boss2_BloodAttackAssignment Assignment
		{
			get
			{
				if (!_assign)
				{
					_assign = Player.GetComponent<Boss2_BloodAttackAssignment>();
				}
				return _assign;
			}
		}

		public float AttackInterval
		{
			get
			{
				return Configuration.GlobalConfig.GetConfiguredOverride(5f, "Boss2.Minions.Blood_Damage.AttackInterval");
			}
		}

		public float BaseSpeed
		{
			get
			{
				return 1;
			}
		}

		public float MoveWaveFrequency
		{
			get
			{
				return 1;
			}
		}

		public float MoveWaveOffset
		{
			get
			{
				return 0;
			}
		}

		public PlayerController Target;

		public override void Enter()
		{
			_attacking = false;
			// The first attack waits a full interval.
			NextAttack = Time.timeSinceLevelLoad + AttackInterval;
		}

		public override void Update()
		{
			if (!Target || !Target.Alive)
			{
				Target = PlayerManager.GetRandomPlayer();
				Assignment.Target = Target;
			}

			// Fires once per interval; the next time is set from now, not from the previous
			// deadline.
			if (!_attacking && NextAttack < Time.timeSinceLevelLoad)
			{
				_attacking = true;
				Player.SetAttackMode(0);
				Player.Attacker.BeginAttack(Player.Attacker.LightAttack);
				NextAttack = Time.timeSinceLevelLoad + AttackInterval;
				_attacking = false;
			}
		}

		public override Vector2 GetMoveVector()
		{
			if (Attacking || !Target)
			{
				return Vector2.zero;
			}

			var dir = (Vector2)((Target.transform.position - transform.position).normalized);
			// (sin+1)/2 swings between 0 and 1 over about 6.28 s at frequency 1. Example: when sin
			// is 0 the factor is 0.5, so the speed is 0.5 along dir; the offset of 0 never clips
			// it.
			var mag = BaseSpeed * Mathf.Max((Mathf.Sin(Time.timeSinceLevelLoad * MoveWaveFrequency) + 1) / 2 - MoveWaveOffset, 0);
			return mag * dir;
		}
	}
}
