/*
 * Drives the fire boss room frame by frame through the GameTest helpers (Load, Step, Hold, Log)
 * and checks its fight from the outside. Enter loads the room at a chosen conversation stage,
 * finds the one enemy and the one player among the PlayerControllers, and hooks the hero's damage
 * event so each hit is stored with the boss's attack at that moment and the boss-to-hero distance.
 * Run steps frames while logging every new attack the boss starts, so the tests can assert on the
 * phase held by the boss's state machine, the attack names and times, and the hits. The settings
 * tests write GlobalConfig.FilePath before Enter and delete it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AI.Boss1;
using Configuration;
using Dialogue.Scripts.FireBoss;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The fire Guardian's fight, built by Play's Boss1Room.
    /// </summary>
    public class Boss1Tests : GameTest
    {
        private PlayerController _boss;
        private PlayerController _hero;
        /// <summary>
        /// Filled by Run: one entry each time the boss's current attack name changes to a non-null
        /// value, with seconds since the level loaded and the boss's position then.
        /// </summary>
        private readonly List<(string Name, float Time, Vector3 At)> _attacks = new List<(string, float, Vector3)>();
        /// <summary>
        /// Filled by the damage handler that Enter hooks up; Distance is measured between the boss
        /// and the hero at the moment of the hit.
        /// </summary>
        private readonly List<(DamageInfo Info, string BossAttack, float Distance)> _hits = new List<(DamageInfo, string, float)>();

        /// <summary>
        /// Loads the room with the conversation seen (1) or not (-1) and records what the boss
        /// starts and what hits the player.
        /// </summary>
        private void Enter(int convo)
        {
            QuestManager.SetQuestStage("MQ_FIREBOSS_CONVO", convo);
            Load(GameLevels.Boss1Room);
            // One frame runs after loading before the search, and Single throws unless there is
            // exactly one enemy and exactly one player.
            Step();
            var all = UnityEngine.Object.FindObjectsOfType<PlayerController>();
            _boss = all.Single(p => p.Team == Team.Enemy);
            _hero = all.Single(p => p.IsPlayer);
            _hero.Health.NoDeath = true;
            // The lambda reads the _boss field each time it fires, so a boss looked up again after
            // a reload is the one used for the name and distance.
            _hero.Health.OnDamageTaken += info => _hits.Add((info, AttackName(),
                Vector2.Distance(_boss.transform.position, _hero.transform.position)));
        }

        /// <summary>
        /// A missing or destroyed current attack reads as null, which Run treats as the boss being
        /// idle.
        /// </summary>
        private string AttackName() => _boss.Attacker.CurrentAttack ? _boss.Attacker.CurrentAttack.AttackName : null;

        /// <summary>
        /// Casts the boss's input to BossInputController, which throws if it is any other kind, and
        /// gives the state machine's current state object for Assert.IsType.
        /// </summary>
        private object State => ((BossInputController)_boss.Input).Machine.Current;

        private Boss1AttackAssignment Assignment => _boss.GetComponent<Boss1AttackAssignment>();

        /// <summary>
        /// Runs frames until the condition holds (true) or the seconds run out (false), noting
        /// each attack the boss starts, when and where.
        /// </summary>
        private bool Run(float seconds, Func<bool> until = null)
        {
            // Seeded with the attack already running, so an attack in progress when Run starts is
            // not logged again; the same name is logged again only after a null gap or a different
            // attack in between.
            string last = AttackName();
            // 60 frames per second of game time: Run(1.6f) steps 96 frames and Run(25) steps 1500.
            for (int i = 0; i < seconds * 60; i++)
            {
                if (until != null && until())
                    return true;
                Step();
                var now = AttackName();
                if (now != null && now != last)
                    _attacks.Add((now, Time.timeSinceLevelLoad, _boss.transform.position));
                last = now;
            }
            // Checked once more after the last frame, so a condition met by the final step still
            // counts; without a condition Run always returns false.
            return until != null && until();
        }

        private void Confirm(int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                // Each confirmation holds Return for one frame and then lets 20 frames pass before
                // the next.
                Hold(1, KeyCode.Return);
                Step(20);
            }
        }

        [Fact]
        public void FirstVisitTalksAndWaitsUntilHitThenFightsToMusic()
        {
            Enter(-1);
            // Two seconds without a hit: the talk is showing, the boss is still in phase 0 at the
            // origin and its music hasn't started.
            Step(120);
            Assert.IsType<FireBossDialogue>(DialogueManager.Instance.Active);
            Assert.IsType<Boss1Phase0>(State);
            Assert.Equal(Vector3.zero, _boss.transform.position);
            Assert.False(Assignment.Music.isPlaying);

            // No frame is stepped here, so a single point of damage moves the boss into phase 1
            // and starts the music within the TakeDamage call.
            _boss.Health.TakeDamage(new DamageInfo { BaseAmount = 1 });
            Assert.IsType<Boss1Phase1>(State);
            Assert.True(Assignment.Music.isPlaying);

            // A visit after the conversation was heard starts fighting at once.
            QuestManager.SetQuestStage("MQ_FIREBOSS_CONVO", 1);
            Load(GameLevels.Boss1Room);
            Step(2);
            // The old boss belongs to the unloaded room, so it is looked up again; _hero is left
            // pointing at the old one.
            _boss = UnityEngine.Object.FindObjectsOfType<PlayerController>().Single(p => p.Team == Team.Enemy);
            Assert.IsType<Boss1Phase1>(State);
            Assert.True(Assignment.Music.isPlaying);
            Assert.Null(DialogueManager.Instance.Active);
        }

        [Theory]
        [InlineData(false, "Part of me hoped", "Of course I can speak")]
        [InlineData(true, "Of course I can speak", "Part of me hoped")]
        public void ConversationAnswersLeadToDifferentLines(bool second, string said, string notSaid)
        {
            Enter(-1);
            // 240 frames (4 s) pass before the first confirmation.
            Step(240);
            Confirm();
            if (second)
                Hold(1, KeyCode.S);
            Confirm(12);

            Assert.Contains(Log, l => l.Contains(said));
            Assert.DoesNotContain(Log, l => l.Contains(notSaid));
            Assert.Contains(Log, l => l.Contains("let me rest for a moment"));
            Assert.Null(DialogueManager.Instance.Active);
            Assert.Equal(1, QuestManager.GetQuestStage("MQ_FIREBOSS_CONVO"));
            // Finishing the conversation sets the stage to 1 but still leaves the boss in phase 0;
            // only the hit in the first test starts the fight.
            Assert.IsType<Boss1Phase0>(State);
        }

        [Fact]
        public void Phase1KicksAndLungesThenAddsTheRingAfter12Seconds()
        {
            Enter(1);
            Run(25);

            Assert.All(_attacks, a => Assert.Contains(a.Name, new[] { "Boss1Kick", "Boss1LungeKick", "Boss1Ring" }));
            Assert.Contains(_attacks, a => a.Name == "Boss1Kick");
            Assert.Contains(_attacks, a => a.Name == "Boss1LungeKick");
            // Times are seconds since the room loaded, so the first ring comes at least 12 s into
            // the level.
            Assert.True(_attacks.First(a => a.Name == "Boss1Ring").Time >= 12);

            // Just under two thirds of base health is enough for phase 2 after two frames.
            _boss.Health.CurrentHealth = _boss.Health.BaseHealth * 2 / 3 - 1;
            Step(2);
            Assert.IsType<Boss1Phase2>(State);
        }

        [Fact]
        public void Phase2IsStunnedThenAttacksFromTheWalls()
        {
            Enter(1);
            // 199 health moves the boss from phase 1 straight to a stunned phase 2 in one frame;
            // the stun is over within 96 more frames.
            _boss.Health.CurrentHealth = 199;
            Step();
            Assert.IsType<Boss1Phase2>(State);
            Assert.True(_boss.Anim.Stunned);
            Run(1.6f);
            Assert.False(_boss.Anim.Stunned);

            Run(30);
            // Measured from the room's load, which already includes the frames of the stun above.
            Assert.True(_attacks.First().Time >= 3);
            Assert.All(_attacks, a => Assert.Contains(a.Name, new[] { "Boss1Trailblazer", "Boss1Cutter" }));
            Assert.Contains(_attacks, a => a.Name == "Boss1Trailblazer");
            Assert.Contains(_attacks, a => a.Name == "Boss1Cutter");
            // Each starts with the boss's sprite (half size 1.5 x 2) near a wall (inner half size 20 x 12).
            Assert.All(_attacks, a => Assert.True(Mathf.Max(Mathf.Abs(a.At.x) + 1.5f - 20, Mathf.Abs(a.At.y) + 2 - 12) > -2.5f, a.ToString()));

            _boss.Health.CurrentHealth = 99;
            Step(2);
            Assert.IsType<Boss1Phase3>(State);
        }

        [Fact]
        public void Phase3SlamsSwoopsAndCallsTheFirestorm()
        {
            Enter(1);
            // 99 health skips phase 2 and reaches phase 3 within two frames.
            _boss.Health.CurrentHealth = 99;
            Step(2);
            Assert.IsType<Boss1Phase3>(State);
            // Neither collider is active on entering phase 3; the phase 3 one is switched on
            // later, during the 40 s run.
            Assert.False(Assignment.Phase3Collider.activeSelf);
            Assert.False(Assignment.Phase1Collider.activeSelf);

            Run(40);

            Assert.True(Assignment.Phase3Collider.activeSelf);
            // Distinct and alphabetical order make this say that exactly these three attacks
            // occur, each at least once.
            Assert.Equal(new[] { "Boss1Firestorm", "Boss1Slam", "Boss1Swoop" }, _attacks.Select(a => a.Name).Distinct().OrderBy(n => n));
            Assert.Contains(_hits, h => h.Info.Type == DamageType.Fire);
        }

        [Fact]
        public void KickHitsThePlayerWithFireAndCompletes()
        {
            Enter(1);
            // Run stops on the first frame with a hit and returns true; 20 s with no hit fails the
            // test.
            Assert.True(Run(20, () => _hits.Any()));

            Assert.Equal("Boss1Kick", _hits[0].BossAttack);
            Assert.Equal(DamageType.Fire, _hits[0].Info.Type);
            Assert.Equal(3, _hits[0].Info.BaseAmount);
            Assert.True(Run(2, () => AttackName() == null));
            // After the kick finishes within 2 s, only its one hit has been recorded.
            Assert.Single(_hits);
        }

        [Fact]
        public void LungeKickStartsFromItsIdealSevenUnits()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GlobalConfig.FilePath));
            File.WriteAllText(GlobalConfig.FilePath, "Boss1.Phase1.AttackInterval = 0.25\n");
            Enter(1);
            // The file is deleted right after Enter, so the test relies on the interval having
            // been read while the room loaded.
            File.Delete(GlobalConfig.FilePath);
            // A unit from the boss's sprite: it backs off to the lunge kick's 7 units first.
            _hero.transform.position += Vector3.up;
            Assert.True(Run(30, () => AttackName() == "Boss1LungeKick"));

            var sprite = _boss.Anim.Anim.GetComponent<Renderer>().bounds;
            // The gap from the hero to the nearest point of the sprite's bounds must be 7 units,
            // give or take 0.5.
            Assert.InRange(Vector3.Distance(sprite.ClosestPoint(_hero.transform.position), _hero.transform.position), 6.5f, 7.5f);
        }

        [Fact]
        public void CutterProjectilesHitThePlayerFromAfar()
        {
            Enter(1);
            // No frame is stepped, so phase 2 is reached during the run, and its cutter
            // projectiles land from more than 8 units away.
            _boss.Health.CurrentHealth = 199;
            Assert.True(Run(30, () => _hits.Any()));

            Assert.Equal(DamageType.Fire, _hits[0].Info.Type);
            Assert.True(_hits[0].Distance > 8);
            Assert.Contains(_attacks, a => a.Name == "Boss1Cutter");
        }

        [Fact]
        public void SwoopFromTheCornerWhereThePlayerStandsHitsThem()
        {
            // With the conversation unseen the boss stays in phase 0, where the first test shows
            // it standing still at the origin, so the swoops here are only the ones forced below.
            Enter(-1);
            _hero.transform.position = Assignment.SwoopSWOrigin.position;
            // At most 8 forced swoops, each given up to 4 s to end, and after each one the boss
            // must be back at the origin.
            for (int i = 0; i < 8 && !_hits.Any(); i++)
            {
                _boss.SetAttackMode((int)Boss1AttackAssignment.AttackIndex.Swoop);
                _boss.Attacker.BeginAttack(_boss.Attacker.LightAttack);
                Assert.True(Run(4, () => AttackName() == null));
                Assert.Equal(Vector3.zero, _boss.transform.position);
            }

            Assert.Equal("Boss1Swoop", _hits[0].BossAttack);
            Assert.Equal(DamageType.Fire, _hits[0].Info.Type);
        }

        [Fact]
        public void SettingsFileTunesTheIntervalAndDamage()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GlobalConfig.FilePath));
            File.WriteAllText(GlobalConfig.FilePath, "Boss1.Phase1.AttackInterval = 0.25\nBoss1.Attacks.Kick.Damage = 20\n");
            try
            {
                Enter(1);
                Assert.True(Run(20, () => _hits.Any()));
                // An interval of 0.25 s makes the first attack begin before one second of level
                // time.
                Assert.True(_attacks[0].Time < 1, _attacks[0].ToString());
                Assert.Equal("Boss1Kick", _hits[0].BossAttack);
                Assert.Equal(20, _hits[0].Info.BaseAmount);
            }
            finally
            {
                File.Delete(GlobalConfig.FilePath);
            }
        }

        [Fact]
        public void BossDiesAtZeroHealthAndTheLevelIsWon()
        {
            Enter(1);
            Run(3);
            // 300 water damage is dealt at once; the boss's position two frames later must not
            // change over the next 4 s, and no attack may still be running.
            _boss.Health.TakeDamage(new DamageInfo { BaseAmount = 300, Type = DamageType.Water });
            Step(2);
            var at = _boss.transform.position;
            Run(4);

            Assert.False(_boss.Alive);
            Assert.Contains("Boss1 died", Log);
            Assert.Contains("Victory!", Log);
            Assert.Equal(1, QuestManager.GetQuestStage("BOSS1_VICTORY"));
            Assert.Null(AttackName());
            Assert.Equal(at, _boss.transform.position);
        }
    }
}
