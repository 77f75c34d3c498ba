/*
 * Boss three's shared AI and its first phase. Boss3BaseState picks attacks by weighted random
 * choice among those that are off their own cooldown and pass CheckFunc, gated by a shared
 * cooldown. Once an attack is chosen, it moves the boss until the distance from its renderer
 * bounds to the target point meets that attack's rule, then fires. When nothing is chosen, it
 * circles the enemies' average position at 12 units. Update sets PositionForMove, _playerCenter,
 * _targetAttack and SpeedMultiplier, and GetMoveVector reads them, so movement follows the most
 * recent Update. Boss3Phase1 loads two attacks, calls up a whirlpool, and moves on below 70%
 * health.
 */
using System;
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace AI.Boss3
{
    public class Boss3BaseState : BossAIState
    {
        /// <summary>
        /// Fetched on first use and cached. A missing or destroyed component tests false, so it is
        /// fetched again.
        /// </summary>
        private AnimatorPhaseAssignment _phaseAssign;
        public AnimatorPhaseAssignment PhaseAssignment =>
            _phaseAssign
                ? _phaseAssign
                : (_phaseAssign = Player.GetComponent<AnimatorPhaseAssignment>());

        private Boss3AttackAssignment _assign;
        public Boss3AttackAssignment Assignment =>
            _assign
                ? _assign
                : (_assign = Player.GetComponent<Boss3AttackAssignment>());

        /// <summary>
        /// This cooldown is shared by all attacks, on top of each attack's own NextAttack.
        /// </summary>
        protected float NextAttack = 0f;
        public virtual float AttackInterval => 3f;
        public PlayerController Target { get; set; }

        /// <summary>
        /// Keeps the current target while it tests true. Otherwise it asks for a random enemy of
        /// the boss's team, which may be none.
        /// </summary>
        public virtual PlayerController PickTarget()
        {
            if (!Target)
            {
                return PlayerManager.GetRandomEnemy(Player.Team);
            }

            return Target;
        }

        [Serializable]
        protected class AttackWrapper
        {
            public int Index;
            public float IdealDistance; // ideal distance to standing target
            /// <summary>
            /// A value of Count means no fixed rule. Update then picks the direction from the
            /// current distance when the approach starts.
            /// </summary>
            public Conditions.ConditionOp DistanceComparison;
            public float Weight;
            public float Cooldown;
            public float NextAttack;
            /// <summary>
            /// When set, firing this attack leaves the shared cooldown untouched, so another attack
            /// can follow at once.
            /// </summary>
            public bool DontSetGlobalCooldown;
            /// <summary>
            /// When set, Update keeps pushing the shared cooldown forward while the attack plays,
            /// so the interval starts when the attack ends.
            /// </summary>
            public bool GlobalCooldownFromEnd;
            public Action OnSelect;
            public Action OnBeginAttack;
            public Func<Vector3> TargetPosition;
            public Func<bool> CheckFunc;

            /// <summary>
            /// Holds the attack back for one cooldown from now. It returns the wrapper so the call
            /// can be chained onto the initializer.
            /// </summary>
            public Boss3BaseState.AttackWrapper HasInitialDelay()
            {
                NextAttack = Time.timeSinceLevelLoad + Cooldown;
                return this;
            }

            public Boss3BaseState.AttackWrapper HasInitialDelay(float delay)
            {
                NextAttack = Time.timeSinceLevelLoad + delay;
                return this;
            }

            public bool IsUsable => CheckFunc == null || CheckFunc();
        }

        protected float GetDelay(AttackWrapper atk)
        {
            return atk.Cooldown;
        }

        [SerializeField] protected List<AttackWrapper> PotentialAtk = new List<AttackWrapper>();
        /// <summary>
        /// A reused scratch list for the candidates of the current call.
        /// </summary>
        private List<AttackWrapper> TempAtk = new List<AttackWrapper>();

        /// <summary>
        /// Returns null while the boss is stunned or the shared cooldown runs, and also when no
        /// attack qualifies. With weights 12 and 12 the sum is 24: a roll of 5 picks the first
        /// attack, since 0+12&gt;5, and a roll of 18 picks the second.
        /// </summary>
        protected AttackWrapper SelectAttackFromList()
        {
            if (!Player.Anim.Stunned && NextAttack < Time.timeSinceLevelLoad)
            {
                TempAtk.Clear();
                foreach (AttackWrapper atk in PotentialAtk)
                {
                    if (atk.NextAttack < Time.timeSinceLevelLoad && atk.IsUsable)
                    {
                        TempAtk.Add(atk);
                    }
                }

                float summation = 0f;
                foreach (AttackWrapper atk in TempAtk)
                {
                    summation += atk.Weight;
                }

                float rng = UnityEngine.Random.Range(0f, summation);
                float currWeight = 0f;
                foreach (AttackWrapper atk in TempAtk)
                {
                    if (currWeight + atk.Weight > rng)
                    {
                        return atk;
                    }

                    currWeight += atk.Weight;
                }
            }

            return null;
        }

        /// <summary>
        /// The attack mode is set before BeginAttack so the chosen index is in place when the light
        /// attack starts. The attack's own cooldown and the shared cooldown are both counted from
        /// now.
        /// </summary>
        protected void Attack(AttackWrapper atk)
        {
            Player.SetAttackMode(atk.Index);
            atk.NextAttack = Time.timeSinceLevelLoad + atk.Cooldown;
            atk.OnBeginAttack?.Invoke();
            if (!atk.DontSetGlobalCooldown)
            {
                NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            }

            Player.Attacker.BeginAttack(Player.Attacker.LightAttack);
        }
        
        /// <summary>
        /// A one-level speed stack: the first PushSpeed saves the original speed, and later pushes
        /// only overwrite the current one.
        /// </summary>
        [SerializeField] private bool containsSpeed;
        [SerializeField] private float oldSpeed;

        public override void Exit()
        {
            // Leaving the state restores any saved speed, so the approach speed of 15 does not
            // outlast it.
            PopSpeed();
        }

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

        private float _playerCount = 0;
        private AttackWrapper _targetAttack = null;
        private AttackWrapper _prevAttack = null;
        private Vector3 _playerCenter = Vector3.zero;

        /// <summary>
        /// Averages the positions of all enemies. With no enemies, the centre stays at zero and the
        /// count at 0, and GetMoveVector checks for that.
        /// </summary>
        private void CalcPlayerCenter()
        {
            _playerCenter = Vector3.zero;
            _playerCount = 0;
            foreach (PlayerController p in PlayerManager.GetEnemiesOf(Player.Team))
            {
                _playerCenter += p.transform.position;
                ++_playerCount;
            }

            if (_playerCount > 0)
            {
                _playerCenter /= _playerCount;
            }
        }

        [SerializeField] private bool _hasTransitioned;
        /// <summary>
        /// Count marks "no direction chosen yet" for the approach below.
        /// </summary>
        private Conditions.ConditionOp _tgOp = Conditions.ConditionOp.Count;
        /// <summary>
        /// Only picks an attack while the boss is idle. The pick is kept in _prevAttack so the
        /// end-of-attack cooldown handling can read it later.
        /// </summary>
        private AttackWrapper TrySelectAttack()
        {
            if (!Attacking)
            {
                _targetAttack = SelectAttackFromList();
                if (_targetAttack != null)
                {
                    _prevAttack = _targetAttack;
                    if (_targetAttack.OnSelect != null)
                    {
                        _targetAttack.OnSelect();
                        Debug.Log("prevattack == " + _prevAttack, this);
                    }
                }
                
            }
            else
            {
                _targetAttack = null;
            }

            return _targetAttack;
        }
        
        float SpeedMultiplier;
        protected virtual bool ShouldTransition => false;
        protected virtual void Transition()
        {
            
        }

        private Vector3 PositionForMove;
        private bool wasAttacking = false;
        public override void Update()
        {
            SpeedMultiplier = 1f;
            if (Attacking)
            {
                // With an interval of 4, an attack ending at t=10 delays the next pick until after
                // t=14.
                if (_prevAttack != null && _prevAttack.GlobalCooldownFromEnd)
                {
                    NextAttack = Time.timeSinceLevelLoad + AttackInterval;
                }

                wasAttacking = true;
            }
            else if (wasAttacking)
            {
                // Right after an attack ends, the target is dropped, so the next idle frame may
                // choose another enemy.
                wasAttacking = false;
                Target = null;
            }

            // An attack has been chosen and its target is alive, so the boss closes to firing
            // range.
            if (_targetAttack != null && Target != null && Target.Alive)
            {
                if (!Attacking)
                {
                    // The multiplier of 5 scales the step in GetMoveVector, and the move speed is
                    // raised to 15 until the next PopSpeed.
                    SpeedMultiplier = 5f;
                    PushSpeed(15f);
                    _playerCenter = _targetAttack.TargetPosition == null
                        ? Target.transform.position
                        : _targetAttack.TargetPosition();
                    float acceptableError = .01f;
                    // -> CLOSEST POINT ON BOSS -> CENTER DIST
                    Vector3 bossPos = Player.Anim.Anim.GetComponent<Renderer>().bounds.ClosestPoint(_playerCenter);
                    PositionForMove = bossPos;
                    float sqrDistFromCenter = (bossPos - _playerCenter).sqrMagnitude;
    
                    // Both distances are squared, so the tolerance used below is squared too: .01
                    // becomes .0001.
                    float distanceError = Mathf.Abs(sqrDistFromCenter - DesiredDistance * DesiredDistance);
                    if (_targetAttack.DistanceComparison == Conditions.ConditionOp.Count)
                    {
                        // The direction is fixed once per approach so it cannot flip back and
                        // forth. If the boss starts inside the desired range it backs out
                        // (GreaterEqual), otherwise it closes in (LessEqual).
                        if (_tgOp == Conditions.ConditionOp.Count)
                            _tgOp = sqrDistFromCenter <= DesiredDistance * DesiredDistance ?
                                Conditions.ConditionOp.GreaterEqual :
                                Conditions.ConditionOp.LessEqual;
                    }
                    else
                    {
                        _tgOp = _targetAttack.DistanceComparison;
                    }

                    bool condition = false;
                    switch (_tgOp)
                    {
                        case Conditions.ConditionOp.Equal:
                            // Every case also fires when the move vector is nearly zero, that is,
                            // when the boss has no useful step left to take.
                            condition = distanceError <= acceptableError * acceptableError || GetMoveVector().magnitude < .1f;
                            break;
                        case Conditions.ConditionOp.NotEqual:
                            condition = distanceError >= acceptableError * acceptableError || GetMoveVector().magnitude < .1f;
                            break;
                        case Conditions.ConditionOp.Less:
                        case Conditions.ConditionOp.LessEqual:
                            condition = sqrDistFromCenter <= DesiredDistance * DesiredDistance || GetMoveVector().magnitude < .1f;
                            break;
                        case Conditions.ConditionOp.Greater:
                        case Conditions.ConditionOp.GreaterEqual:
                            condition = sqrDistFromCenter >= DesiredDistance * DesiredDistance || GetMoveVector().magnitude < .1f;
                            break;
                    }

                    if (condition)
                    {
                        
                        Attack(_targetAttack);
                        _targetAttack = null;
                        // Resetting to Count lets the next approach choose its direction again.
                        _tgOp = Conditions.ConditionOp.Count;
                    }
                }
                else
                {
                    // The boss began attacking some other way, so the pending choice is dropped.
                    _targetAttack = null;
                    PositionForMove = transform.position;
                }
            }
            else
            {
                // Idle path: clear the direction, restore the speed, refresh the target and
                // centre, and maybe choose an attack.
                _tgOp = Conditions.ConditionOp.Count;
                PositionForMove = transform.position;
                PopSpeed();
                Target = PickTarget();
                CalcPlayerCenter();
                if (Target)
                {
                    TrySelectAttack();
                }
            }
            
            // turn head mode (fuzzy look at)
            if (Target && !Attacking)
            {
                // The look direction is taken in 2D, toward the target, while the boss is not
                // attacking.
                Player.Anim.LookDirection = ((Vector2)(Target.transform.position - transform.position)).normalized;
                Player.Anim.CustomLookDirection = true;
            }
            else
            {
                Player.Anim.CustomLookDirection = false;
            }

            // check transition
            if (ShouldTransition)
            {
                ScreenShake.AddScreenShake(4f, 1f, 2f);
                // This check runs on every frame, so Transition is expected to leave this state.
                _hasTransitioned = true;
                Transition();
            }
        }

        /// <summary>
        /// Falls back to 12 units, the idle circling radius, when no attack is pending.
        /// </summary>
        public float DesiredDistance
        {
            get
            {
                if (_targetAttack != null)
                {
                    return _targetAttack.IdealDistance;
                }

                return 12f;
            }
        }
        
        /// <summary>
        /// Aims for the point at DesiredDistance from _playerCenter on the line through
        /// PositionForMove, and returns a step of length at most 1. From (20,0) around (0,0) at
        /// distance 12, the goal is (12,0), the delta is (-8,0), and the step is (-1,0).
        /// </summary>
        public override Vector2 GetMoveVector()
        {
            if (Player.Anim.Stunned)
            {
                return Vector2.zero;
            }
            Vector3 curr = PositionForMove;

            if (_playerCount <= 0 || float.IsInfinity(DesiredDistance)) // any distance will do: stay put, no NaN
            {
                return Vector2.zero;
            }
            // If the boss stands exactly on the centre, the direction is zero and the goal becomes
            // the centre itself.
            Vector3 direction = (curr - _playerCenter).normalized;
            Vector3 desired = _playerCenter + direction * DesiredDistance;
            Vector3 delta = desired - curr;
            // When idle and within 1 unit of the goal, the goal moves 1/8 unit sideways, turned
            // 90° about Z, so the boss keeps circling instead of stopping.
            if (_targetAttack == null && delta.sqrMagnitude < 1f && delta.sqrMagnitude >= 0f)
            {
                desired += Quaternion.AngleAxis(90f, Vector3.forward) * direction / 8f;
            }
            
            delta = desired - curr;
            return Vector3.ClampMagnitude(delta * SpeedMultiplier, 1f);
        }
    }
    /// <summary>
    /// First phase of boss three: a 4-second shared cooldown, two attacks, and a whirlpool.
    /// </summary>
    public class Boss3Phase1 : Boss3BaseState
    {
        public override float AttackInterval => 4f;
        public override void Enter()
        {
            PhaseAssignment.Phase = 0;
            // The list is cleared first so that entering this state again does not add the attacks
            // twice.
            PotentialAtk.Clear();
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            // A whirlpool is called up through its attack mode only when none exists yet. The next
            // pick waits one interval.
            if (!Assignment.CurrWhirlpool)
            {
                Player.SetAttackMode((int)Boss3AttackAssignment.AttackIndex.Whirlpool);
                Player.Attacker.BeginAttack(Player.Attacker.LightAttack);
            }
            // An infinite ideal distance makes the Less test always pass and GetMoveVector return
            // zero, so these attacks fire where the boss already stands.
            PotentialAtk.Add(new AttackWrapper()
            {
                Index = (int)Boss3AttackAssignment.AttackIndex.Slice,
                IdealDistance = float.PositiveInfinity,
                Weight = 12f, 
                Cooldown = 4f,
                DistanceComparison = Conditions.ConditionOp.Less
            }); // choice
            PotentialAtk.Add(new AttackWrapper()
            {
                Index = (int)Boss3AttackAssignment.AttackIndex.Hydropump,
                IdealDistance = float.PositiveInfinity,
                Weight = 12f,
                Cooldown = 4f,
                DistanceComparison = Conditions.ConditionOp.LessEqual

            }); // lightning
        }

        /// <summary>
        /// Tests false when there is no Health component. At 1000 base health, the transition
        /// starts below 700.
        /// </summary>
        protected override bool ShouldTransition =>
            Player.Health
            && Player.Health.CurrentHealth < Player.Health.BaseHealth
            * 0.7f;

        protected override void Transition()
        {
            // The whirlpool is destroyed before the state switch, so phase two starts without it.
            Destroy(Assignment.CurrWhirlpool);
            Machine.SetState<Boss3Phase2>();
        }
    }
}
