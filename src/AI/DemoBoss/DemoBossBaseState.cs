/*
 * Shared attack logic for the demo boss phases. Each phase fills PotentialAtk with AttackWrapper
 * entries, and SelectAttackFromList picks one at random by weight from those that are off cooldown
 * and usable. Two clocks gate the choice: a global NextAttack that spaces all attacks by
 * AttackInterval, and a per-entry NextAttack that enforces each attack's own cooldown. Attack
 * advances both clocks and starts the attack on the player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using InputSystem.Keybinds;

namespace AI.DemoBoss
{
    public class DemoBossBaseState : BossAIState
    {
        private Boss1AttackAssignment _assignment;
        /// <summary>
        /// Looked up on first read and cached; it is looked up again whenever the cached reference
        /// is missing or destroyed.
        /// </summary>
        public Boss1AttackAssignment Assignment
        {
            get
            {
                if (!_assignment)
                {
                    _assignment = GetComponent<Boss1AttackAssignment>();
                }
                return _assignment;
            }
        }
        /// <summary>
        /// Attack indices by position, from Punch at 0 to Unknown3 at 8. Phases cast these values
        /// to int for AttackWrapper.Index.
        /// </summary>
        protected enum DemoBossAttack
        {
            Punch,
            Drill,
            Slam,
            Whirlpool,
            Laser,
            Unknown1,
            Explosion,
            Unknown2,
            Unknown3
        }
        /// <summary>
        /// A time in Time.timeSinceLevelLoad seconds; no attack is chosen before it.
        /// </summary>
        protected float NextAttack;

        public float AttackInterval = 6f;
        [Serializable]
        protected class AttackWrapper
        {
            public int Index;
            public float Weight;
            public float Cooldown;
            public float NextAttack;
            public bool DontSetGlobalCooldown;
            public Action OnSelect;
            public Func<bool> CheckFunc;
            /// <summary>
            /// An entry without a CheckFunc is always usable.
            /// </summary>
            public bool IsUsable
            {
                get
                {
                    return CheckFunc == null || CheckFunc();
                }
            }
        }

        protected float GetDelay(AttackWrapper atk)
        {
            return atk.Cooldown;
        }
        [SerializeField]
        protected List<AttackWrapper> PotentialAtk = new List<AttackWrapper>();
        private List<AttackWrapper> TempAtk = new List<AttackWrapper>();
        protected void SelectAttackFromList()
        {
            if (NextAttack < Time.timeSinceLevelLoad)
            {
                // TempAtk is a reused field, so it is cleared before the ready entries are
                // collected.
                TempAtk.Clear();
                foreach (var atk in PotentialAtk)
                {
                    if (atk.NextAttack < Time.timeSinceLevelLoad && atk.IsUsable)
                    {
                        TempAtk.Add(atk);
                    }
                }

                float totalWeight = 0f;
                foreach (var atk in TempAtk)
                {
                    totalWeight += atk.Weight;
                }

                // Walks the ready entries, summing weights, and picks the first whose running
                // total passes the roll. For example, ready weights 12, 10 and 100 total 122; a
                // roll of 15 skips the first entry (12 is not above 15) and picks the second (22
                // is). With nothing ready the total is 0, so no attack starts and the global clock
                // is not advanced, and the next call tries again.
                float random = Random.Range(0f, totalWeight);
                float sum = 0f;
                foreach (var atk in TempAtk)
                {
                    if (sum + atk.Weight > random)
                    {
                        Attack(atk);
                        break;
                    }

                    sum += atk.Weight;
                }

            }
        }
        protected void Attack(AttackWrapper atk)
        {
            // The attack mode is set before BeginAttack. OnSelect runs after the entry's cooldown
            // is set but before the attack begins.
            Player.SetAttackMode(atk.Index);
            atk.NextAttack = Time.timeSinceLevelLoad + atk.Cooldown;
            if (atk.OnSelect != null)
            {
                atk.OnSelect();
            }
            // Entries flagged DontSetGlobalCooldown leave the global clock alone, so another
            // attack may follow without waiting for AttackInterval.
            if (!atk.DontSetGlobalCooldown)
            {
                NextAttack = Time.timeSinceLevelLoad + AttackInterval;
            }
            Player.Attacker.BeginAttack(Player.Attacker.LightAttack);
        }

    }
}
