/*
 * Gives Boss1 attacks a lazily cached Boss1AttackAssignment, taken from the boss object, and a
 * shared way to pick a target.
 */
using System.Linq;
using AI.Boss1;
using UnityEngine;

namespace Attacks.Boss1
{
    public class Boss1BaseAttack : BaseAttack
    {
        private Boss1AttackAssignment _assign;
        public Boss1AttackAssignment Assignment
        {
            get
            {
                if (!_assign)
                {
                    _assign = Player.GetComponent<Boss1AttackAssignment>();
                }
                return _assign;
            }
        }
        public PlayerController PickTarget()
        {
            // Prefers the target held by the AI's current Boss1BaseState. Without such a
            // controller, state or target, it falls back to a random enemy.
            if (Player.Input is BossInputController controller && controller)
            {
                if (controller.Machine.Current is Boss1BaseState state && state && state.Target)
                    return state.Target;
            }

            var targs = PlayerManager.GetEnemiesOf(Player);
            return targs.ToList().Random();
        }
    }
}
