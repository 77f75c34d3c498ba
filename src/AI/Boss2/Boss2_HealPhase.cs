/*
 * A healer minion's state. It drifts toward its target, keeps a particle stream aimed at the boss,
 * and heals the target on a fixed timer. Enter starts the particles and schedules the first heal.
 * Update finds the target and points the stream, and FixedUpdate applies the heal. GetMoveVector
 * gives a pulsing approach speed and stops when the minion touches World-layer colliders.
 */
using Attacks.Boss2;
using Configuration;
using UnityEngine;

namespace AI.Boss2
{
    public class Boss2_HealPhase : BossAIState
    {
        private Boss2_HealAttackAssignment _assign;
        public PlayerController Target;

        /// <summary>
        /// The buffer is static, so every instance shares it. Only the first 16 contacts are
        /// examined.
        /// </summary>
        private static Collider2D[] _colliders = new Collider2D[16];
        private float _nextHealTime;

        public float HealAmount =>
            GlobalConfig.GetConfiguredOverride(5f, "Boss2.Minions.Fuzzy_Heal.HealAmount");

        public float HealDelay =>
            GlobalConfig.GetConfiguredOverride(10f, "Boss2.Minions.Fuzzy_Heal.HealDelay");

        public Boss2_HealAttackAssignment Assignment
        {
            get
            {
                if (!_assign)
                {
                    _assign = Player.GetComponent<Boss2_HealAttackAssignment>();
                }

                return _assign;
            }
        }

        public override void Enter()
        {
            Assignment.HealParticles.Play();
            // The first heal waits one full HealDelay after entering, 10 seconds by default.
            _nextHealTime = Time.timeSinceLevelLoad + HealDelay;
        }

        public override void Update()
        {
            if (!Target)
            {
                // The target defaults to the boss found by the assignment, so the minion heals the
                // boss.
                Target = Assignment.Boss;
            }

            if (Assignment && Assignment.Boss)
            {
                float dist = (Assignment.Boss.transform.position - Assignment.HealParticles.transform.position).magnitude;
                Assignment.HealParticles.transform.forward =
                    Assignment.Boss.transform.position - Assignment.HealParticles.transform.position;
                ParticleSystem.MainModule main = Assignment.HealParticles.main;
                float startSpeed = main.startSpeed.constant;
                // The lifetime is set so particles die at the boss. At 10 units away with a start
                // speed of 5, each particle lives 2 seconds.
                main.startLifetime = dist / startSpeed;
            }
        }

        public override void FixedUpdate()
        {
            if (Target && _nextHealTime < Time.timeSinceLevelLoad)
            {
                // A target at full health is not healed, but the timer below still restarts, so
                // the next chance is a full delay away.
                if (Target.Health.CurrentHealth < Target.Health.BaseHealth)
                {
                    // A negative amount passed through TakeDamage heals: 5 health by default.
                    Target.Health.TakeDamage(new DamageInfo()
                    {
                        BaseAmount = -HealAmount,
                        Inflictor = Player.Attacker,
                        origin = transform.position,
                        Type = DamageType.Holy
                    });
                }

                _nextHealTime = Time.timeSinceLevelLoad + HealDelay;
            }
        }

        public float BaseSpeed => 1f;
        public float MoveWaveFrequency => 1f;
        public float MoveWaveOffset => 0f;
        public override Vector2 GetMoveVector()
        {
            if (!Player || !Target)
                return Vector2.zero;
            

            CapsuleCollider2D cap = Player.GetComponent<CapsuleCollider2D>();
            // GetContacts fills the buffer and returns how many entries it wrote. Only that many
            // are read.
            int count = cap.GetContacts(_colliders);
            for (int i = 0; i < count; i++)
            {
                Collider2D col = _colliders[i];
                // Any contact with World-layer geometry stops all movement for this frame.
                if (col.gameObject.layer == LayerMask.NameToLayer("World"))
                {
                    return Vector2.zero;
                }
            }

            Vector2 towards = (Target.transform.position - transform.position).normalized;
            // speed follows (sin(t * frequency) + 1) / 2 - offset, clamped at 0 from below
            float mag = BaseSpeed * Mathf.Max(((Mathf.Sin((Time.timeSinceLevelLoad * MoveWaveFrequency))) + 1f) / 2f - MoveWaveOffset, 0f);

            // With speed 1, frequency 1 and offset 0, the speed swings between 0 and 1 over about
            // 6.28 seconds, along the direction to the target.
            return mag * towards;
        }
    }
}
