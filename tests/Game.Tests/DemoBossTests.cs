/*
 * Tests the demo boss fight in the demo level, which the constructor loads fresh for each test
 * together with the boss and the single player. The boss's state machine is followed from the
 * shield pre-phase through phases 1 to 3, which are entered by setting the boss's health. Single
 * attacks are started directly through Begin and timed with Seconds. Fight lets the AI choose its
 * attacks and returns their types in the order they began. Interruption, missing particles,
 * retargeting, death, and a still tutorial copy are covered as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI;
using AI.DemoBoss;
using Attacks.Boss0;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DemoBossTests : GameTest
    {
        private readonly PlayerController Boss;
        private readonly PlayerController Player;

        /// <summary>
        /// xUnit calls the constructor once for each test, so every test starts from a newly loaded
        /// level.
        /// </summary>
        public DemoBossTests()
        {
            Load(GameLevels.DemoLevel);
            Step();
            Boss = GameObject.Find("DemoBoss").GetComponent<PlayerController>();
            // Single throws unless exactly one player is present.
            Player = PlayerManager.GetAllPlayers().Single();
        }

        private BossAIState State => ((BossInputController)Boss.Input).Machine.Current;

        /// <summary>
        /// Seconds are rounded to frames at 60 per second. For example, 1.1 s becomes 66 frames and
        /// 4.1 s becomes 246.
        /// </summary>
        private static void Seconds(float s) => Step(Mathf.RoundToInt(s * 60));

        private static void BreakShield()
        {
            GameObject.Find("Totem").GetComponent<HealthComponent>().TakeDamage(new DamageInfo { BaseAmount = 20 });
            Step();
        }

        /// <summary>
        /// Returns the expected health from 100 after one hit, scaled by the player's multiplier.
        /// For example, 10 damage with a 0.5 multiplier gives 95.
        /// </summary>
        private float HealthAfterHit(float damage) => 100 - damage * Player.Health.DamageTakenMultiplier;

        /// <summary>
        /// Runs the fight with the player kept beside the idle boss (and unable to die): the
        /// attacks begun, in order.
        /// </summary>
        private List<Type> Fight(float seconds)
        {
            Player.Health.NoDeath = true;
            var begun = new List<Type>();
            BaseAttack last = null;
            for (int f = 0; f < seconds * 60; f++)
            {
                // The player is moved 3 units below the boss only between attacks, so the attacks'
                // own pulls and aims are left alone.
                if (!Boss.Attacker.CurrentAttack)
                    Player.transform.position = Boss.transform.position + new Vector3(0, -3);
                Step();
                var attack = Boss.Attacker.CurrentAttack;
                // An attack is recorded when a new attack object appears. The same attack is
                // recorded again if it comes back after a frame with no attack.
                if (attack && attack != last)
                    begun.Add(attack.GetType());
                last = attack;
            }
            return begun;
        }

        private void Begin(int slot)
        {
            // The slot selects which light attack runs: 0 is the punch, 1 the drill, 3 the
            // whirlpool, and 4 the laser.
            Boss.SetAttackMode(slot);
            Boss.Attacker.BeginAttack(Boss.Attacker.LightAttack);
        }

        [Fact]
        public void PrePhaseShieldHoldsTillTheTotemFallsAndTimesOutAfterAMinute()
        {
            float regen = Player.EnduranceComponent.RegenRate;
            // While the shield holds, 10 fire damage does nothing and the boss stays at 300.
            Boss.Health.TakeDamage(new DamageInfo { BaseAmount = 10, Type = DamageType.Fire });
            Assert.Equal(300, Boss.Health.CurrentHealth);
            Assert.IsType<DemoBossPrePhase>(State);
            var start = Boss.transform.position;
            // After 59 s the boss has moved but has not yet attacked.
            Seconds(59);
            Assert.NotEqual(start, Boss.transform.position);
            Assert.Null(Boss.Attacker.CurrentAttack);

            // At about 60.1 s the timeout starts a punch with no windup float, sets the timeout
            // quest stage to 1, and cuts the player's regeneration to a tenth.
            Seconds(1.1f);
            var punch = Assert.IsType<Boss0Punch>(Boss.Attacker.CurrentAttack);
            Assert.Equal(0, punch.WindupFloatTime);
            Assert.Equal(1, QuestManager.GetQuestStage("BOSS0_DIDTIMEOUT"));
            Assert.Equal(regen / 10, Player.EnduranceComponent.RegenRate, 4);

            // Breaking the shield moves the boss to phase 1, resets the stage to -1, and shakes
            // the screen. The boss loses 1 health, and fire damage then lands in full: 299 - 10 =
            // 289.
            BreakShield();
            Assert.Contains("DemoBoss's shield is broken", Log);
            Assert.IsType<DemoBossPhase1>(State);
            Assert.Equal(-1, QuestManager.GetQuestStage("BOSS0_DIDTIMEOUT"));
            Assert.NotEqual(Vector3.zero, ScreenShake.Offset);
            Assert.Equal(299, Boss.Health.CurrentHealth);
            Boss.Health.TakeDamage(new DamageInfo { BaseAmount = 10, Type = DamageType.Fire });
            Assert.Equal(289, Boss.Health.CurrentHealth);
        }

        [Fact]
        public void PhaseOneAttacksInTurnFromItsPool()
        {
            BreakShield();
            var begun = Fight(30);
            Assert.True(begun.Count >= 3, string.Join(", ", begun));
            // Subset checks that every type begun comes from the phase-1 pool.
            Assert.Subset(new HashSet<Type> { typeof(Boss0Punch), typeof(Boss0Drill), typeof(Boss0Slam) }, begun.ToHashSet());
            Assert.True(Player.Health.CurrentHealth < 100);
        }

        [Fact]
        public void PhaseTwoBelowTwoThirdsStunsThenAttacksFromItsPool()
        {
            BreakShield();
            // 190 is below two thirds of 300 (200).
            Boss.Health.CurrentHealth = 190;
            Step();
            Assert.IsType<DemoBossPhase2>(State);
            Assert.True(Boss.Anim.Stunned);
            Seconds(1.1f);
            Assert.False(Boss.Anim.Stunned);
            var begun = Fight(30);
            Assert.True(begun.Count >= 3, string.Join(", ", begun));
            Assert.Subset(new HashSet<Type> { typeof(Boss0Whirlpool), typeof(Boss0Laser), typeof(Boss0Slam) }, begun.ToHashSet());
            Assert.True(Player.Health.CurrentHealth < 100);
        }

        [Fact]
        public void PhaseThreeBelowAThirdForcesTheExplosionOnEveryEnemy()
        {
            BreakShield();
            Boss.Health.CurrentHealth = 190;
            Step();
            // 90 is below one third (100).
            Boss.Health.CurrentHealth = 90;
            Step();
            Assert.IsType<DemoBossPhase3>(State);
            // The player is sent far into the corner, yet the explosion still reaches them.
            Player.transform.position = new Vector3(14, -8);
            Seconds(1.1f);
            var explosion = Assert.IsType<Boss0Explosion>(Boss.Attacker.CurrentAttack);
            Assert.True(Boss.GetComponent<DemoBossAttackAssignment>().ExplosionParticles.isPlaying);
            // At about 3.2 s into phase 3 the explosion has hit exactly once.
            Seconds(2.1f);
            Assert.Equal(HealthAfterHit(explosion.Damage), Player.Health.CurrentHealth, 3);
            Assert.True(Boss.GetComponent<DemoBossAttackAssignment>().ExplosionBoomParticles.isPlaying);
            Seconds(2.5f);
            Assert.Null(Boss.Attacker.CurrentAttack);
            // After the explosion the overlay has faded back to transparent, and the normal fight
            // goes on.
            Assert.Equal(0, OverlayController.GetCurrentOverlayColor().a, 3);
            Assert.NotEmpty(Fight(10));
        }

        [Fact]
        public void PunchHoversOverItsTargetAndStrikesItThenLandsBackInTheArena()
        {
            Player.transform.position = new Vector3(3, 8);
            Begin(0);
            var punch = (Boss0Punch)Boss.Attacker.CurrentAttack;
            // During the punch the boss is on the NoCollideWithWorld layer. It returns to layer 0
            // when the attack ends.
            Assert.Equal(LayerMask.NameToLayer("NoCollideWithWorld"), Boss.gameObject.layer);
            Seconds(1.1f);
            // After 1.1 s the boss hovers 4.5 units above the player.
            Assert.Equal(Player.transform.position.y + 4.5f, Boss.transform.position.y, 1);
            Seconds(0.5f);
            Assert.Equal(HealthAfterHit(punch.Damage), Player.Health.CurrentHealth, 3);
            Seconds(1);
            Assert.Null(Boss.Attacker.CurrentAttack);
            Assert.Equal(0, Boss.gameObject.layer);
            // Health is unchanged from the single hit, so the punch damaged the player only once.
            Assert.Equal(HealthAfterHit(punch.Damage), Player.Health.CurrentHealth, 3);
            Step(5);
            // Five frames later the boss is below y = 10, back in the arena.
            Assert.True(Boss.transform.position.y < 10, $"boss at {Boss.transform.position}");
        }

        [Fact]
        public void DrillRaisesATentacleWhereThePlayerStood()
        {
            Begin(1);
            var drill = (Boss0Drill)Boss.Attacker.CurrentAttack;
            // At 1.7 s a single tentacle rises where the player stands. It hits two frames later
            // and is destroyed when the drill ends 0.5 s after that.
            Seconds(1.7f);
            var tentacle = Assert.Single(drill.SpawnedTentacles);
            Assert.Equal(Player.transform.position, tentacle.transform.position);
            Step(2);
            Assert.Equal(HealthAfterHit(drill.Damage), Player.Health.CurrentHealth, 3);
            Seconds(0.5f);
            Assert.Null(Boss.Attacker.CurrentAttack);
            Assert.False(tentacle);
        }

        [Fact]
        public void WhirlpoolPullsThePlayerInThenGrinds()
        {
            Player.transform.position = new Vector3(-5, -2);
            Begin(3);
            var whirlpool = (Boss0Whirlpool)Boss.Attacker.CurrentAttack;
            Assert.True(Boss.GetComponent<DemoBossAttackAssignment>().WhirlpoolParticles.isPlaying);
            Seconds(1.2f);
            // After 1.2 s the player, who started at x = -5, has been pulled past -3.
            Assert.True(Player.transform.position.x > -3, "pulled toward the boss");
            Seconds(1.7f);
            Assert.Null(Boss.Attacker.CurrentAttack);
            // The expected grind is the damage multiplied by the punch loop time, scaled by the
            // player's multiplier. The measured loss must fall within ±5 % of it.
            float full = whirlpool.Damage * whirlpool.PunchLoopTime * Player.Health.DamageTakenMultiplier;
            Assert.InRange(100 - Player.Health.CurrentHealth, 0.95f * full, 1.05f * full);
            Assert.Equal(0, Boss.gameObject.layer);
        }

        [Fact]
        public void InterruptedPunchAndWhirlpoolGiveTheWorldBackAndRunNoLaterStep()
        {
            Begin(0);
            var punch = (Boss0Punch)Boss.Attacker.CurrentAttack;
            Seconds(0.5f);
            // Interrupting the punch at 0.5 s returns the boss to layer 0 at once and clears its
            // target.
            Boss.Attacker.Interrupt();
            Assert.Equal(0, Boss.gameObject.layer);
            Assert.Null(punch.Target);

            Begin(3);
            var whirlpool = (Boss0Whirlpool)Boss.Attacker.CurrentAttack;
            Seconds(0.5f);
            Boss.Attacker.Interrupt();
            // Three seconds after the whirlpool is interrupted, neither its punching nor its
            // cooldown has started.
            Seconds(3);
            Assert.Equal(0, Boss.gameObject.layer);
            Assert.False(whirlpool.Punching);
            Assert.False(Boss.Anim.CoolingDown);
        }

        [Fact]
        public void WhirlpoolWithoutParticlesStillGrindsAndEnds()
        {
            // With the particle system removed, the whirlpool must still deal damage and end
            // without an exception being logged.
            Boss.GetComponent<DemoBossAttackAssignment>().WhirlpoolParticles = null;
            Player.transform.position = new Vector3(-1, -1);
            Begin(3);
            Seconds(3);
            Assert.Null(Boss.Attacker.CurrentAttack);
            Assert.Equal(0, Boss.gameObject.layer);
            Assert.True(Player.Health.CurrentHealth < 100);
            Assert.DoesNotContain(Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void LaserBeamBurnsThePlayerItWasAimedAt()
        {
            Player.transform.position = new Vector3(-10, -6);
            Begin(4);
            var laser = (Boss0Laser)Boss.Attacker.CurrentAttack;
            Seconds(2.1f);
            Assert.True(laser.Laser.enabled);
            Assert.Equal("LaserMaterial", laser.Laser.sharedMaterial.name);
            Seconds(1.5f);
            Assert.False(laser.Laser.enabled);
            // As with the whirlpool, the expected burn is damage × laser time × multiplier, within
            // ±5 %.
            float full = laser.Damage * laser.LaserTime * Player.Health.DamageTakenMultiplier;
            Assert.InRange(100 - Player.Health.CurrentHealth, 0.95f * full, 1.05f * full);
            Seconds(0.5f);
            Assert.Null(Boss.Attacker.CurrentAttack);
        }

        [Fact]
        public void NextLaserPicksALivingEnemyOnceItsTargetDied()
        {
            // A second player with keyboard input gives the laser another living enemy to choose.
            var second = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(Play.Levels.PlayerPrefab), new Vector3(6, -4), Quaternion.identity);
            second.AddComponent<KeyboardInputComponent>();
            Begin(4);
            var laser = (Boss0Laser)Boss.Attacker.CurrentAttack;
            var first = laser.Target;
            Seconds(4.1f);
            Assert.Null(Boss.Attacker.CurrentAttack);
            // The first target is killed after the laser has ended.
            first.Health.TakeDamage(new DamageInfo { BaseAmount = 1000 });
            Begin(4);
            // Begin starts the same laser asset again, so the test reads the retargeting through
            // the earlier reference.
            Assert.True(laser.Target && laser.Target.Alive);
            Assert.NotEqual(first, laser.Target);
        }

        [Fact]
        public void BossDiesAtZeroHealthAndItsAIStops()
        {
            BreakShield();
            // After the shield is broken, 300 damage brings the boss from full health to zero.
            Boss.Health.TakeDamage(new DamageInfo { BaseAmount = 300 });
            Step();
            Assert.False(Boss.Alive);
            Assert.Contains("DemoBoss died", Log);
            Assert.Contains("Victory!", Log);
            Assert.Equal(1, QuestManager.GetQuestStage("BOSS0_VICTORY"));
            var at = Boss.transform.position;
            Seconds(4);
            Assert.Null(Boss.Attacker.CurrentAttack);
            // For 4 s after death, the boss neither attacks nor moves.
            Assert.Equal(at, Boss.transform.position);
        }

        [Fact]
        public void TutorialCopyStandsStillWithAPlainState()
        {
            // The template is created under an inactive parent, so its components do not start
            // before the tutorial flag is set. The copy is made at the scene root, so it does
            // start.
            var off = new GameObject("Off");
            off.SetActive(false);
            var template = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(Play.Levels.DemoBossPrefab), off.transform);
            template.GetComponent<DemoBossAttackAssignment>().isTutorial = true;
            // With the damage-type immortality turned off, 10 plain damage brings the copy from
            // 300 to 290.
            template.GetComponent<ImmortalUntilDamagedByType>().enabled = false;
            var copy = UnityEngine.Object.Instantiate(template);
            copy.transform.position = new Vector3(-10, 0);
            var state = ((BossInputController)copy.GetComponent<PlayerController>().Input).Machine.Current;
            // The state must be exactly BaseAIState's base type BossAIState, not one of the phase
            // subclasses.
            Assert.Equal(typeof(BossAIState), state.GetType());
            Seconds(5);
            Assert.Equal(new Vector3(-10, 0), copy.transform.position);
            var health = copy.GetComponent<HealthComponent>();
            health.TakeDamage(new DamageInfo { BaseAmount = 10 });
            Assert.Equal(290, health.CurrentHealth);
        }
    }
}
