/*
 * Plays Floaty's hub conversations the way a player would, with keys pressed through GameTest's
 * Hold and Step, and judges them by quest stages, captured log lines, scene names and positions.
 * TalkToFloaty puts the first player in the hub and presses E beside Floaty. Converse then
 * confirms text and answers choices until the dialogue ends, and Said searches the Log the base
 * class fills. Tests set quest stages first, and these decide which branch Floaty opens with.
 * Quest stages are cleared both when a test instance is built and when it is disposed.
 */
using System;
using System.Linq;
using Dialogue;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Floaty's conversations in the hub, driven with the keyboard as a player would.
    /// </summary>
    public class DialogueTests : GameTest, IDisposable
    {
        /// <summary>
        /// Clearing at construction as well as at disposal means each test starts with no quest
        /// stages from whatever ran before it in the same process.
        /// </summary>
        public DialogueTests() => Dispose();

        /// <summary>
        /// Quest progress is kept for the whole run: each test starts from none and leaves none.
        /// </summary>
        public void Dispose()
        {
            QuestManager.Reset();
        }

        /// <summary>
        /// First throws when no player exists, so this is only valid once a scene with players has
        /// loaded.
        /// </summary>
        protected static PlayerController Player => PlayerManager.GetAllPlayers().First();

        protected static DialogueUIManager Window => DialogueUIManager.Instance;

        /// <summary>
        /// Loads the hub, walks up to Floaty and talks to him.
        /// </summary>
        protected void TalkToFloaty()
        {
            // The hub is loaded only when another scene is active. A few frames then let it start,
            // 30 frames of W walk the player up to Floaty, and one frame of E starts the talk.
            if (SceneManager.GetActiveScene().name != nameof(GameLevels.HubLevel))
                Load(GameLevels.HubLevel);
            Step(5);
            Hold(30, KeyCode.W);
            Hold(1, KeyCode.E);
        }

        /// <summary>
        /// Confirms through the text; at each choice of more than one response moves down
        /// picks[n] times first. Returns when the dialogue ends or until() holds.
        /// </summary>
        protected void Converse(Func<bool> until, params int[] picks)
        {
            // Index into picks. It moves on only at choices showing more than one response, so a
            // lone response is confirmed without using a pick. For example, Converse(1, 0) moves
            // down once at the first real choice and not at all at the second.
            int choice = 0;
            // Each pass spends two or three frames, and 3000 passes bound a conversation that
            // never ends. The dialogue ending or until() holding stops it sooner.
            for (int i = 0; i < 3000 && DialogueManager.Instance.Active && !until(); i++)
            {
                Step(2);
                if (Window.ResponseWindow.activeInHierarchy)
                {
                    int shown = Window.ResponseButtons.Count(b => b.gameObject.activeSelf);
                    // The shown > 1 test comes first, so picks is read only at real choices. Picks
                    // must hold an entry for each such choice reached, or the index throws.
                    for (int k = 0; shown > 1 && k < picks[choice]; k++)
                    {
                        Hold(1, KeyCode.S);
                        // A frame with S released after each press keeps the presses apart, so
                        // each one moves the selection.
                        Step(1);
                    }
                    if (shown > 1)
                        choice++;
                    Hold(1, KeyCode.Return);
                }
                else if (Window.TextWindow.activeInHierarchy)
                    Hold(1, KeyCode.Return);
            }
        }

        protected void Converse(params int[] picks) => Converse(() => false, picks);

        /// <summary>
        /// Matches a substring of any line logged since the test began, or since Log was last
        /// cleared.
        /// </summary>
        private bool Said(string text) => Log.Any(l => l.Contains(text));

        [Theory]
        [InlineData(0, "PL_ADVENTUROUS", "Ha!  A bit cocky, are we?")]
        [InlineData(1, "PL_COWARDLY", "I am far too weak now to stand a chance against them.")]
        public void FirstTalkAsksPersonalityAndFreezesPlayersUntilTheEnd(int pick, string key, string reply)
        {
            TalkToFloaty();
            Assert.True(DialogueManager.Instance.Active is Dialogue.Scripts.Floaty.GameStartFloatyDialogue);
            // Holding W for 20 frames during the talk must leave the player's height unchanged,
            // which shows the players are frozen.
            var y = Player.transform.position.y;
            Hold(20, KeyCode.W);
            Assert.Equal(y, Player.transform.position.y);

            // The first choice takes pick (0 for adventurous, 1 for cowardly in the data), and the
            // second takes its first response.
            Converse(pick, 0);

            Assert.False(DialogueManager.Instance.Active);
            Assert.Equal(10, QuestManager.GetQuestStage(key));
            Assert.Equal(10, QuestManager.GetQuestStage("MQ_GAMESTART"));
            Assert.True(Said(reply));
            Assert.True(Said("Good.  The Guardians are powerful"));
            Hold(20, KeyCode.W);
            Assert.True(Player.transform.position.y > y + 1);
        }

        [Fact]
        public void DefeatGivesTheTotemHintBeforeTheRetry()
        {
            // Stage 10 of MQ_GAMESTART is what the first talk leaves behind (see the first test).
            // A defeat stage of 0 with the timeout flag set leads to the totem hint, and
            // Converse(0) takes the first response.
            QuestManager.SetQuestStage("MQ_GAMESTART", 10);
            QuestManager.SetQuestStage("BOSS0_DEFEAT", 0);
            QuestManager.SetQuestStage("BOSS0_DIDTIMEOUT", 1);
            TalkToFloaty();
            Converse(0);
            Assert.True(Said("Perhaps you should take out that totem"));
            Assert.True(Said("chose: No. Let me give it another shot."));
            Assert.False(DialogueManager.Instance.Active);
        }

        [Theory]
        [InlineData("PL_ADVENTUROUS", 2, "your cockiness from our first conversation was ill deserved - it took you three attempts to defeat the first Guardian!")]
        [InlineData("PL_COWARDLY", -1, "your reservedness from our first conversation was unwarranted - you defeated the first Guardian on your first attempt!")]
        public void VictorySpeechCountsAttemptsOnce(string personality, int defeats, string line)
        {
            // The data pairs a defeat stage of 2 with the three-attempts line and -1 with the
            // first-attempt line, each spoken once the victory flag is set.
            QuestManager.SetQuestStage("MQ_GAMESTART", 10);
            QuestManager.SetQuestStage(personality, 10);
            QuestManager.SetQuestStage("BOSS0_VICTORY", 1);
            QuestManager.SetQuestStage("BOSS0_DEFEAT", defeats);
            TalkToFloaty();
            Converse(0);
            Assert.True(Said(line));
            Assert.Equal(1, QuestManager.GetQuestStage("FLOATY_GIVEN_BOSS0_VICTORY_SPEECH"));

            // Clearing Log lets Said see only the second talk. The player is still beside Floaty,
            // so one frame of E starts it again without walking.
            Log.Clear();
            Step();
            Hold(1, KeyCode.E);
            Converse(0);
            Assert.False(Said("You have beaten the first Guardian!"));
            Assert.True(Said("Is there anything you need before you go?"));
        }

        [Theory]
        [InlineData(0, nameof(GameLevels.HubLevel))]
        [InlineData(1, nameof(GameLevels.MainMenu))]
        public void FinalChoiceContinuesOrResetsToTheMenu(int pick, string scene)
        {
            QuestManager.SetQuestStage("MQ_GAMESTART", 10);
            // All three victory flags lead to the demo's closing talk, where pick 0 keeps the hub
            // and pick 1 returns to the main menu.
            foreach (var boss in new[] { "BOSS0", "BOSS1", "BOSS2" })
                QuestManager.SetQuestStage(boss + "_VICTORY", 1);
            TalkToFloaty();
            Converse(pick);
            Assert.True(Said("Thanks for playing the demo!"));
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.False(DialogueManager.Instance.Active);
        }

        [Fact]
        public void AHeldConfirmOnlyPicksTheTutorial()
        {
            TalkToFloaty();
            Converse(() => Said("2) No, could you show me?"), 0);
            Step(2);
            // Two frames let the window show, S moves to the second option, and then Return is
            // held for five frames. The held key must count as one confirm, not one per frame.
            Hold(1, KeyCode.S);
            Hold(5, KeyCode.Return);
            // A new press during the tutorial's fade, with the players unfrozen beside Floaty.
            Step(30);
            Hold(1, KeyCode.Return);
            Step(120);
            Assert.True(Said("chose: No, could you show me?"));
            Assert.True(Said("Movement is controlled with the <b>Left Stick</b>."));
            Assert.False(Said("Exception"));
        }

        [Fact]
        public void SecondDialogueIsRefusedAndAnUnknownIdThrows()
        {
            Load(GameLevels.HubLevel);
            Step(5);
            Assert.Throws<EntryPointNotFoundException>(() => DialogueManager.StartDialogue("NOBODY", Player));
            TalkToFloaty();
            Assert.Throws<InvalidOperationException>(() => DialogueManager.StartDialogue("GAMESTART", Player));
        }

        /// <summary>
        /// Talks on until Floaty shows the overlay of the next exercise.
        /// </summary>
        private void Lesson(string overlay)
        {
            // Counting the overlay lines already logged lets a repeated lesson, which logs the
            // same overlay text again, be told apart from its earlier showing.
            int seen = Log.Count(l => l.StartsWith("[Overlay] " + overlay));
            Converse(() => Log.Count(l => l.StartsWith("[Overlay] " + overlay)) > seen);
            Assert.False(Window.gameObject.activeInHierarchy);
        }

        private static PlayerController Guardian => UnityEngine.Object.FindObjectOfType<DemoBossAttackAssignment>().Player;

        /// <summary>
        /// Stabs upward at the Guardian (walking up to it first) while done() is false.
        /// </summary>
        private void StabGuardianUntil(Func<bool> done)
        {
            // At most 200 stabs. Each one closes to within 3 units below the Guardian, waits for
            // Endurance of at least 6, then holds W and then W+K, with 30 frames after.
            for (int i = 0; i < 200 && !done(); i++)
            {
                while (Guardian.transform.position.y - Player.transform.position.y > 3)
                    Hold(5, KeyCode.W);
                while (Player.Endurance < 6)
                    Step(5);
                Hold(2, KeyCode.W);
                Hold(2, KeyCode.W, KeyCode.K);
                Step(30);
            }
        }

        [Fact]
        public void TutorialTeachesEveryLessonWithRealInputs()
        {
            TalkToFloaty();
            // Picks 0 then 1 take the first response and then "No, could you show me?", which
            // starts the tutorial with Floaty moved to (100, 1).
            Converse(() => Log.Any(l => l.Contains("Movement is controlled")), 0, 1);
            Assert.Equal(1, QuestManager.GetQuestStage("TUTORIAL_ACTIVE"));
            Assert.Equal(new Vector3(100, 1), TutorialAssetComponent.Instance.Floaty.transform.position);

            Lesson("<b>Left Stick</b> to Move");
            var start = Player.transform.position;
            Hold(10, KeyCode.D);

            // The first drill is not dodged: the lesson repeats.
            Lesson("<b>Left Stick + LB</b> to Dash");
            // The failed drill puts the player back at start and selects Fire.
            Assert.Equal(start, Player.transform.position);
            Assert.Equal(DamageType.Fire, Player.PlayerAssignment.SelectedMagicType);
            Lesson("<b>Left Stick + LB</b> to Dash");
            Assert.True(Said("You didn't successfully evade!  Try again!"));
            Assert.True(Player.Health.CurrentHealth < Player.Health.BaseHealth);
            // After 65 frames, a three-frame D plus Space dash answers the repeated drill.
            Step(65);
            Hold(3, KeyCode.D, KeyCode.Space);

            Lesson("<b>Right Trigger</b> for Sword");
            Assert.Equal(Player.Health.BaseHealth, Player.Health.CurrentHealth);
            StabGuardianUntil(() => Player.PlayerAssignment.AmmoCount == Player.PlayerAssignment.MaxAmmo);

            Lesson("<b>Right Bumper + Left Stick/Right Stick</b> to <b>Cast Projectile</b>");
            for (int i = 0; i < 5; i++)
            {
                Hold(2, KeyCode.UpArrow, KeyCode.J);
                Step(20);
            }
            Assert.Equal(0, Player.PlayerAssignment.AmmoCount);

            Lesson("<b>X</b> for Fire");
            // The Fire lesson starts with Water selected, and Z answers it.
            Assert.Equal(DamageType.Water, Player.PlayerAssignment.SelectedMagicType);
            Hold(1, KeyCode.Z);

            Lesson("Fire increases <b>damage</b>");
            StabGuardianUntil(() => !Guardian.Health.IsAlive);

            Lesson("<b>Y</b> for Water");
            Hold(1, KeyCode.X);

            Lesson("Water increases <b>speed</b>");
            Hold(170, KeyCode.D);

            Lesson("<b>B</b> for Earth");
            Hold(1, KeyCode.C);
            // Two hundred frames after C, health is back at base.
            Step(200);
            Assert.Equal(Player.Health.BaseHealth, Player.Health.CurrentHealth);

            Lesson("<b>Fully recharge your stamina");
            // The stamina lesson begins with the player hurt and Endurance below 5.
            Assert.True(Player.Health.CurrentHealth < Player.Health.BaseHealth);
            Assert.True(Player.Endurance < 5);
            Hold(1, KeyCode.X);

            Converse(0);
            Assert.True(Said("You can pause the game at any time"));
            Assert.True(Said("The first Guardian is through the door to the north west."));
            // Only the first dash drill failed. The tutorial ends with its flag cleared, Floaty
            // back at (0, 1), no enemies of the players, no overlay manager and NoDeath off.
            Assert.Single(Log, l => l.Contains("didn't successfully"));
            Assert.Equal(0, QuestManager.GetQuestStage("TUTORIAL_ACTIVE"));
            Assert.Equal(10, QuestManager.GetQuestStage("MQ_GAMESTART"));
            Assert.Equal(new Vector3(0, 1), TutorialAssetComponent.Instance.Floaty.transform.position);
            Assert.Empty(PlayerManager.GetEnemiesOf(Team.Player));
            Assert.False(OverlayTextManager.Instance);
            Assert.False(Player.Health.NoDeath);
        }
    }
}
