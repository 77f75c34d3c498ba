/*
 * Base for every boss AI state. Each state is a ScriptableObject tied to one state machine and
 * reaches the boss's input controller, player and transform through it. Subclasses override the
 * empty lifecycle hooks and GetMoveVector as they need.
 */
using InputSystem.Keybinds;
using UnityEngine;

namespace AI
{
    public class BossAIState : ScriptableObject
    {
        [SerializeField]
        private BossAIStateMachine _machine;
        public BossAIStateMachine Machine
        {
            get => _machine;
            protected set => _machine = value;
        }
        public BossInputController Input => Machine.Input;
        public PlayerController Player => Machine.Player;
        public Transform transform => Machine.Input.transform;
        public bool Attacking => Input.Attacking;

        /// <summary>
        /// Must run before any forwarding property is read, since each of them dereferences
        /// Machine.
        /// </summary>
        public void Initialize(BossAIStateMachine parent)
        {
            this.Machine = parent;
        }

        public virtual void Enter()
        {
        }
        public virtual void Exit()
        {
        }
        public virtual void Update()
        {
        }
        public virtual void FixedUpdate()
        {
        }
        public virtual Vector2 GetMoveVector()
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Looks the component up on the player, since this ScriptableObject has no GameObject of
        /// its own.
        /// </summary>
        public T GetComponent<T>() where T : Component => Player.GetComponentNoAlloc<T>();
    }
}
