/*
 * Sets up the second phase, with two attacks that aim at an arena edge found by raycasts on the
 * World layer. OnSelect stores the edge in ClosestEdgePoint, and TargetPosition hands it to
 * Update. Entering interrupts any attack and stuns the boss for 1.5 s, and it hands over to Phase3
 * below one third of base health.
 */
using System;
using UnityEngine;

namespace AI.Boss1
{
	public class Boss1Phase2 : Boss1BaseState
	{
		/// <summary>
		/// Aim point shared by both attacks; it keeps its previous value when a ray hits nothing.
		/// </summary>
		public Vector3 ClosestEdgePoint;
		public override float AttackInterval
		{
			get
			{
				return Configuration.GlobalConfig.GetConfiguredOverride(4f, "Boss1.Phase2.AttackInterval");
			}
		}

        public override void Enter()
        {
	        PhaseAssignment.Phase = 1;
	        Assignment.SetupColliders();
	        Debug.Log("Setting up phase 2");
	        Player.Attacker.Interrupt();
	        Player.Anim.CustomLookDirection = true;

            //Configure all the potential attacks
            PotentialAtk.Clear();
            // Overwritten at the end of Enter.
            NextAttack = Time.timeSinceLevelLoad + 1 ;
            PotentialAtk.Add(new AttackWrapper()
            {
                Index = (int)Boss1AttackAssignment.AttackIndex.TrailBlazer,
                IdealDistance = 2,
                Weight = 12,
                Cooldown = 4,
                DistanceComparison = Conditions.ConditionOp.LessEqual,
                OnSelect = delegate ()
                {
                    if (!Target)
                    {
                        return;
                    }
                    // Casts from the boss outward along the direction from the world origin to the
                    // boss, and takes the first World hit.
                    var hit = Physics2D.Raycast(transform.position, ((Vector2)transform.position).normalized, float.PositiveInfinity, LayerMask.GetMask("World"));
                    if (hit.collider != null)
                    {
                        ClosestEdgePoint = hit.point;
                        ClosestEdgePoint.z = ClosestEdgePoint.y;
                    }
                },
                TargetPosition = delegate () { return ClosestEdgePoint; }
            });
	        PotentialAtk.Add(new AttackWrapper()
	        {
		        Index = (int)Boss1AttackAssignment.AttackIndex.AirCutter,
		        IdealDistance = 2,
		        Weight = 12,
		        Cooldown = 4,
		        DistanceComparison = Conditions.ConditionOp.LessEqual,
		        OnSelect = delegate ()
		        {
			        if (!Target)
			        {
				        return;
			        }
			        // Casts from the target both away from and toward the world origin, and keeps
			        // whichever hit is nearer the boss.
			        var hit = Physics2D.Raycast(Target.transform.position, ((Vector2)Target.transform.position).normalized, float.PositiveInfinity, LayerMask.GetMask("World"));
			        if (hit.collider != null)
			        {
				        ClosestEdgePoint = hit.point;
				        ClosestEdgePoint.z = ClosestEdgePoint.y;
			        }

			        var hit2 = Physics2D.Raycast(Target.transform.position, (-(Vector2)Target.transform.position).normalized, float.PositiveInfinity, LayerMask.GetMask("World"));
			        if (hit2.collider != null && (Vector2.Distance(transform.position, hit2.point) < Vector2.Distance(transform.position, ClosestEdgePoint)))
			        {
				        ClosestEdgePoint = hit2.point;
				        ClosestEdgePoint.z = ClosestEdgePoint.y;
			        }
		        },
                TargetPosition = delegate () { return ClosestEdgePoint; }
            });
            // Stunned blocks attack selection and movement until the delayed callback clears it.
            Player.Anim.Stunned = true;
            Player.Attacker.RunDelayed(delegate {
                Player.Anim.Stunned = false;
            }, 1.5f);
            // This is the value in effect: no attack for 3 seconds after entering.
            NextAttack = Time.timeSinceLevelLoad + 3;
        }

        protected override bool ShouldTransition
        {
            get
            {
                return Player.Health && Player.Health.CurrentHealth < Player.Health.BaseHealth * 1f / 3f;
            }
        }

        protected override void Transition()
        {
            Machine.SetState<Boss1Phase3>();
        }
    }
}
