using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dialogue;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Floaty's conversations in the hub, driven with the keyboard as a player would.
    /// </summary>
    public class DialogueTests : GameTest
    {
        public DialogueTests()
        {
            // Quest progress is kept for the whole run, so each test starts from none.
            ((Dictionary<string, int>)typeof(QuestManager).GetField("Stages", BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null)).Clear();
        }

        protected static PlayerController Player => PlayerManager.GetAllPlayers().First();

        protected static DialogueUIManager Window => DialogueUIManager.Instance;

        /// <summary>
        /// Loads the hub, walks up to Floaty and talks to him.
        /// </summary>
        protected void TalkToFloaty()
        {
            if (SceneManager.GetActiveScene().name != nameof(GameLevels.HubLevel))
                Load(GameLevels.HubLevel);
            Step(5);
            Hold(30, KeyCode.W);
            Hold(1, KeyCode.E);
        }

        /// <summary>
        /// Confirms through the text; at each choice of more than one response moves down
        /// picks[n] times first. Returns when the dialogue ends or leaves text (for an exercise).
        /// </summary>
        protected void Converse(params int[] picks)
        {
            int choice = 0;
            for (int i = 0; i < 2000 && DialogueManager.Instance.Active; i++)
            {
                Step(2);
                if (Window.ResponseWindow.activeInHierarchy)
                {
                    int shown = Window.ResponseButtons.Count(b => b.gameObject.activeSelf);
                    for (int k = 0; shown > 1 && k < picks[choice]; k++)
                    {
                        Hold(1, KeyCode.S);
                        Step(1);
                    }
                    if (shown > 1)
                        choice++;
                    Hold(1, KeyCode.Return);
                }
                else if (Window.TextWindow.activeInHierarchy)
                    Hold(1, KeyCode.Return);
                else if (choice == picks.Length && !Window.gameObject.activeInHierarchy)
                    return;
            }
        }

        private bool Said(string text) => Log.Any(l => l.Contains(text));

        [Theory]
        [InlineData(0, "PL_ADVENTUROUS", "Ha!  A bit cocky, are we?")]
        [InlineData(1, "PL_COWARDLY", "I am far too weak now to stand a chance against them.")]
        public void FirstTalkAsksPersonalityAndFreezesPlayersUntilTheEnd(int pick, string key, string reply)
        {
            TalkToFloaty();
            Assert.True(DialogueManager.Instance.Active is Dialogue.Scripts.Floaty.GameStartFloatyDialogue);
            var y = Player.transform.position.y;
            Hold(20, KeyCode.W);
            Assert.Equal(y, Player.transform.position.y);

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
        public void DefeatBringsTheTotemHintAndCanRepeatTheTutorialOffer()
        {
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
            QuestManager.SetQuestStage("MQ_GAMESTART", 10);
            QuestManager.SetQuestStage(personality, 10);
            QuestManager.SetQuestStage("BOSS0_VICTORY", 1);
            QuestManager.SetQuestStage("BOSS0_DEFEAT", defeats);
            TalkToFloaty();
            Converse(0);
            Assert.True(Said(line));
            Assert.Equal(1, QuestManager.GetQuestStage("FLOATY_GIVEN_BOSS0_VICTORY_SPEECH"));

            Log.Clear();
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
            foreach (var boss in new[] { "BOSS0", "BOSS1", "BOSS2" })
                QuestManager.SetQuestStage(boss + "_VICTORY", 1);
            TalkToFloaty();
            Converse(pick);
            Assert.True(Said("Thanks for playing the demo!"));
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.False(DialogueManager.Instance.Active);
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
    }
}
