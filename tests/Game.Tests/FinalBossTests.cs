/*
 * Drives the final room and its boss, Floaty, through scenes loaded by GameTest, checking both
 * GAMEEND outcomes, the boss phases, each attack and the FLOATY_DEATH ending. Talk and Advance
 * press Return through GAMEEND. Quiet ends it at once so one attack can be started by hand with
 * Begin and stepped with StepWhile. Fight builds on Quiet by putting the boss machine in
 * Boss3Phase1 with an undying player. Phase tests lower health with Hurt and read the machine's
 * current state through State, and Attacks records which attack types run over a span of frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI;
using AI.Boss3;
using Attacks.Boss3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The final room through Play's builder: GAMEEND both ways, Floaty's phases and attacks,
    /// FLOATY_DEATH.
    /// </summary>
    public class FinalBossTests : GameTest
    {
        /// <summary>
        /// Each accessor reads the scene afresh. State casts Floaty's input to BossInputController,
        /// so it throws while another input drives him.
        /// </summary>
        private static PlayerController Floaty => FinalCutsceneReferences.Instance.Floaty;
        private static Boss3AttackAssignment Assignment => Floaty.GetComponent<Boss3AttackAssignment>();
        private static PlayerController Player => PlayerManager.GetAllPlayers().First();
        private static BossAIState State => ((BossInputController)Floaty.Input).Machine.Current;

        /// <summary>
        /// Presses Return every 10 frames until the condition holds.
        /// </summary>
        private static void Advance(Func<bool> until, int presses = 60)
        {
            // Runs up to presses rounds of one Return frame and nine idle frames, which is 600
            // frames by default. The final assert fails the test if until() never held.
            for (int i = 0; i < presses && !until(); i++)
            {
                Hold(1, KeyCode.Return);
                Step(9);
            }
            Assert.True(until());
        }

        /// <summary>
        /// Talks GAMEEND through to its last choice, then picks refuse (the first) or allow.
        /// </summary>
        private void Talk(bool allow)
        {
            Load(GameLevels.FinalBossRoom);
            Step();
            // The second option being logged means GAMEEND's last choice is on screen with the
            // first option selected, so one S moves to allow.
            Advance(() => Log.Any(l => l.StartsWith("[Dialogue] 2) Okay")));
            if (allow)
                Hold(1, KeyCode.S);
            Hold(1, KeyCode.Return);
        }

        /// <summary>
        /// Ends GAMEEND at once, leaving Floaty idle, for driving one attack by hand.
        /// </summary>
        private static void Quiet()
        {
            Load(GameLevels.FinalBossRoom);
            Step();
            DialogueManager.Instance.FinishDialogue();
            // Attuned to Water the player takes each hit at its base amount.
            Hold(1, KeyCode.X);
        }

        private static void Begin(Boss3AttackAssignment.AttackIndex index)
        {
            // The mode is set before BeginAttack. Tests such as the root slam one cast
            // CurrentAttack straight to the type the index names right afterwards.
            Floaty.SetAttackMode((int)index);
            Floaty.Attacker.BeginAttack(Floaty.Attacker.LightAttack);
        }

        private static void StepWhile(Func<bool> cond, int max)
        {
            // Stops at the first frame where cond() is false or after max frames. It never
            // asserts, so callers check the outcome.
            for (int i = 0; i < max && cond(); i++)
                Step();
        }

        /// <summary>
        /// Floaty turned hostile as GAMEEND's refusal does it, with an undying player.
        /// </summary>
        private static void Fight()
        {
            Quiet();
            Player.Health.NoDeath = true;
            ((BossInputController)Floaty.Input).Machine.SetState<Boss3Phase1>();
            // One frame lets the new phase act; the phase 1 test finds the whirlpool already
            // running after it.
            Step();
        }

        /// <summary>
        /// The attacks Floaty starts over the frames (Floaty staying on the board).
        /// </summary>
        private static HashSet<Type> Attacks(int frames)
        {
            // A set keeps each attack type once however many frames it runs, and a NaN x position
            // fails the test at once.
            var seen = new HashSet<Type>();
            for (int i = 0; i < frames; i++)
            {
                Step();
                if (Floaty.Attacker.CurrentAttack)
                    seen.Add(Floaty.Attacker.CurrentAttack.GetType());
                Assert.False(float.IsNaN(Floaty.transform.position.x));
            }
            return seen;
        }

        private static void Hurt(float toHealth)
        {
            // Aims for the given health by dealing the gap between it and current health, then
            // steps three frames before the caller reads the resulting state.
            Floaty.Health.TakeDamage(new DamageInfo { BaseAmount = Floaty.Health.CurrentHealth - toHealth });
            Step(3);
        }

        [Fact]
        public void WhirlpoolHomesOnTheNearestPlayerAndPullsHim()
        {
            Quiet();
            // The player stands away from Floaty, and the whirlpool is still there after the
            // summoning attack has ended.
            Player.transform.position = new Vector3(6, -2);
            Begin(Boss3AttackAssignment.AttackIndex.Whirlpool);
            StepWhile(() => Floaty.Attacker.CurrentAttack, 200);
            var pool = Assignment.CurrWhirlpool;
            Assert.True(pool);
            // It steers away from its owner, so it only sets off once he has moved.
            Floaty.transform.position = new Vector3(-3, 2);
            var start = pool.transform.position;
            var before = Player.transform.position;
            Step(30);
            // After 30 frames the pool is nearer the player's old position and the player is
            // nearer the pool's start, so it both moves toward him and pulls him.
            Assert.True(Vector3.Distance(pool.transform.position, before) < Vector3.Distance(start, before));
            Assert.True(Vector3.Distance(Player.transform.position, start) < Vector3.Distance(before, start));

            // 8 a second of contact, whatever the frame time when it was spawned.
            float health = Player.Health.CurrentHealth;
            // Putting the player onto the pool every frame for 60 frames must cost 8 health, equal
            // after rounding to one decimal.
            for (int i = 0; i < 60; i++)
            {
                Player.transform.position = pool.transform.position;
                Step();
            }
            Assert.Equal(8f, health - Player.Health.CurrentHealth, 1);
        }

        [Fact]
        public void InterruptedAttacksLeaveNoRootsMinionsOrWhirlpoolAndEndTheirRecovery()
        {
            Quiet();
            // Each attack is cut off 10 frames in. After 300 more frames, no projectile, no
            // non-player controller other than Floaty, and no cooldown may remain.
            foreach (var index in new[] { Boss3AttackAssignment.AttackIndex.RootSlam, Boss3AttackAssignment.AttackIndex.MinionSpawn,
                Boss3AttackAssignment.AttackIndex.Whirlpool, Boss3AttackAssignment.AttackIndex.Hadouken })
            {
                Begin(index);
                Step(10);
                Floaty.Attacker.Interrupt();
            }
            Step(300);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Projectile>());
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PlayerController>(), p => p != Floaty && !p.IsPlayer);
            Assert.False(Floaty.Anim.CoolingDown);
        }
        [Fact]
        public void GameEndRefusedTurnsFloatyHostileWithBossMusic()
        {
            Talk(allow: false);
            // Refusal ends the talk with Floaty's last line, the portal sound, boss music in place
            // of hub music, phase 1 opening on the whirlpool, and the player free to move.
            Advance(() => !DialogueManager.Instance.Active);
            var refs = FinalCutsceneReferences.Instance;
            Assert.Contains("[Dialogue] I'm sorry...  But it must be done.", Log);
            Assert.True(refs.PortalBoom.isPlaying);
            Assert.False(refs.HubMusic.isPlaying);
            Assert.True(refs.BossMusic.isPlaying);
            Assert.IsType<Boss3Phase1>(State);
            Assert.IsType<Boss3Whirlpool>(Floaty.Attacker.CurrentAttack);
            Assert.False(Player.Input.ShouldFreeze);
        }

        [Fact]
        public void GameEndAllowedLetsFloatyLeaveAndLoadsTheEndgameScreen()
        {
            Talk(allow: true);
            Advance(() => Log.Contains("[Dialogue] Thank you."));
            Hold(1, KeyCode.Return);
            // The object is held locally because a destroyed Unity object compares false, so the
            // loop waits up to 300 frames for this one to go.
            var floaty = Floaty;
            StepWhile(() => floaty, 300);
            Assert.Equal(nameof(GameLevels.FinalBossRoom), SceneManager.GetActiveScene().name);
            // With Floaty gone, the overlay is fully opaque while the room is still loaded. The
            // endgame scene then arrives within 1200 frames, and two frames later the overlay is
            // clear.
            Assert.Equal(1f, OverlayController.GetCurrentOverlayColor().a, 2);
            StepWhile(() => SceneManager.GetActiveScene().name != nameof(GameLevels.EndgameScreen), 1200);
            Step(2);
            Assert.Equal(nameof(GameLevels.EndgameScreen), SceneManager.GetActiveScene().name);
            Assert.Equal(0f, OverlayController.GetCurrentOverlayColor().a);
        }

        [Fact]
        public void Phase1OpensWithTheWhirlpoolThenSlicesAndPumps()
        {
            Fight();
            // Phase 1 uses animator phase 0. Over 1800 frames its attack set is exactly whirlpool,
            // slice and hydropump, with a whirlpool still out at the end.
            Assert.Equal(0, Floaty.GetComponent<AnimatorPhaseAssignment>().Phase);
            Assert.IsType<Boss3Whirlpool>(Floaty.Attacker.CurrentAttack);
            var seen = Attacks(1800);
            Assert.True(Assignment.CurrWhirlpool);
            Assert.Equal(new[] { typeof(Boss3Whirlpool), typeof(Boss3Slice), typeof(Boss3Hydropump) }.ToHashSet(), seen);
        }

        [Fact]
        public void Phase2Below70PercentDropsTheWhirlpoolForRootsAndMinions()
        {
            Fight();
            StepWhile(() => !Assignment.CurrWhirlpool, 200);
            var pool = Assignment.CurrWhirlpool;
            // Health 141 keeps phase 1 and 139 moves to phase 2, so the boundary lies between
            // them. The change destroys the whirlpool and sets animator phase 1.
            Hurt(141);
            Assert.IsType<Boss3Phase1>(State);
            Hurt(139);
            Assert.IsType<Boss3Phase2>(State);
            Assert.False(pool);
            Assert.Equal(1, Floaty.GetComponent<AnimatorPhaseAssignment>().Phase);
            var seen = Attacks(1500);
            Assert.Equal(new[] { typeof(Boss3RootSlam), typeof(Boss3MinionSpawn) }.ToHashSet(), seen);
        }

        [Fact]
        public void Phase3Below40PercentBlazesAndThrowsFireFromTheEdges()
        {
            Fight();
            // A single hurt down to 79 goes straight to phase 3, with animator phase 2.
            Hurt(79);
            Assert.IsType<Boss3Phase3>(State);
            Assert.Equal(2, Floaty.GetComponent<AnimatorPhaseAssignment>().Phase);
            var seen = Attacks(3000);
            Assert.Equal(new[] { typeof(Boss3Trailblazer), typeof(Boss3Hadouken) }.ToHashSet(), seen);
        }

        [Fact]
        public void Phase3AttacksAtOnceFromWithinTwoUnitsOfTheEdge()
        {
            Fight();
            Hurt(79);
            // Held 1.5 units below the north edge, which both edge attacks count as in range.
            for (int i = 0; i < 180 && !Floaty.Attacker.CurrentAttack; i++)
            {
                // The position is reset every frame, with z equal to y, until an attack starts or
                // 180 frames pass.
                Floaty.transform.position = new Vector3(0, 6.5f, 6.5f);
                Step();
            }
            Assert.IsType<Boss3Hadouken>(Floaty.Attacker.CurrentAttack);
        }

        [Fact]
        public void WeakPhaseBelow10PercentSlapsOnlyWhenAnEnemyIsNear()
        {
            Fight();
            Hurt(19);
            Assert.IsType<Boss3WeakPhase>(State);
            Assert.Equal(2f, Floaty.MoveSpeed);
            // At health 19 the weak phase slows Floaty to speed 2. At 26 units apart no attack
            // runs in 600 frames, while at 3 units apart only the slap runs and it hurts the
            // player.
            Floaty.transform.position = new Vector3(-13, 0);
            Player.transform.position = new Vector3(13, 0);
            Assert.Empty(Attacks(600));
            Player.transform.position = Floaty.transform.position + new Vector3(3, 0);
            Assert.Equal(new[] { typeof(Boss3WeakSlap) }.ToHashSet(), Attacks(600));
            Assert.True(Player.Health.CurrentHealth < 100);
        }

        [Fact]
        public void HydropumpBeamBurnsThePlayerItAimedAt()
        {
            Quiet();
            Player.transform.position = new Vector3(8, -4);
            Begin(Boss3AttackAssignment.AttackIndex.Hydropump);
            // After 115 frames the beam has not yet hit, so all the damage comes later in the
            // attack.
            Step(115);
            Assert.Equal(100, Player.Health.CurrentHealth);
            // The range from 84 to 87 leaves room either side of the 15 damage that the beam's
            // rate and length give.
            StepWhile(() => Floaty.Attacker.CurrentAttack, 200);
            // 10 a second for the 1.5 s beam.
            Assert.InRange(Player.Health.CurrentHealth, 84, 87);
        }

        [Fact]
        public void HadoukenFireballsReachThePlayer()
        {
            Quiet();
            Player.transform.position = new Vector3(6, 2);
            Begin(Boss3AttackAssignment.AttackIndex.Hadouken);
            StepWhile(() => Floaty.Attacker.CurrentAttack, 200);
            Assert.False(Floaty.Attacker.CurrentAttack);
            // Each fireball costs 3, so one, two or three hits are accepted.
            Assert.Contains(Player.Health.CurrentHealth, new[] { 97f, 94f, 91f });
        }

        [Fact]
        public void RootsRiseUnderThePlayersAndMinionsJoinFloatysTeam()
        {
            Quiet();
            Begin(Boss3AttackAssignment.AttackIndex.RootSlam);
            var slam = (Boss3RootSlam)Floaty.Attacker.CurrentAttack;
            // At 2 × 60 + 15 = 135 frames, one root stands at the player's x and y and has cost
            // him 4 health. It is gone once the attack ends.
            Step(2 * 60 + 15);
            Assert.Equal(96, Player.Health.CurrentHealth);
            var root = Assert.Single(slam.SpawnedRoots);
            Assert.Equal((Vector2)Player.transform.position, (Vector2)root.transform.position);
            StepWhile(() => Floaty.Attacker.CurrentAttack, 200);
            Assert.False(root);

            Begin(Boss3AttackAssignment.AttackIndex.MinionSpawn);
            StepWhile(() => Floaty.Attacker.CurrentAttack, 300);
            // Minions are the PlayerControllers that are neither Floaty nor players. Four spawn,
            // all on the Enemy team.
            var minions = UnityEngine.Object.FindObjectsOfType<PlayerController>().Where(p => p != Floaty && !p.IsPlayer).ToList();
            Assert.Equal(4, minions.Count);
            Assert.All(minions, m => Assert.Equal(Team.Enemy, m.Team));
        }

        [Fact]
        public void SliceVanishesThenLungesThroughThePlayer()
        {
            Quiet();
            Player.transform.position = new Vector3(5, 2);
            Begin(Boss3AttackAssignment.AttackIndex.Slice);
            var sprite = Floaty.Anim.Anim;
            // Twenty frames in, Floaty's sprite is invisible and its collider off. By the end he
            // has passed the player at x 5, dealt 5 damage and become visible again.
            Step(20);
            Assert.Equal(0f, sprite.GetComponent<SpriteRenderer>().color.a);
            Assert.False(sprite.GetComponent<CapsuleCollider2D>().enabled);
            StepWhile(() => Floaty.Attacker.CurrentAttack, 200);
            Assert.Equal(95, Player.Health.CurrentHealth);
            Assert.True(Floaty.transform.position.x > 5);
            Assert.Equal(1f, sprite.GetComponent<SpriteRenderer>().color.a);
        }

        [Fact]
        public void FloatyDeathSaysFarewellLeavesTheCorpseAndOpensThePortalToTheCredits()
        {
            Fight();
            var sprite = Floaty.Anim.Anim;
            // A 1000-point hit kills Floaty and starts FloatyDeathDialogue within the same call,
            // before any frame is stepped.
            Floaty.Health.TakeDamage(new DamageInfo { BaseAmount = 1000 });
            Assert.IsType<Dialogue.Scripts.Floaty.FloatyDeathDialogue>(DialogueManager.Instance.Active);
            var refs = FinalCutsceneReferences.Instance;
            var portalTrack = refs.Portal.GetComponent<CameraTrackTarget>();
            Advance(() => Log.Contains("[Dialogue] Farewell..."));
            Assert.DoesNotContain(Player.GetComponent<CameraTrackTarget>(), CameraTrackTarget.Targets);
            Advance(() => !DialogueManager.Instance.Active);
            // Floaty's controller is gone, but his sprite stays with Dead set.
            Assert.False(refs.Floaty);
            Assert.True(sprite);
            Assert.True(sprite.GetBool("Dead"));
            Assert.Equal(1, QuestManager.GetQuestStage("FLOATY_VICTORY"));
            Assert.True(refs.Portal.isPlaying);
            Assert.Contains(portalTrack, CameraTrackTarget.Targets);
            Assert.Contains(Player.GetComponent<CameraTrackTarget>(), CameraTrackTarget.Targets);

            // Standing two units below the portal, one frame of E loads the endgame screen by the
            // next frame.
            Player.transform.position = refs.Portal.transform.position - new Vector3(0, 2);
            Step();
            Hold(1, KeyCode.E);
            Step();
            Assert.Equal(nameof(GameLevels.EndgameScreen), SceneManager.GetActiveScene().name);
        }
    }
}
