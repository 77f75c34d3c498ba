/*
 * Builds characters directly from the player prefab, without loading a level, and tests the combat
 * pieces one by one. Damage and healing go through an Attacker, and death is checked along with
 * the NoDeath guard. Endurance spending is checked together with its regeneration and lockout, and
 * a heavy attack is run through the engine loop.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Characters built from the player prefab: damage, death, healing, endurance, and an attack
    /// run by the engine loop.
    /// </summary>
    public class CombatTests : GameTest
    {
        private static PlayerController Character(Vector3 at, DamageType element)
        {
            var pc = Object.Instantiate(Resources.Load<GameObject>(Play.Levels.PlayerPrefab), at, Quaternion.identity)
                .GetComponent<PlayerController>();
            // Earth deals x1 and Water takes x1, so the amounts below are unscaled.
            pc.PlayerAssignment.SetMagicType(element, false);
            return pc;
        }

        [Fact]
        public void DamageThroughTheAttackerHurtsKillsAndHeals()
        {
            // The attacker stands 5 units to the left of the victim, which is placed at the
            // origin.
            var attacker = Character(new Vector3(-5, 0), DamageType.Holy).Attacker;
            var victim = Character(Vector3.zero, DamageType.Water);
            var taken = new List<DamageInfo>();
            int deaths = 0;
            victim.Health.OnDamageTaken += taken.Add;
            victim.Health.Death.OnDeath += () => deaths++;

            // 100 - 30 leaves 70, and the amount passes through unscaled.
            attacker.DealDamage(new DamageInfo { BaseAmount = 30 }, victim.Health);
            Assert.Equal(70, victim.Health.CurrentHealth);
            Assert.Same(attacker, taken[0].Inflictor);
            Assert.Equal(30, taken[0].Amount);

            // A negative amount heals: 70 + 20 gives 90.
            attacker.DealDamage(new DamageInfo { BaseAmount = -20 }, victim.Health);
            Assert.Equal(90, victim.Health.CurrentHealth);

            // An attack is started first, so the test can check that death cancels it.
            victim.Attacker.BeginAttack(victim.Attacker.HeavyAttack);
            Assert.True(victim.Attacker.HasActiveAttack);
            attacker.DealDamage(new DamageInfo { BaseAmount = 200 }, victim.Health);
            // 200 damage kills the victim. Death fires once and clears the active attack.
            Assert.Equal((1, false, false), (deaths, victim.Health.IsAlive, victim.Attacker.HasActiveAttack));

            // With NoDeath set, the 200 damage leaves 1 health and the victim alive, and the death
            // count stays at 1.
            victim.Health.CurrentHealth = 50;
            victim.Health.NoDeath = true;
            attacker.DealDamage(new DamageInfo { BaseAmount = 200 }, victim.Health);
            Assert.Equal((1f, true, 1), (victim.Health.CurrentHealth, victim.Health.IsAlive, deaths));
            // The heal counts as one of the four damage events raised.
            Assert.Equal(4, taken.Count);
        }

        [Fact]
        public void EnduranceIsSpentRegeneratesAndLocksOutWhenShort()
        {
            var pc = Character(Vector3.zero, DamageType.Water);
            var endurance = pc.EnduranceComponent;
            // The later asserts imply that 8 endurance is left after spending 12, and that
            // RegenRate is what one second adds back.
            Assert.True(pc.TrySpendEndurance(12));
            Step(60);
            Assert.Equal(8 + endurance.RegenRate, endurance.CurrentEndurance, 1);
            // The failed attempt to spend 13 stops regeneration: a second later the value has not
            // changed.
            Assert.False(pc.TrySpendEndurance(13));
            Step(60);
            Assert.Equal(8 + endurance.RegenRate, endurance.CurrentEndurance, 1);
            // Even 1 is refused while the lockout lasts. It is allowed again after one more
            // second.
            Assert.False(pc.TrySpendEndurance(1));
            Step(60);
            Assert.True(pc.TrySpendEndurance(1));
            // Ten seconds of regeneration bring endurance back to its base value.
            Step(600);
            Assert.Equal(endurance.BaseEndurance, endurance.CurrentEndurance);
        }

        [Fact]
        public void SlashRunsFromBeginAttackToCompleteAttackThroughTheLoop()
        {
            var pc = Character(Vector3.zero, DamageType.Holy);
            // The target is placed 0.7 units away, inside the reach of the slash.
            var target = Character(new Vector3(0.7f, 0), DamageType.Water);
            pc.SetAttackMode(1);
            var slash = pc.Attacker.HeavyAttack;
            // A bare BaseAttack instance is refused and starts nothing.
            pc.Attacker.BeginAttack(ScriptableObject.CreateInstance<BaseAttack>());
            Assert.False(pc.Attacker.HasActiveAttack);

            pc.Attacker.BeginAttack(slash);
            Assert.True(slash.IsCurrentAttack);
            // After 10 frames, the slash is still running and has taken 5 health from the target.
            Step(10);
            Assert.True(slash.IsCurrentAttack);
            Assert.Equal(95, target.Health.CurrentHealth);
            // By frame 15 the attack has completed and the attacker is free again.
            Step(5);
            Assert.False(pc.Attacker.HasActiveAttack);

            // With only 3 endurance, the slash cannot begin.
            pc.Endurance = 3;
            pc.Attacker.BeginAttack(slash);
            Assert.False(pc.Attacker.HasActiveAttack);
        }
    }
}
