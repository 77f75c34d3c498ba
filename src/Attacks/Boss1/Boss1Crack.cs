/*
 * Runs the base setup, then completes the attack at once.
 */
using UnityEngine;

namespace Attacks.Boss1
{
    public class Boss1Crack : Boss1BaseAttack
    {
        public override void SetupAttack()
        {
            base.SetupAttack();
            CompleteAttack();
        }
    }
}
