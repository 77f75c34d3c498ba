/*
 * First demo boss phase. Each Update recomputes the centre of the boss's enemies, tries a weighted
 * attack when the boss is not already attacking, and moves to DemoBossPhase2 with a screen shake
 * once health falls below 66 percent. GetMoveVector uses that centre to keep the boss about 12
 * units away, drifting sideways once it is there. Entering the phase starts the boss music if the
 * assignment component has some.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using InputSystem.Keybinds;

namespace AI.DemoBoss
{
    public class DemoBossPhase1 : DemoBossBaseState
    {
        private float _playerCount = 0f;
        private Vector3 _playerCenter = Vector3.zero;
        /// <summary>
        /// Averages the positions of every enemy of the boss's team, living or not. With no
        /// enemies, the count stays 0 and GetMoveVector returns zero.
        /// </summary>
        private void CalcPlayerCenter()
        {
            _playerCenter = Vector3.zero;
            _playerCount = 0f;
            foreach (var plr in PlayerManager.GetEnemiesOf(this.Player.Team))
            {
                this._playerCenter += plr.transform.position;
                _playerCount += 1f;
            }
            if (_playerCount > 0f)
            {
                this._playerCenter /= _playerCount;
            }
        }
        private void TryAttack()
        {
            // No new attack is chosen while the attack animation flag is still set.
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
                var hp = Player.Health;
                return hp && hp.CurrentHealth < hp.BaseHealth * 0.66f;
            }
        }

        public override void Enter()
        {
            PotentialAtk.Clear();
            // The first attack waits a full AttackInterval, 6 seconds by default, after entry.
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            AttackWrapper punch = new AttackWrapper{ Index = (int)DemoBossAttack.Punch, Weight = 12f, Cooldown = 6f };
            PotentialAtk.Add(punch);
            AttackWrapper drill = new AttackWrapper{ Index = (int)DemoBossAttack.Drill, Weight = 10f, Cooldown = 6f };
            PotentialAtk.Add(drill);
            // Slam is offered only while a living enemy is within 6 units (36 squared). When it
            // qualifies, its weight of 100 against 22 for punch and drill gives it about 82
            // percent of picks.
            AttackWrapper slam = new AttackWrapper{ Index = (int)DemoBossAttack.Slam, Weight = 100f, Cooldown = 10f , CheckFunc = () =>
            {
                float distance = 6f;
                foreach (var enemy in PlayerManager.GetEnemiesOf(Player.Team))
                {
                    if (enemy && enemy.Health.IsAlive)
                    {
                        Vector2 origin = enemy.transform.position;
                        Vector2 target = Player.transform.position;
                        var diff = (target - origin);
                        if (diff.sqrMagnitude < distance * distance)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }};
            PotentialAtk.Add(slam);

            DemoBossAttackAssignment ass = Player.GetComponent<DemoBossAttackAssignment>();
            if (ass && ass.BossMusic)
            {
                ass.BossMusic.Play();
            }
        }

        public override void Update()
        {
            // GetMoveVector reads the centre computed here rather than computing its own.
            this.CalcPlayerCenter();
            
            this.TryAttack();
            
            if (this.ShouldTransition)
            {
                ScreenShake.AddScreenShake(4f, 1f, 2f);
                Machine.SetState<DemoBossPhase2>();
            }
        }

        public override Vector2 GetMoveVector()
        {
            Vector3 pos = this.transform.position;
            if (_playerCount <= 0f)
            {
                return Vector2.zero;
            }
            // If the boss sits exactly on the centre, the normalized vector is zero, the target is
            // the centre itself, and the move is zero.
            Vector3 directionAwayFromPlayers = (pos - _playerCenter).normalized;
            // The target lies 12 units from the enemy centre on the boss's side. For example, with
            // the centre at (0,0) and the boss at (5,0), the target is (12,0) and the delta (7,0)
            // is clamped to (1,0).
            Vector3 target = _playerCenter + directionAwayFromPlayers * 12f;
            Vector3 delta = target - pos;
            // Within 1 unit of the target, the target is pushed 0.125 units at a right angle (90
            // degrees about z) to the away direction. A boss at (11.5,0) gets target (12,0.125)
            // and delta (0.5,0.125), so it keeps sliding around the centre instead of stopping.
            if (delta.sqrMagnitude < 1.0f && delta.sqrMagnitude >= 0f )
            {
                target += Quaternion.AngleAxis(90f, Vector3.forward) * directionAwayFromPlayers / 8f;
            }
            delta = target - pos;
            // Caps the returned move at length 1 and leaves shorter moves unchanged.
            return Vector3.ClampMagnitude(delta, 1f);
        }
    }
}
