/*
 * Second demo boss phase. Entry swaps the attack pool to whirlpool, laser and the proximity slam,
 * interrupts the current attack, and stuns the boss for one second. Update then works as in the
 * first phase: it averages enemy positions, attacks when free, and moves to DemoBossPhase3 with a
 * screen shake below 33 percent health. Movement keeps the boss about 12 units from the enemies'
 * centre.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using InputSystem.Keybinds;

namespace AI.DemoBoss
{
    public class DemoBossPhase2 : DemoBossBaseState
    {
        private float _playerCount = 0f;
        private Vector3 _playerCenter = Vector3.zero;
        /// <summary>
        /// Sums the positions of all enemies of the boss's team, including dead ones, and divides
        /// by their count. A count of 0 is left in place so that GetMoveVector can return zero.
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
                // With BaseHealth 900, the next phase starts below 297.
                return hp && hp.CurrentHealth < hp.BaseHealth * 0.33f;
            }
        }

        public override void Enter()
        {
            PotentialAtk.Clear();
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            // Without slam, laser's weight of 12 against whirlpool's 5 gives it about 71 percent
            // of picks. Slam at 100 dominates whenever an enemy is within 6 units.
            AttackWrapper whirlpool = new AttackWrapper{ Index = (int)DemoBossAttack.Whirlpool, Weight = 5f, Cooldown = 6f};
            PotentialAtk.Add(whirlpool);
            AttackWrapper laser = new AttackWrapper{ Index = (int)DemoBossAttack.Laser, Weight = 12f, Cooldown = 6f};
            PotentialAtk.Add(laser);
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
            // Setting Stunned makes BossInputController return a zero move vector, so the boss
            // stands still until the delayed callback clears the flag 1 second later.
            Player.Attacker.Interrupt();
            Player.Anim.Stunned = true;
            Player.Attacker.RunDelayed(() =>
            {
                Player.Anim.Stunned = false;
            }, 1f);
        }

        public override void Update()
        {
            this.CalcPlayerCenter();
            this.TryAttack();
            // The transition check runs after this frame's attack attempt, so an attack may
            // already have started when the state switches.
            if (this.ShouldTransition)
            {
                ScreenShake.AddScreenShake(4f, 1f, 2f);
                Machine.SetState<DemoBossPhase3>();
            }
        }

        public override Vector2 GetMoveVector()
        {
            Vector3 pos = this.transform.position;
            if (_playerCount <= 0f)
            {
                return Vector2.zero;
            }
            // A boss exactly on the centre normalizes to zero, so it targets the centre and gets
            // no movement.
            Vector3 directionAwayFromPlayers = (pos - _playerCenter).normalized;
            Vector3 target = _playerCenter + directionAwayFromPlayers * 12f;
            Vector3 delta = target - pos;
            // Near the 12-unit ring, the target shifts 0.125 units sideways, rotated 90 degrees
            // about z, so the boss keeps circling; farther out, the clamp below limits the move to
            // length 1.
            if (delta.sqrMagnitude < 1.0f && delta.sqrMagnitude >= 0f )
            {
                target += Quaternion.AngleAxis(90f, Vector3.forward) * directionAwayFromPlayers / 8f;
            }
            delta = target - pos;
            return Vector3.ClampMagnitude(delta, 1f);
        }
    }
}
