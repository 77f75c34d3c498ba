/*
 * Idle state for the third boss. It does nothing on entry or update, requests no movement and
 * never asks to transition, so the boss stands still until something outside this state changes
 * it.
 */
using AI.Boss3;
using UnityEngine;

namespace AI.Boss3
{
    public class Boss3PhaseIdle : Boss3BaseState
    {
        public override float AttackInterval
        {
            get
            {
                return 2f;
            }
        }

        public override void Enter()
        {

        }

        public override void Update()
        {
        }

        public override Vector2 GetMoveVector()
        {
            return Vector2.zero;
        }

        protected override bool ShouldTransition => false;
        protected override void Transition()
        {
        }
    }
}
