/*
 * Drives the boss's attack cycle. Each attack is held in an AttackWrapper. Update alternates
 * between two modes. When idle, it restores speed, targets the enemy with the lowest health,
 * averages enemy positions and tries a weighted random pick. While an attack is pending, it raises
 * speed, aims at a point and fires once a distance condition holds or movement has stalled.
 * GetMoveVector steers toward a point at DesiredDistance from _playerCenter, using PositionForMove
 * and SpeedMultiplier, which Update writes each frame. Subclasses fill PotentialAtk in Enter and
 * override AttackInterval, ShouldTransition and Transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI.Boss1
{
    public class Boss1BaseState : BossAIState
    {
        /// <summary>
        /// One selectable attack. Index is passed to Player.SetAttackMode, and DistanceComparison
        /// set to Count makes Update choose the direction of approach from where the boss already
        /// stands.
        /// </summary>
        [Serializable]
        protected class AttackWrapper
        {
            public int Index = 0;
            public float IdealDistance = 0;
            public Conditions.ConditionOp DistanceComparison;
            public float Weight;
            public float Cooldown;
            /// <summary>
            /// Game time before which this attack is not eligible; 0 makes it eligible at once, and
            /// Attack pushes it Cooldown seconds ahead.
            /// </summary>
            public float NextAttack = 0;
            public bool DontSetGlobalCooldown = false;
            /// <summary>
            /// While the last selected attack with this flag is running, Update restarts the global
            /// cooldown every frame, so AttackInterval counts from the attack's end rather than its
            /// start.
            /// </summary>
            public bool GlobalCooldownFromEnd = false;
            public System.Action OnSelect;
            public System.Action OnBeginAttack;
            public System.Func<Vector3> TargetPosition;
            public System.Func<bool> CheckFunc;

            /// <summary>
            /// Makes the attack unavailable for its first Cooldown seconds (for example 12 s for a
            /// cooldown of 12), and returns this so it can be chained in a collection initializer.
            /// </summary>
            public AttackWrapper HasInitialDelay()
            {
                NextAttack = Time.timeSinceLevelLoad + Cooldown;
                return this;
            }

            public AttackWrapper HasInitialDelay(float delay)
            {
                NextAttack = Time.timeSinceLevelLoad + delay;
                return this;
            }

            public bool IsUsable
            {
                get
                {
                    // A null CheckFunc counts as always usable.
                    return CheckFunc == null || CheckFunc();
                }
            }
        }

        private Boss1AttackAssignment _assign;
        private AnimatorPhaseAssignment _phaseAssign;
        /// <summary>
        /// Global gate shared by all attacks: no selection happens until game time passes it.
        /// </summary>
        protected float NextAttack;
        [SerializeField]
        private bool containsSpeed = false;
        [SerializeField]
        private float oldSpeed = 0;
        /// <summary>
        /// Average enemy position while idle; overwritten with the aim point while an attack is
        /// being positioned for.
        /// </summary>
        private Vector3 _playerCenter = Vector3.zero;
        private float _playerCount = 0;
        [SerializeField]
        protected List<AttackWrapper> PotentialAtk = new List<AttackWrapper>();
        /// <summary>
        /// Reused buffer for eligible attacks, cleared on each selection instead of allocated.
        /// </summary>
        private List<AttackWrapper> TempAtk = new List<AttackWrapper>();
        /// <summary>
        /// _targetAttack is the selected attack not yet fired; _prevAttack keeps the last non-null
        /// selection after firing, for the GlobalCooldownFromEnd check.
        /// </summary>
        private AttackWrapper _targetAttack = null;
        private AttackWrapper _prevAttack = null;
        /// <summary>
        /// Count means no direction is latched yet; it is set once per pending attack and reset
        /// after firing or when idle.
        /// </summary>
        private Conditions.ConditionOp _tgOp = Conditions.ConditionOp.Count;
        [SerializeField]
        private bool _hasTransitioned = false;

        /// <summary>
        /// Reset to 1 every Update and set to 5 while positioning; GetMoveVector scales by it
        /// before clamping to length 1.
        /// </summary>
        private float SpeedMultiplier;
        private Vector3 PositionForMove;

        public Boss1AttackAssignment Assignment
        {
            get
            {
                // Unity's object truth test, so the lookup repeats while the component is missing
                // or destroyed.
                if (!_assign)
                {
                    _assign = Player.GetComponent<Boss1AttackAssignment>();
                }
                return _assign;
            }
        }

        public AnimatorPhaseAssignment PhaseAssignment
        {
            get
            {
                if (!_phaseAssign)
                {
                    _phaseAssign = Player.GetComponent<AnimatorPhaseAssignment>();
                }
                return _phaseAssign;
            }
        }

        public virtual float AttackInterval
        {
            get
            {
                return 3;
            }
        }

        public PlayerController Target { get; set; }

        protected float GetDelay(AttackWrapper atk)
        {
            return atk.Cooldown;
        }

        /// <summary>
        /// Weighted random choice among attacks whose own cooldown has passed and whose check
        /// passes, gated by stun and the global NextAttack. Example: weights 12, 12 and 8 give a
        /// total of 32. For roll = 20, the first is skipped (12 is not above 20) and the second is
        /// picked (24 &gt; 20). With no eligible attacks the total is 0 and null is returned. A
        /// zero-weight attack is never picked.
        /// </summary>
        protected AttackWrapper SelectAttackFromList()
        {
            if (!Player.Anim.Stunned && NextAttack < Time.timeSinceLevelLoad)
            {
                TempAtk.Clear();
                foreach (var atk in PotentialAtk)
                {
                    if (atk.NextAttack < Time.timeSinceLevelLoad && atk.IsUsable)
                    {
                        TempAtk.Add(atk);
                    }
                }

                float total = 0;
                foreach (var atk in TempAtk)
                {
                    total += atk.Weight;
                }

                float roll = UnityEngine.Random.Range(0, total);
                float cumulativeWeight = 0;
                foreach (var atk in TempAtk)
                {
                    if (cumulativeWeight + atk.Weight > roll)
                    {
                        return atk;
                    }
                    cumulativeWeight += atk.Weight;
                }
            }
            return null;
        }

        /// <summary>
        /// Order: set the attack slot, start this attack's own cooldown, run its hook, set the
        /// global cooldown unless opted out, then start the light attack of the chosen slot.
        /// Example in Phase1: a kick with Cooldown 4 and AttackInterval 2 blocks kicks for 4 s and
        /// all attacks for 2 s.
        /// </summary>
        protected void Attack(AttackWrapper atk)
        {
            Player.SetAttackMode(atk.Index);
            atk.NextAttack = Time.timeSinceLevelLoad + atk.Cooldown;
            if (atk.OnBeginAttack != null)
            {
                atk.OnBeginAttack();
            }

            if (!atk.DontSetGlobalCooldown)
            {
                NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            }
            Player.Attacker.BeginAttack(Player.Attacker.LightAttack);
        }

        public override void Exit()
        {
            PopSpeed();
        }

        /// <summary>
        /// Only the first push saves the current speed, so pushing every frame keeps the original.
        /// Example: MoveSpeed 5, push 15 twice, pop gives 5 again.
        /// </summary>
        protected void PushSpeed(float speed)
        {
            if (!containsSpeed)
            {
                containsSpeed = true;
                oldSpeed = Player.MoveSpeed;
            }
            Player.MoveSpeed = speed;
        }

        protected void PopSpeed()
        {
            if (containsSpeed)
            {
                containsSpeed = false;
                Player.MoveSpeed = oldSpeed;
            }
        }

        /// <summary>
        /// With no enemies the center stays at zero and _playerCount at 0, which makes
        /// GetMoveVector return zero.
        /// </summary>
        private void CalcPlayerCenter()
        {
            _playerCenter = Vector3.zero;
            _playerCount = 0;
            foreach (var p in PlayerManager.GetEnemiesOf(Player.Team))
            {
                _playerCenter += p.transform.position;
                _playerCount++;
            }
            if (_playerCount > 0)
            {
                _playerCenter /= _playerCount;
            }
        }

        /// <summary>
        /// Any selection made while Attacking is dropped; OnSelect runs only on the frame an attack
        /// is picked.
        /// </summary>
        private AttackWrapper TrySelectAttack()
        {
            if (Attacking)
            {
                _targetAttack = null;
                return null;
            }

            _targetAttack = SelectAttackFromList();
            _prevAttack = _targetAttack != null ? _targetAttack : _prevAttack;
            if (_targetAttack != null && _targetAttack.OnSelect != null)
            {
                _targetAttack.OnSelect();
                Debug.Log("prevattack == " + _prevAttack, this);
            }
            return _targetAttack;
        }

        protected virtual bool ShouldTransition
        {
            get
            {
                return false;
            }
        }

        protected virtual void Transition()
        {

        }

        public override void Update()
        {
            SpeedMultiplier = 1;

            // Refreshed each frame while attacking, so the interval starts when Attacking turns
            // false.
            if (Attacking && _prevAttack != null && _prevAttack.GlobalCooldownFromEnd)
            {
                NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            }

            // A pending attack is only pursued while the target is alive; otherwise the idle
            // branch runs and reselection replaces it.
            if (_targetAttack != null && Target != null && Target.Alive)
            {
                if (Attacking)
                {
                    // The attack has begun, so the pending slot is cleared and the boss holds its
                    // position.
                    _targetAttack = null;
                    PositionForMove = transform.position;
                    //Finish attack
                }
                else
                {
                    //Position for attack
                    SpeedMultiplier = 5;
                    // Integer arithmetic, so the pushed speed is 15.
                    PushSpeed(100 * 15 / 100);

                    if (_targetAttack.TargetPosition != null)
                    {
                        _playerCenter = _targetAttack.TargetPosition();
                    }
                    else
                    {
                        _playerCenter = Target.transform.position;
                    }

                    var acceptableError = 0.01f;
                    // Distance is measured from the nearest point of the animator's renderer
                    // bounds, not from the boss's pivot.
                    var closestPoint = Player.Anim.Anim.GetComponent<Renderer>().bounds.ClosestPoint(_playerCenter);
                    PositionForMove = closestPoint;
                    var sqrDistance = (closestPoint - _playerCenter).sqrMagnitude;
                    // Compares squared values, so the error is in squared units.
                    var distanceError = Mathf.Abs(sqrDistance - DesiredDistance * DesiredDistance);

                    // For Count the direction is latched on the first frame. Example:
                    // IdealDistance 7 and sqrDistance 25 (5 units away) gives GreaterEqual, so it
                    // fires once sqrDistance reaches 49; from farther out it latches LessEqual.
                    if (_targetAttack.DistanceComparison == Conditions.ConditionOp.Count)
                    {
                        if (_tgOp == Conditions.ConditionOp.Count)
                        {
                            if (sqrDistance <= DesiredDistance * DesiredDistance)
                            {
                                _tgOp = Conditions.ConditionOp.GreaterEqual;
                            }
                            else
                            {
                                _tgOp = Conditions.ConditionOp.LessEqual;
                            }
                        }
                    }
                    else
                    {
                        _tgOp = _targetAttack.DistanceComparison;
                    }

                    // Each case also fires when the move vector is shorter than 0.1, so a boss
                    // that has stopped still attacks. While stunned, GetMoveVector returns zero,
                    // so this also fires.
                    var condition = false;
                    switch (_tgOp)
                    {
                        case Conditions.ConditionOp.Equal:
                            condition = distanceError <= acceptableError * acceptableError || GetMoveVector().magnitude < 0.1f;
                            break;
                        case Conditions.ConditionOp.NotEqual:
                            condition = distanceError >= acceptableError * acceptableError || GetMoveVector().magnitude < 0.1f;
                            break;
                        case Conditions.ConditionOp.Less:
                        case Conditions.ConditionOp.LessEqual:
                            condition = sqrDistance <= DesiredDistance * DesiredDistance || GetMoveVector().magnitude < 0.1f;
                            break;
                        case Conditions.ConditionOp.Greater:
                        case Conditions.ConditionOp.GreaterEqual:
                            condition = sqrDistance >= DesiredDistance * DesiredDistance || GetMoveVector().magnitude < 0.1f;
                            break;
                    }

                    if (condition)
                    {
                        //Attack
                        Attack(_targetAttack);
                        _targetAttack = null;
                        _tgOp = Conditions.ConditionOp.Count;
                    }
                }
            }
            else
            {
                // Idle: drop any latched direction, stand still, restore speed, then retarget the
                // living enemy with the lowest current health. Target keeps its old value if no
                // enemy has a Health component.
                _tgOp = Conditions.ConditionOp.Count;
                PositionForMove = transform.position;
                PopSpeed();
                float minHp = float.PositiveInfinity;
                foreach (var p in PlayerManager.GetEnemiesOf(Player))
                {
                    if (p.Health && p.Health.CurrentHealth < minHp)
                    {
                        Target = p;
                        minHp = p.Health.CurrentHealth;
                    }
                }

                CalcPlayerCenter();

                if (Target)
                {
                    TrySelectAttack();
                }
            }

            if (Target && !Attacking)
            {
                // The cast to Vector2 drops z before normalizing.
                Player.Anim.LookDirection = ((Vector2)(Target.transform.position - transform.position)).normalized;
                Player.Anim.CustomLookDirection = true;
            }
            else
            {
                Player.Anim.CustomLookDirection = false;
            }

            // Checked every frame; the subclass Transition switches state.
            if (ShouldTransition)
            {
                ScreenShake.AddScreenShake(4f, 1f, 2f);
                _hasTransitioned = true;
                Transition();
            }
        }

        /// <summary>
        /// Falls back to 12 when no attack is pending; GetMoveVector uses this as the hover
        /// distance while idle.
        /// </summary>
        public float DesiredDistance
        {
            get
            {
                if (_targetAttack != null)
                {
                    return _targetAttack.IdealDistance;
                }
                return 12;
            }
        }

        /// <summary>
        /// Aims at the point DesiredDistance from _playerCenter along the line from the center
        /// toward PositionForMove. Example: center (0,0), point (10,0), desired 12 gives target
        /// (12,0), delta (2,0), clamped to (1,0).
        /// </summary>
        public override Vector2 GetMoveVector()
        {
            if (Player.Anim.Stunned)
            {
                return Vector2.zero;
            }

            var closestPoint = PositionForMove;

            // An attack chosen from any distance (infinite IdealDistance) fires where the boss stands.
            if (_playerCount <= 0 || float.IsInfinity(DesiredDistance))
            {
                return Vector2.zero;
            }

            // If the point sits exactly on the center, this is the zero vector and the target
            // collapses onto the center.
            var direction = (closestPoint - _playerCenter).normalized;

            var targetPosition = _playerCenter + direction * DesiredDistance;

            var delta = targetPosition - closestPoint;

            //Anti collision check
            if (_targetAttack == null && delta.sqrMagnitude < 1 && delta.sqrMagnitude >= 0)
            {
                targetPosition += Quaternion.AngleAxis(90, Vector3.forward) * direction / 8;
            }

            delta = targetPosition - closestPoint;

            return Vector3.ClampMagnitude(delta * SpeedMultiplier, 1);
        }
    }
}
