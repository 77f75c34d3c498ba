/*
 * Ends at once: SetupAttack runs the base setup and then CompleteAttack.
 */
using Configuration;
using UnityEngine;

namespace Attacks.Boss1
{
    public class Boss1Punch : Boss1BaseAttack
    {
        
        public override void SetupAttack()
        {
            base.SetupAttack();
            CompleteAttack();
        }

    }
}
