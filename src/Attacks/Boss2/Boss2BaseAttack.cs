/*
 * Shared base for Boss2 attacks. It caches the Boss2 attack assignment from the player, exposes
 * the AI state machine and its current state when the input is boss-driven, and chooses a target.
 */
using UnityEngine;
using System.Linq;
using AI;
using AI.Boss1;
using AI.Boss2;
using Attacks;

namespace Attacks.Boss2
{
    public class Boss2BaseAttack : BaseAttack
    {
        private Boss2AttackAssignment _assign;
        public Boss2AttackAssignment Assignment { get {
                if (!_assign) _assign = Player.GetComponent<Boss2AttackAssignment>();
                return _assign;
        } }
        public bool Firing { get; set; }
        public BossAIStateMachine Machine { get {
                if (Player.Input is BossInputController b) return b.Machine;
                return null;
            }
        }
        public BossAIState CurrentState {
            // Null when the input is not a BossInputController, which also makes Boss2State null.
            get  { return Machine != null
            ? Machine.Current
            : null; }
        }
        public T CurrentStateAs<T>() where T : BossAIState => CurrentState as T;
        public Boss2BaseState Boss2State => CurrentStateAs<Boss2BaseState>();

        public PlayerController PickTarget()
        {
            if (Player.Input is BossInputController b)
			{
				// Prefers the target held by a current Boss1BaseState; otherwise a random enemy
				// from PlayerManager is chosen.
				if (b.Machine.Current is Boss1BaseState b1 && b1.Target)
				{
					return b1.Target;
				}
			}

			var enemies = PlayerManager.GetEnemiesOf(Player);

			return enemies.ToList().Random();
        }

        public virtual void SpawnMinion()
        {
            
        }
    }
}
