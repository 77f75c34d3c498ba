/*
 * Drives the nature Guardian's fight frame by frame and checks how its attacks cycle, what they
 * hit and how much damage they do, when minions spawn, and how victory is reached. Each test first
 * writes its tuning lines to the settings file and loads the room through Start, and then steps
 * the engine. The Assignment, Boss and Player0 lookups search the loaded scene, so they only work
 * once Start has run. Every hit player 0 takes after loading is collected in _hits, and Dispose
 * deletes the settings file so that no tuning carries over into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AI.Boss1;
using Configuration;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The nature Guardian's fight in Boss2Room: the boss stands at (0, 6), player 0 at (0, -4)
    /// right on the inner root InnerRoot2. Tuning goes through the settings file, removed after
    /// each test.
    /// </summary>
    public class Boss2Tests : GameTest, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this list always starts empty and holds
        /// only the hits from the running test.
        /// </summary>
        private readonly List<DamageInfo> _hits = new List<DamageInfo>();

        /// <summary>
        /// xUnit calls this after each test. It deletes the settings file so that the next test
        /// begins from default tuning.
        /// </summary>
        public void Dispose()
        {
            File.Delete(GlobalConfig.FilePath);
        }

        private static void Config(params string[] lines)
        {
            // File.WriteAllLines throws if the folder does not exist, so the folder is created
            // first. If no lines are passed, an empty settings file is written.
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.WriteAllLines(GlobalConfig.FilePath, lines);
        }

        /// <summary>
        /// Each flag turns off one phase-1 attack, so a test can leave only the attack it is
        /// checking.
        /// </summary>
        private const string NoRootSlam = "Boss2.Phase1.RootSlamEnabled = false";
        private const string NoBoulderRain = "Boss2.Phase1.BoulderRainEnabled = false";
        private const string NoGust = "Boss2.Phase1.GustEnabled = false";

        /// <summary>
        /// The scene is searched again on every access, so this returns null until a room has been
        /// loaded.
        /// </summary>
        private static Boss2AttackAssignment Assignment => UnityEngine.Object.FindObjectOfType<Boss2AttackAssignment>();
        private static PlayerController Boss => Assignment.Player;
        private static PlayerController Player0 => PlayerManager.GetAllPlayers().First();
        /// <summary>
        /// Every enemy of the player team except the boss counts as a minion, so spawned minions
        /// are included however they were created.
        /// </summary>
        private static List<PlayerController> Minions => PlayerManager.GetEnemiesOf(Team.Player).Where(c => c != Boss).ToList();

        /// <summary>Loads the room and records every hit player 0 takes.</summary>
        private void Start(params string[] config)
        {
            // The settings are written before the room loads, so they are already in place when
            // its objects start.
            Config(config);
            Load(GameLevels.Boss2Room);
            // The first step runs before the subscription, so nothing that happens on the loading
            // frame is recorded in _hits.
            Step();
            Player0.Health.OnDamageTaken += _hits.Add;
        }

        private static PlayerController Spawn(string minion, Vector3 at)
        {
            // If the name has no prefab under this folder, Instantiate is given null and throws.
            var prefab = Resources.Load<GameObject>("Prefabs/Bosses/Boss2Minions/" + minion);
            return UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<PlayerController>();
        }

        private static void Hurt(PlayerController who, float amount)
        {
            // A negative amount heals the target. The minion test uses -20 this way.
            who.Health.TakeDamage(new DamageInfo { BaseAmount = amount, Type = DamageType.Physical });
        }

        private static void StepUntil(Func<bool> done, float seconds)
        {
            // The loop steps at most seconds × 60 frames and stops early once the condition holds.
            // For example, 1.5 s allows up to 90 frames. The assert then fails if the condition
            // was never met.
            for (int i = 0; i < seconds * 60 && !done(); i++)
                Step();
            Assert.True(done(), "not reached in " + seconds + " s");
        }

        /// <summary>
        /// Unity's bool conversion makes this null both when there is no attack and when the attack
        /// object has been destroyed.
        /// </summary>
        private static string CurrentAttack => Boss.Attacker.CurrentAttack ? Boss.Attacker.CurrentAttack.AttackName : null;

        [Fact]
        public void Phase1CyclesItsAttacksWithTheirCooldowns()
        {
            // Both looped attacks last 1 s, and the rain's cooldown is shortened to 0.5 s, so it
            // can be told apart from the 2 s default.
            Start("Boss2.Attacks.BoulderRain.LoopTime = 1", "Boss2.Attacks.Gust.LoopTime = 1", "Boss2.Phase1.BoulderRainCooldown = 0.5");
            var started = new List<(string name, float at)>();
            var ended = new List<float>();
            string last = null;
            // The loop stops after five attack starts, or after 60 s of level time so that a
            // stalled cycle cannot run forever.
            while (started.Count < 5 && Time.timeSinceLevelLoad < 60)
            {
                Step();
                // Only changes are recorded: a new attack name stores its start time, and a change
                // to null stores the end time of the attack before it.
                if (CurrentAttack != last)
                {
                    if (CurrentAttack != null)
                        started.Add((CurrentAttack, Time.timeSinceLevelLoad));
                    else
                        ended.Add(Time.timeSinceLevelLoad);
                    last = CurrentAttack;
                }
            }
            // Root slam comes back between the other attacks: Slam, Rain, Slam, Gust, Slam.
            Assert.Equal(new[] { "Boss2RootSlam", "Boss2BoulderRain", "Boss2RootSlam", "Boss2Gust", "Boss2RootSlam" }, started.Select(s => s.name));
            // Each cooldown counts from the end of the attack: 2 s by default, 0.5 s after the rain.
            Assert.Equal(2, started[1].at - ended[0], 1);
            // The gap after ended[1], which is the end of the rain, is the shortened 0.5 s. The
            // gaps after the slams stay at 2 s.
            Assert.Equal(0.5f, started[2].at - ended[1], 1);
            Assert.Equal(2, started[3].at - ended[2], 1);
        }

        [Fact]
        public void RootSlamRootsHitPlayersPassHurtboxHitsToTheBossAndRetract()
        {
            // Only the root slam is left active.
            Start(NoBoulderRain, NoGust);
            var inner = Assignment.InnerRoots.Single(r => r.name == "InnerRoot2");
            StepUntil(() => _hits.Count > 0, 5);
            Assert.True(Assignment.OuterRoots.All(r => r.gameObject.activeSelf) && inner.gameObject.activeSelf);
            Assert.Equal(DamageType.Holy, _hits[0].Type);
            // The base of 10 is scaled by the player's defense multiplier and compared to 3
            // decimal places.
            Assert.Equal(10 * Player0.PlayerAssignment.DefenseMultiplier, _hits[0].Amount, 3);

            // The player's fire bolt hits the root's hurtbox: the damage goes to the boss.
            StepUntil(() => inner.HurtCollider.gameObject.activeInHierarchy, 1);
            // The bolt is placed right on the inner root, so it meets the hurtbox on the next
            // steps.
            var bolt = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Projectiles/FireProjectile"), inner.transform.position, Quaternion.identity);
            bolt.GetComponent<Projectile>().Setup(Player0.Attacker, 15, 5, DamageType.Fire, true);
            Step(2);
            // The boss starts at 300 health, as the victory test's 300 damage and the healer
            // test's 250 show, so any drop proves the hit was passed on to it.
            Assert.True(Boss.Health.CurrentHealth < 300);

            StepUntil(() => CurrentAttack == null, 5);
            Assert.True(Assignment.Roots.All(r => !r.gameObject.activeSelf));
            // The roots hit player 0 only once in the whole slam.
            Assert.Single(_hits);
        }

        [Fact]
        public void BoulderRainDropsBouldersAcrossTheBoundsOntoPlayers()
        {
            Start(NoRootSlam, NoGust, "Boss2.Attacks.BoulderRain.SpawnChance = 100");
            StepUntil(() => UnityEngine.Object.FindObjectsOfType<Projectile>().Length > 0, 2);
            var wave = UnityEngine.Object.FindObjectsOfType<Projectile>();
            // The 13 boulders sit 2 units apart across the bounds: i = 0 gives x = -13, and i = 12
            // gives x = 11.
            Assert.Equal(Enumerable.Range(0, 13).Select(i => -13f + 2 * i), wave.Select(p => p.transform.position.x).OrderBy(x => x));
            StepUntil(() => _hits.Count > 0, 1);
            Assert.Equal(DamageType.Holy, _hits[0].Type);
            // They fall through the arena and break on the south wall.
            StepUntil(() => wave.All(p => !p), 1);
        }

        [Fact]
        public void GustPushesPlayersAwayLessWhenTheyBlockWithStamina()
        {
            Start(NoRootSlam, NoBoulderRain);
            StepUntil(() => CurrentAttack == "Boss2Gust", 1);
            // The first second of the gust is skipped, so the next second is measured at a steady
            // push of 2.5 units.
            Step(60);
            float y = Player0.transform.position.y;
            Step(60);
            float pushed = y - Player0.transform.position.y;
            Assert.Equal(2.5f, pushed, 1);

            // With C held down to block, the same second of gust moves the player only 0.5 units,
            // and endurance is spent.
            Hold(1, KeyCode.C);
            float endurance = Player0.EnduranceComponent.CurrentEndurance;
            y = Player0.transform.position.y;
            Step(60);
            Assert.Equal(0.5f, y - Player0.transform.position.y, 1);
            Assert.True(Player0.EnduranceComponent.CurrentEndurance < endurance);
        }

        [Fact]
        public void OnlyBelowTwoThirdsHealthRootsSpawnMinionsUpToTheCap()
        {
            // With a spawn chance of 100, any root that is allowed to spawn will spawn. The cap is
            // set to 3.
            Start(NoBoulderRain, NoGust, "Boss2.Attacks.RootSlam.MinionSpawnChance = 100", "Boss2.Properties.MaxMinions = 3");
            StepUntil(() => CurrentAttack == "Boss2RootSlam", 1);
            StepUntil(() => CurrentAttack == null, 8);
            // At full health, a complete slam leaves no minions.
            Assert.Empty(Minions);

            // Hurt below 2/3, then healed back above it: the roots stop spawning again.
            Hurt(Boss, 110);
            Step();
            Hurt(Boss, -20);
            StepUntil(() => CurrentAttack == "Boss2RootSlam", 3);
            StepUntil(() => CurrentAttack == null, 8);
            Assert.Empty(Minions);

            Hurt(Boss, 20);
            StepUntil(() => CurrentAttack == "Boss2RootSlam", 3);
            StepUntil(() => CurrentAttack == null, 8);
            // The boss counts as an NPC: spawning stops once it and 3 minions stand.
            Assert.Equal(3, Minions.Count);
        }

        [Fact]
        public void BelowTwoThirdsHealthTheGustSpawnsMinionsAtTheWorldSpawns()
        {
            Start(NoRootSlam, NoBoulderRain, "Boss2.Attacks.Gust.MinionSpawnChance = 100");
            Hurt(Boss, 110);
            StepUntil(() => Minions.Count > 0, 3);
            // Both sides are sorted by x and then by y, so the order of spawning does not matter.
            // However, there must be one minion on each world spawn.
            Assert.Equal(Assignment.WorldMinionSpawns.Select(t => (Vector2)t.position).OrderBy(p => p.x).ThenBy(p => p.y),
                Minions.Select(m => (Vector2)m.transform.position).OrderBy(p => p.x).ThenBy(p => p.y));
        }

        [Fact]
        public void BloodMinionBitesItsTargetEveryFiveSeconds()
        {
            Start(NoRootSlam, NoBoulderRain, NoGust);
            // The minion is placed 3 units to the left of player 0.
            Spawn("Blood", new Vector3(-3, -4));
            // 290 frames is about 4.83 s, which is before the first bite. The bite must then land
            // within the next second.
            Step(290);
            Assert.Empty(_hits);
            StepUntil(() => _hits.Count == 1, 1);
            Assert.Equal(DamageType.Holy, _hits[0].Type);
            // Another 240 frames (4 s) pass without a second bite, and it must come within 1.5 s
            // after that.
            Step(240);
            Assert.Single(_hits);
            StepUntil(() => _hits.Count == 2, 1.5f);
        }

        [Fact]
        public void CarrotRunsAtAPlayerAndExplodesForHoly()
        {
            Start(NoRootSlam, NoBoulderRain, NoGust);
            var carrot = Spawn("ExplodingCarrot", new Vector3(-3, -4));
            // The carrot destroys itself within 6 s, after running to the player.
            StepUntil(() => !carrot, 6);
            Assert.Single(_hits);
            Assert.Equal(DamageType.Holy, _hits[0].Type);
            // The explosion's base of 5 is scaled by the player's defense multiplier.
            Assert.Equal(5 * Player0.PlayerAssignment.DefenseMultiplier, _hits[0].Amount, 3);
        }

        [Fact]
        public void CarrotKilledBeforeItTouchesExplodesAndVanishes()
        {
            Start(NoRootSlam, NoBoulderRain, NoGust);
            // The carrot is spawned 0.9 units from the player and killed at once with 10 damage.
            // Its explosion still hits the player exactly once.
            var carrot = Spawn("ExplodingCarrot", new Vector3(-0.9f, -4));
            Hurt(carrot, 10);
            Assert.False(carrot.Alive);
            StepUntil(() => !carrot, 1.5f);
            Assert.Single(_hits);
        }

        [Fact]
        public void HealerHealsTheHurtBossByFiveEveryTenSeconds()
        {
            Start(NoRootSlam, NoBoulderRain, NoGust);
            // 300 - 50 leaves the boss at 250.
            Hurt(Boss, 50);
            Spawn("Healer", new Vector3(-4, 2));
            // After 595 frames (about 9.92 s) there is no heal yet. By 605 frames the heal of 5
            // has landed, and 600 frames later a second heal brings the boss to 260.
            Step(595);
            Assert.Equal(250, Boss.Health.CurrentHealth);
            Step(10);
            Assert.Equal(255, Boss.Health.CurrentHealth);
            Step(600);
            Assert.Equal(260, Boss.Health.CurrentHealth);

            // With the boss gone the healer has no one to heal, and goes on quietly.
            UnityEngine.Object.Destroy(Boss.gameObject);
            Step(600);
            // Log holds the lines the engine wrote during the test. An exception while there is no
            // boss would show up here.
            Assert.DoesNotContain(Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void OnionFightsWithTheFireGuardiansMoves()
        {
            Start(NoRootSlam, NoBoulderRain, NoGust);
            var onion = Spawn("Onion", new Vector3(-3, -4));
            // The onion runs the same BossInputController state machine as the fire Guardian,
            // starting in its phase 1.
            var machine = ((BossInputController)onion.Input).Machine;
            Assert.IsType<Boss1Phase1>(machine.Current);
            StepUntil(() => _hits.Count > 0, 10);
            Assert.Equal(DamageType.Fire, _hits[0].Type);
            Assert.Equal(onion.Attacker, _hits[0].Inflictor);

            // 20 damage is enough to move the onion's machine into phase 2 on the next step.
            Hurt(onion, 20);
            Step();
            Assert.IsType<Boss1Phase2>(machine.Current);
        }

        [Fact]
        public void BossDiesAtZeroHealthAndTheLevelEndsInVictory()
        {
            Start(NoBoulderRain, NoGust);
            // The test waits until the slam's roots are out, so death is seen to withdraw them.
            StepUntil(() => Assignment.InnerRoots[0].gameObject.activeSelf, 3);
            // Exactly 300 damage takes the boss from full health to zero.
            Hurt(Boss, 300);
            Step();
            Assert.False(Boss.Alive);
            Assert.Null(CurrentAttack);
            Assert.True(Assignment.Roots.All(r => !r.gameObject.activeSelf));
            Assert.Equal(1, QuestManager.GetQuestStage("BOSS2_VICTORY"));
            // For 4 s after death, no attack starts and player 0 takes no hits.
            Step(4 * 60);
            Assert.Null(CurrentAttack);
            Assert.Empty(_hits);
        }
    }
}
