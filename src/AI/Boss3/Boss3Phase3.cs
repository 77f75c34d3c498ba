/*
 * Runs the third boss's third phase. Its trailblazer and hadouken attacks aim at a point on the
 * arena edge, found by 2D raycasts against the "World" layer. When either attack is picked, its
 * OnSelect delegate updates the shared ClosestEdgePoint, and its TargetPosition lambda reads that
 * field back. Meteor slam joins them with a longer cooldown. Falling below 10 percent health moves
 * the machine to Boss3WeakPhase.
 */
using System;
using AI.Boss3;
using Conditions;
using UnityEngine;
using Input = UnityEngine.Input;
using Random = UnityEngine.Random;


namespace AI.Boss3
{
    public class Boss3Phase3 : Boss3BaseState
    {
        /// <summary>
        /// Written only by the OnSelect delegates below. When a raycast misses, the field keeps
        /// whatever point was stored last, starting at the zero vector.
        /// </summary>
        public Vector3 ClosestEdgePoint;
        
        public override float AttackInterval
        {
            get
            {
                return 2f;
            }
        }

        public override void Enter()
        {
            PhaseAssignment.Phase = 2;
            PotentialAtk.Clear();
            Player.Attacker.Interrupt();
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;

            Boss3BaseState.AttackWrapper trail = new Boss3BaseState.AttackWrapper();
            trail.Index = (int)Boss3AttackAssignment.AttackIndex.Trailblazer;
            trail.IdealDistance = 2f;
            trail.Weight = 12;
            trail.Cooldown = 4f;
            trail.DistanceComparison = ConditionOp.LessEqual;
            trail.OnSelect = delegate
            {
                // Without a target, the stored edge point is left unchanged.
                if (!Target)
                {
                    return;
                }
                // find closest edge
                RaycastHit2D hit = Physics2D.Raycast(transform.position, ((Vector2)transform.position).normalized, Mathf.Infinity, LayerMask.GetMask("World"));
                if (hit.collider != null )
                {
                    ClosestEdgePoint = hit.point;
                    // The hit's y value is copied into z as well as kept in y.
                    ClosestEdgePoint.z = ClosestEdgePoint.y;                    
                }
            };
            // Reads the field at call time, so it returns whatever the most recent OnSelect
            // stored.
            trail.TargetPosition = () => ClosestEdgePoint;
            
            
            PotentialAtk.Add(trail);

            Boss3BaseState.AttackWrapper hadouken = new Boss3BaseState.AttackWrapper();
            hadouken.Index = (int)Boss3AttackAssignment.AttackIndex.Hadouken;
            hadouken.IdealDistance = 2f;
            hadouken.Weight = 12;
            hadouken.Cooldown = 4f;
            hadouken.DistanceComparison = ConditionOp.LessEqual;
            hadouken.OnSelect = delegate
            {
                if (!Target)
                {
                    return;
                }
                // First casts from the target outward, away from the origin, and stores that hit
                // as the candidate point.
                RaycastHit2D hit = Physics2D.Raycast(Target.transform.position, ((Vector2)Target.transform.position).normalized, Mathf.Infinity, LayerMask.GetMask("World"));
                if (hit.collider != null )
                {
                    ClosestEdgePoint = hit.point;
                    ClosestEdgePoint.z = ClosestEdgePoint.y;
                }

                // Then casts from the target toward the origin and keeps this second hit only if
                // it lies nearer to the boss, in 2D, than the current candidate. If the first ray
                // missed, the comparison is made against the previously stored point.
                hit = Physics2D.Raycast(Target.transform.position, (-(Vector2)Target.transform.position).normalized, Mathf.Infinity, LayerMask.GetMask("World"));
                if (hit.collider != null  && Vector2.Distance(transform.position, hit.point) < Vector2.Distance(transform.position, ClosestEdgePoint))
                {
                    ClosestEdgePoint = hit.point;
                    ClosestEdgePoint.z = ClosestEdgePoint.y;
                }
                
            };
            hadouken.TargetPosition = () => ClosestEdgePoint;
            PotentialAtk.Add(hadouken);

            Boss3BaseState.AttackWrapper slam = new Boss3BaseState.AttackWrapper();
            slam.Index = (int)Boss3AttackAssignment.AttackIndex.MeteorSlam;
            slam.IdealDistance = Mathf.Infinity;
            slam.Weight = 12;
            // Meteor slam's 12 second cooldown is three times that of the two aimed attacks,
            // though all three are weighted 12.
            slam.Cooldown = 12f;
            slam.DistanceComparison = ConditionOp.Less;
            PotentialAtk.Add(slam);
        }

        /// <summary>
        /// With BaseHealth 1000, the machine moves on once health drops below 100.
        /// </summary>
        protected override bool ShouldTransition => Player.Health && Player.Health.CurrentHealth < Player.Health.BaseHealth * 0.1f;
        protected override void Transition()
        {
            Machine.SetState<Boss3WeakPhase>();
        }
    }
}
