/*
 * Final weak phase of the third boss. Entry marks phase 3, cancels the current attack, slows the
 * boss to move speed 2, and leaves a single slap attack that is offered only while a living enemy
 * is close. The attack interval doubles to 4 seconds.
 */
using System;
using AI.Boss3;
using Conditions;
using UnityEngine;
using Input = UnityEngine.Input;
using Random = UnityEngine.Random;


namespace AI.Boss3
{
    public class Boss3WeakPhase : Boss3BaseState
    {
        public override float AttackInterval
        {
            get
            {
                return 4f;
            }
        }

        public override void Enter()
        {
            PhaseAssignment.Phase = 3;
            Player.Attacker.Interrupt();
            Player.MoveSpeed = 2f;
            PotentialAtk.Clear();
            NextAttack = Time.timeSinceLevelLoad + AttackInterval;

            Boss3BaseState.AttackWrapper slap = new Boss3BaseState.AttackWrapper();
            slap.Index = (int)Boss3AttackAssignment.AttackIndex.Slap;
            slap.IdealDistance = Mathf.Infinity;
            slap.Weight = 12;
            slap.Cooldown = 4f;
            slap.DistanceComparison = ConditionOp.Less;
            // Returns true as soon as any living enemy is within 10 units of the boss, comparing
            // squared lengths against 100 to avoid a square root. An enemy at distance 8 gives 64,
            // which is below 100 and allows the slap; one at 11 gives 121 and does not.
            slap.CheckFunc = () =>
            {
                float distance = 10f;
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
            };
            PotentialAtk.Add(slap);
        }

    }
}
