/*
 * Makes a minion walk toward a random living player and arm itself when its health reaches zero or
 * its first attack collider touches a member of another team. While armed it tints from white to
 * red over ExplodeDelay. It then plays a sound and effect, damages everything in range that has a
 * health component, and destroys itself. _exploding ensures Explode is scheduled only once.
 */
using System;
using System.Linq;
using UnityEngine;

namespace AI.Boss2
{
	public class Boss2_ExplodePhase : BossAIState
	{
		private bool _exploding = false;

		private Boss2_ExplodeAttackAssignment _assign;

		private float _explodeTime;

		public Boss2_ExplodeAttackAssignment Assignment
		{
			get
			{
				if (!_assign)
				{
					_assign = Player.GetComponent<Boss2_ExplodeAttackAssignment>();
				}
				return _assign;
			}
		}

		public float Damage
		{
			get
			{
				return Configuration.GlobalConfig.GetConfiguredOverride(5f, "Boss2.Minions.Exploding_Carrot.Damage");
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

		public float ExplodeDelay
		{
			get
			{
				return Configuration.GlobalConfig.GetConfiguredOverride(1f, "Boss2.Minions.Exploding_Carrot.ExplodeDelay");
			}
		}

		public PlayerController Target;

		public override void Enter()
		{
			_exploding = false;
		}

		public override void Update()
		{
			if (!Target || !Target.Alive)
			{
				Target = PlayerManager.GetRandomPlayer();
			}

			if (!_exploding)
			{
				if (Player.Health.CurrentHealth <= float.Epsilon)
				{
					_exploding = true;
					_explodeTime = Time.timeSinceLevelLoad;
					Explode();
				}
				else
				{
					// Contacts on the first light-attack collider arm the minion when they touch a
					// PlayerController of another team.
					var c = Assignment.LightAttackColliders[0];
					var hits = c.GetContacts(_colliders);
					for (var i = 0; i < hits; i++)
					{
						var coll = _colliders[i];
						var player = coll.GetComponent<PlayerController>();
						if (player && player.Team != Player.Team)
						{
							_exploding = true;
							_explodeTime = Time.timeSinceLevelLoad;
							Explode();
							break;
						}
					}
				}
			}
			else
			{
				// InverseLerp clamps, so the tint reaches red after ExplodeDelay and stays red.
				var ren = Player.GetComponentInChildren<SpriteRenderer>();
				ren.color = Color.Lerp(Color.white, Color.red,
					Mathf.InverseLerp(_explodeTime, _explodeTime + ExplodeDelay,
						Time.timeSinceLevelLoad));
			}
		}

		private void Explode()
		{
			// Everything runs after ExplodeDelay, matching the tint timing.
			Player.Attacker.RunDelayed(delegate
			{
				SoundManager.PlaySpatialSound(transform.position,
					"Sounds/Bosses/Boss2/Boss2_CarrotExplode_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer);
				Assignment.ExplodeEffect.Play();
				// Detached so the effect survives the Destroy of the minion below.
				Assignment.ExplodeEffect.transform.parent = null;
				var c = Assignment.LightAttackColliders[0] as CircleCollider2D;
				// Enlarging the collider turns the contact query into the blast radius of 6.
				c.radius = 6;
				var hits = c.GetContacts(_colliders);
				for (var i = 0; i < hits; i++)
				{
					var coll = _colliders[i];
					HealthComponent hc;
					if (hc = coll.GetHealthComponent())
					{
						hc.TakeDamage(new DamageInfo()
						{
							BaseAmount = Damage,
							Inflictor = Player.Attacker,
							origin = transform.position,
							Type = DamageType.Holy
						});
					}
				}
				GameObject.Destroy(Player.gameObject);
			}, ExplodeDelay);
		}

		/// <summary>
		/// Same pulsing approach as the blood minion; the minion stops once armed.
		/// </summary>
		public override Vector2 GetMoveVector()
		{
			if (_exploding || !Target)
			{
				return Vector2.zero;
			}

			var dir = (Vector2)((Target.transform.position - transform.position).normalized);
			var mag = BaseSpeed * Mathf.Max((Mathf.Sin(Time.timeSinceLevelLoad * MoveWaveFrequency) + 1) / 2 - MoveWaveOffset, 0);
			return mag * dir;
		}

		/// <summary>
		/// Static buffer shared by every instance; contact queries fill at most 16 entries.
		/// </summary>
		private static Collider2D[] _colliders = new Collider2D[16];
	}
}
