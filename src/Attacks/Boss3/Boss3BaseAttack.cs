/*
 * Shared base for Boss3 attacks. It caches the Boss3 attack assignment, picks a target from the
 * current Boss3 state or else a random enemy, and completes at once when interrupted.
 */
using UnityEngine;
using Attacks;
using AI;
using AI.Boss3;

namespace Attacks.Boss3
{
    public class Boss3BaseAttack : BaseAttack
    {
        private Boss3AttackAssignment _assign;
        public Boss3AttackAssignment Assignment {
            get
            {
                if (!_assign) _assign = Player.GetComponent<Boss3AttackAssignment>();
                return _assign;
            }
        }

        public PlayerController PickTarget()
        {
            if (Player.Input is BossInputController b)
            {
                if (b.Machine.Current is Boss3BaseState b3 && b3.Target)
                {
                    return b3.Target;
                }
            }

			return PlayerManager.GetRandomEnemy(Player);
        }

        public override void Interrupt()
        {
            // Completes without calling the BaseAttack interrupt.
            CompleteAttack();
        }        
    }
}
