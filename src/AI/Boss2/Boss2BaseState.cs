/*
 * Runs boss two's attacks in a fixed round-robin order. Enter rebuilds the attack list and lets a
 * subclass fill it through SetupAttacks. Each Update first checks ShouldTransition. Otherwise,
 * when the boss is idle and the level clock has passed NextAttack, it fires the next entry in the
 * list. While an attack is playing, it keeps moving NextAttack forward instead.
 */
using Configuration;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AI.Boss2
{
    public class Boss2BaseState : BossAIState
    {
        
        public float NextAttack = 0f;        
        [Serializable]
        public class AttackWrapper
        {
            public Boss2AttackAssignment.AttackIndex Attack;
            public Func<bool> IsActiveFunc;
            public Func<float> CooldownValue;

            public int Index
            {
                get { return (int)Attack; }
                set { Attack = (Boss2AttackAssignment.AttackIndex)value; }
            }

            /// <summary>
            /// An entry without an IsActiveFunc always counts as active.
            /// </summary>
            public virtual bool Active => IsActiveFunc == null || IsActiveFunc();

            /// <summary>
            /// Without a CooldownValue the cooldown falls back to 2 seconds.
            /// </summary>
            public float Cooldown => CooldownValue != null ? CooldownValue() : 2f;
        }

        public List<AttackWrapper> Attacks;
        public int NextAttackIndex = 0;
        [SerializeField] private AttackWrapper _lastAttack;

        private Boss2AttackAssignment _assign;
        public Boss2AttackAssignment Assignment => _assign ? _assign : (_assign = Player.GetComponent<Boss2AttackAssignment>());

        public virtual bool ShouldSpawnMinions => false;
        public virtual void SetupAttacks()
        {
        }
        public override void Enter()
        {
            Attacks = new List<AttackWrapper>();
            SetupAttacks();
        }

        public virtual bool ShouldTransition => false;
        public virtual void Transition()
        {

        }
        protected void Attack(AttackWrapper atk)
        {
            Player.SetAttackMode(atk.Index);
            Player.Attacker.BeginAttack(Player.Attacker.LightAttack);
        }
        public void SelectAttack()
        {
            if (Attacks.Count > 0)
            {
                _lastAttack = Attacks[NextAttackIndex];
                // The index wraps. With 4 entries, index 3 goes back to 0.
                NextAttackIndex = (NextAttackIndex + 1) % Attacks.Count;
                // An inactive entry still uses up its turn. Nothing fires this frame, and the next
                // entry is tried on a later frame.
                if (_lastAttack.Active)
                {
                    Attack(_lastAttack);
                }
            }
        }

        public override void Update()
        {
            if (ShouldTransition)
            {
                ScreenShake.AddScreenShake(4f, 1f, 2f);
                Transition();
                return;
            }

            if (!Attacking)
            {
                
                if (Time.timeSinceLevelLoad > NextAttack)
                {
                    SelectAttack();
                    
                }
            }
            else
            {
                // This is rewritten on every attacking frame, so the cooldown counts from the end
                // of the attack. If a 2-second attack ends at t=10, the next attack comes after
                // t=12.
                NextAttack = Time.timeSinceLevelLoad + _lastAttack.Cooldown;
            }
        }
    }
}
