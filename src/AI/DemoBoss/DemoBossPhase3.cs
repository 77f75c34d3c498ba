/*
 * Final demo boss phase, with no further transition. Entry loads all six attacks, clears the
 * wind-up and cool-down flags, stuns the boss for one second and then fires Explosion directly.
 * Afterwards Update picks weighted attacks whenever the boss is not attacking. Movement follows
 * the same rule as the earlier phases, staying about 12 units from the enemies' centre.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using InputSystem.Keybinds;

namespace AI.DemoBoss
{
    public class DemoBossPhase3 : DemoBossBaseState
    {
        private float _playerCount = 0f;
        private Vector3 _playerCenter = Vector3.zero;

        /// <summary>
        /// Resets and re-averages the enemy positions on every call, so the centre always reflects
        /// the current frame. Zero enemies leave the count at 0.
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
        public override void Enter()
        {
            PotentialAtk.Clear();
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            // When every entry is ready, the weights total 237, and slam and explosion take 100
            // each of that.
            AttackWrapper punch = new AttackWrapper{ Index = (int)DemoBossAttack.Punch, Weight = 12f, Cooldown = 6f};
            PotentialAtk.Add(punch);
            AttackWrapper drill = new AttackWrapper{ Index = (int)DemoBossAttack.Drill, Weight = 8f, Cooldown = 6f};
            PotentialAtk.Add(drill);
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
            AttackWrapper whirlpool = new AttackWrapper{ Index = (int)DemoBossAttack.Whirlpool, Weight = 5f, Cooldown = 6f};
            PotentialAtk.Add(whirlpool);
            AttackWrapper laser = new AttackWrapper{ Index = (int)DemoBossAttack.Laser, Weight = 12f, Cooldown = 6f};
            PotentialAtk.Add(laser);
            // Explosion has the longest cooldown in the pool, 20 seconds.
            AttackWrapper Explosion = new AttackWrapper{ Index = (int)DemoBossAttack.Explosion, Weight = 100f, Cooldown = 20f};
            PotentialAtk.Add(Explosion);
            Player.Attacker.Interrupt();
            Player.Anim.Stunned = true;
            Player.Anim.CoolingDown = false;
            Player.Anim.WindingUp = false;
            // After 1 second the stun ends and Explosion starts through Attack, which skips both
            // the weighted roll and the global clock check. Attack then sets Explosion's 20 second
            // cooldown and pushes the global clock back by AttackInterval.
            Player.Attacker.RunDelayed(() =>
            {
                Player.Anim.Stunned = false;
                Attack(Explosion);
            }, 1f);
        }

        public override void Update()
        {
            this.CalcPlayerCenter();
            // The same guard the earlier phases keep in TryAttack, written inline.
            if (!Attacking)
            {
                SelectAttackFromList();
            }
        }

        public override Vector2 GetMoveVector()
        {
            Vector3 pos = this.transform.position;
            if (_playerCount <= 0f)
            {
                return Vector2.zero;
            }
            // A zero offset from the centre normalizes to zero, leaving the target on the centre
            // and the move at zero.
            Vector3 directionAwayFromPlayers = (pos - _playerCenter).normalized;
            Vector3 target = _playerCenter + directionAwayFromPlayers * 12f;
            Vector3 delta = target - pos;
            // Within 1 unit of the target point, the sideways nudge of 0.125 units keeps the boss
            // moving around the enemies rather than halting.
            if (delta.sqrMagnitude < 1.0f && delta.sqrMagnitude >= 0f )
            {
                target += Quaternion.AngleAxis(90f, Vector3.forward) * directionAwayFromPlayers / 8f;
            }
            delta = target - pos;
            // The move vector never exceeds length 1.
            return Vector3.ClampMagnitude(delta, 1f);
        }
    }
}
