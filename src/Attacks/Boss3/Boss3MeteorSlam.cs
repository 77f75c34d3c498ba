/*
 * Completes in the same call that sets it up, so the attack does nothing; the other overrides only
 * forward to the base.
 */
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3MeteorSlam : Boss3BaseAttack
    {
        public override void SetupAttack()
        {
            base.SetupAttack();
            CompleteAttack();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnAttackCompleted()
        {
            base.OnAttackCompleted();
        }
    }
}
