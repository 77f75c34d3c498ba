/*
 * These tests load real levels or build small scenes with Play.Levels, then drive keyboard and pad
 * input frame by frame. They check scene changes, level-end banners, quest stages, overlay fades,
 * the camera, pooled sounds, UI selection and the credits. Dispose runs from the constructor as
 * well as after each test, so no pad connections or quest keys carry in from an earlier test or
 * out to a later one. BossLevel, Kill, Banner and Pad wrap steps that several tests repeat.
 */
using System.Linq;
using Conditions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;

namespace Game.Tests
{
    public class SceneFlowTests : GameTest, System.IDisposable
    {
        /// <summary>
        /// Cleaning up before the test starts guards against state left behind by tests in other
        /// classes.
        /// </summary>
        public SceneFlowTests() => Dispose();

        /// <summary>
        /// Pads and quest keys outlive the engine's reset: leave none behind.
        /// </summary>
        public void Dispose()
        {
            // Disconnects all four pad slots, from 0 to 3.
            for (int i = 0; i < 4; i++)
                GamePad.Connect((PlayerIndex)i, false);
            QuestManager.Reset();
        }

        /// <summary>
        /// A scene with only a camera, to build in.
        /// </summary>
        private static void Empty()
        {
            SceneManager.RegisterScene("Empty", () => Play.Levels.Camera());
            SceneManager.LoadScene("Empty");
        }

        private static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// First() throws when no player exists, so call this only once a scene with players has
        /// started.
        /// </summary>
        private static PlayerController Player => PlayerManager.GetAllPlayers().First();

        /// <summary>
        /// A boss level in small: one player, a boss from the player prefab, and the level end.
        /// </summary>
        private static PlayerController BossLevel(string questPrefix)
        {
            Play.Levels.Camera();
            Play.Levels.Players(new Vector3(0, -4));
            // The boss is a player-prefab instance at (3, -4), moved to the Enemy team.
            var boss = Object.Instantiate(Resources.Load<GameObject>(Play.Levels.PlayerPrefab), new Vector3(3, -4, 0), Quaternion.identity)
                .GetComponent<PlayerController>();
            boss.Team = Team.Enemy;
            // The level end watches this boss, and the quest stages it sets start with
            // questPrefix.
            Play.Levels.LevelEndUI(boss, questPrefix);
            // One frame lets the new objects start before the test acts.
            Step();
            return boss;
        }

        /// <summary>
        /// A base of 1000 damage is used as a certain kill.
        /// </summary>
        private static void Kill(PlayerController pc) => pc.Health.TakeDamage(new DamageInfo { BaseAmount = 1000 });

        /// <summary>
        /// Returns null when no image has that name, and throws if more than one does.
        /// </summary>
        private static Image Banner(string name) => Object.FindObjectsOfType<Image>().SingleOrDefault(i => i.name == name);

        /// <summary>
        /// Pad 0, through Play's pad command; a press lasts one frame, then one more passes.
        /// </summary>
        private static void Pad(string command)
        {
            Play.Program.Run("pad 0 " + command);
            Step();
        }

        [Fact]
        public void CheatsShowHelpLoadLevelsAndToggleImmortality()
        {
            Load(GameLevels.MainMenu);
            Step();
            Input.SetKey(KeyCode.RightShift, true);
            // Holding right shift with K and P brings up the cheat labels.
            Hold(1, KeyCode.K, KeyCode.P);
            Step();
            Assert.Contains(GUI.Labels, l => l.StartsWith("Cheats Enabled"));
            Assert.Contains("Players cannot die", GUI.Labels);
            // With right shift still held, 1 loads DemoLevel behind an overlay that starts almost
            // opaque and clears within 40 frames.
            Hold(1, KeyCode.Alpha1);
            Input.SetKey(KeyCode.RightShift, false);
            Step();
            Assert.Equal("DemoLevel", SceneManager.GetActiveScene().name);
            Assert.True(OverlayController.GetCurrentOverlayColor().a > 0.9f);
            Step(40);
            Assert.Equal(0f, OverlayController.GetCurrentOverlayColor().a);
            Assert.True(Player.Health.NoDeath);
            Input.SetKey(KeyCode.RightShift, true);
            // Right shift with P turns NoDeath off again.
            Hold(1, KeyCode.P);
            Input.SetKey(KeyCode.RightShift, false);
            Assert.False(Player.Health.NoDeath);
            Input.SetKey(KeyCode.LeftShift, true);
            // Left shift with H hides the labels.
            Hold(1, KeyCode.H);
            Input.SetKey(KeyCode.LeftShift, false);
            Step();
            Assert.Empty(GUI.Labels);
        }

        [Fact]
        public void BossDeathEndsTheLevelInVictoryWithTheBannerFadingInAndOut()
        {
            var boss = BossLevel("BOSS1_");
            Assert.Null(Banner("Victory"));
            Kill(boss);
            Step(30);
            // At 30 frames the banner is partway through fading in. It is fully shown by 90
            // frames, and three seconds later it is fading out.
            Assert.InRange(Banner("Victory").color.a, 0.3f, 0.7f);
            Assert.Null(Banner("Defeat"));
            Step(60);
            Assert.Equal(1f, Banner("Victory").color.a);
            Step(3 * 60);
            Assert.InRange(Banner("Victory").color.a, 0.3f, 0.7f);
            // Victory stores stage 1 under the level's prefix plus VICTORY.
            Assert.Equal(1, QuestManager.GetQuestStage("BOSS1_VICTORY"));
            Assert.Contains("Victory!", Log);
        }

        [Fact]
        public void EveryPlayerDeadCountsOneDefeatPerAttempt()
        {
            for (int attempt = 1; attempt <= 2; attempt++)
            {
                var boss = BossLevel("BOSS2_");
                // The player dies before the boss, so the boss's later death does not turn the
                // result into victory.
                Kill(Player);
                Step(30);
                Kill(boss);
                Step(30);
                Assert.True(Banner("Defeat").color.a > 0);
                Assert.Null(Banner("Victory"));
                // The defeat stage grows by one on each attempt: 1, then 2.
                Assert.Equal(attempt, QuestManager.GetQuestStage("BOSS2_DEFEAT"));
                // Loading a fresh scene clears this attempt's objects before the next BossLevel
                // builds its own.
                Empty();
            }
        }

        [Fact]
        public void BannersShowOnlyWhenTheirConditionsHold()
        {
            QuestManager.SetQuestStage("TEST_GATE", 2);
            var boss = BossLevel("BOSS0_");
            var ui = Object.FindObjectOfType<LevelEndUI>();
            // Stage 2 is not greater than 2, so this added condition keeps the victory banner from
            // showing even though the boss dies.
            ui.VictoryConditions.Add(new Condition { Type = ConditionType.QuestStage, Key = "TEST_GATE", Op = ConditionOp.Greater, Value = 2 });
            Kill(boss);
            Step(30);
            Assert.Null(Banner("Victory"));

            var c = new Condition { Type = ConditionType.QuestStage, Key = "TEST_GATE", Value = 2 };
            // holds gives, for each operator in enum order from Equal up to Count, whether stage 2
            // compared with 2 passes; three of the six do.
            var holds = new[] { true, false, false, false, true, true };
            for (var op = ConditionOp.Equal; op < ConditionOp.Count; op++)
            {
                c.Op = op;
                // Evaluate is given a list holding just this condition.
                Assert.Equal(holds[(int)op], ConditionEvaluation.Evaluate(new System.Collections.Generic.List<Condition> { c }));
            }
            c.Key = "TEST_NEVER_SET";
            c.Op = ConditionOp.Less;
            c.Value = 0;
            // An unset key reads below 0, as the menu test's -1 shows, so Less than 0 holds.
            Assert.True(ConditionEvaluation.Evaluate(c));
        }

        [Fact]
        public void LuaConditionsCompareWhatTheirExpressionReturns()
        {
            // For Lua conditions, Key is an expression whose result is compared with Value; here 1
            // + 2 equals 3 but not 4.
            var c = new Condition { Type = ConditionType.Lua, Key = "1 + 2", Op = ConditionOp.Equal, Value = 3 };
            Assert.True(ConditionEvaluation.Evaluate(c));
            c.Value = 4;
            Assert.False(ConditionEvaluation.Evaluate(c));
        }

        [Fact]
        public void TheMenuStartsANewGameInTheHubWhoseDoorsOpenLevelByLevel()
        {
            QuestManager.SetQuestStage("BOSS0_VICTORY", 1);
            Load(GameLevels.MainMenu);
            Step(2);
            // Opening the menu resets quest progress, so the stage set above reads -1.
            Assert.Equal(-1, QuestManager.GetQuestStage("BOSS0_VICTORY"));
            Hold(1, KeyCode.Return);
            // Return starts the game and the hub loads in the same frame.
            Assert.Equal("HubLevel", Scene);
            Step(5);
            void UseDoor(string level)
            {
                // Places the player 2 units below the door, then presses E one frame later to use
                // it.
                Player.transform.position = GameObject.Find("Door to " + level).transform.position - new Vector3(0, 2);
                Step();
                Hold(1, KeyCode.E);
                Step();
            }
            UseDoor("Boss1Room");
            // Boss1Room stays locked until DemoLevel has been won.
            Assert.Contains("Door to Boss1Room is locked", Log);
            Assert.Equal("HubLevel", Scene);

            UseDoor("DemoLevel");
            Assert.Equal("DemoLevel", Scene);
            GameObject.Find("Totem").GetComponent<HealthComponent>().TakeDamage(new DamageInfo { BaseAmount = 20 });
            Step();
            Kill(Object.FindObjectsOfType<PlayerController>().Single(p => p.Team == Team.Enemy));
            // After the enemy dies, DemoLevel stays active for just under 300 frames and has gone
            // back to the hub 20 frames later.
            Step(5 * 60 - 10);
            Assert.Equal("DemoLevel", Scene);
            Step(20);
            Assert.Equal("HubLevel", Scene);
            UseDoor("Boss1Room");
            Assert.Equal("Boss1Room", Scene);
        }

        [Fact]
        public void DialogueFadeChangesTheOverlayOverTime()
        {
            Empty();
            Play.Levels.Players(Vector3.zero);
            Step();
            DialogueManager.StartDialogue("FIREBOSS", Player);
            Step();
            // Starting this dialogue makes the overlay almost opaque, about half clear after 60
            // frames and fully transparent after 121.
            Assert.True(OverlayController.GetCurrentOverlayColor().a > 0.95f);
            Step(60);
            Assert.InRange(OverlayController.GetCurrentOverlayColor().a, 0.4f, 0.6f);
            Step(61);
            Assert.Equal(new Color(0, 0, 0, 0), OverlayController.GetCurrentOverlayColor());
        }

        [Fact]
        public void CameraFramesTargetsInsideBoundsAndShakes()
        {
            Empty();
            var cam = Object.FindObjectOfType<AutoCamera>();
            // Walls enclose a 20 by 10 area at the origin, which bounds where the camera may go.
            Play.Levels.Walls(Vector2.zero, new Vector2(20, 10));
            var prefab = Resources.Load<GameObject>(Play.Levels.PlayerPrefab);
            Object.Instantiate(prefab, new Vector3(-6, 0, 0), Quaternion.identity);
            var b = Object.Instantiate(prefab, new Vector3(8, 2, 0), Quaternion.identity);
            // The third instance's sprite is marked IgnoreCameraTrack, so its position at (0, -5)
            // does not pull the framing.
            Object.Instantiate(prefab, new Vector3(0, -5, 0), Quaternion.identity).transform.Find("Sprite").gameObject.AddComponent<IgnoreCameraTrack>();
            Step(120);
            // Worked number: the tracked instances at (-6, 0) and (8, 2) give a center of
            // ((-6+8)/2, (0+2)/2) = (1, 1).
            Assert.Equal(1f, cam.transform.position.x, 1);
            Assert.Equal(1f, cam.transform.position.y, 1);
            Assert.True(cam.Cam.orthographicSize > 7);

            b.transform.position = new Vector3(40, 2, 0);
            Step(120);
            // With one target moved to x = 40, the camera stops at 2.25 instead of following it
            // out of bounds.
            Assert.Equal(2.25f, cam.transform.position.x, 1);

            var still = cam.transform.position;
            ScreenShake.AddScreenShake(4, 1, 2);
            Step(5);
            // The shake moves the camera more than 0.1 from rest within 5 frames and settles back
            // within 0.01 after 180 more.
            Assert.True((cam.transform.position - still).magnitude > 0.1f);
            Step(180);
            Assert.True((cam.transform.position - still).magnitude < 0.01f);
        }

        [Fact]
        public void ButtonSoundsPlayThroughPooledSourcesAndMissingClipsAreReported()
        {
            Empty();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var button = new GameObject("Button").AddComponent<Button>();
            button.gameObject.AddComponent<ButtonClickSound>();
            // Three frames let the click sound create its pool, which holds one inactive source.
            Step(3);
            var pool = GameObject.Find("[SoundPool] Root").transform;
            var pooled = pool.GetChild(0).GetComponent<SoundManagerSpawnedAudioSource>();
            Assert.Equal(1, pool.childCount);
            Assert.False(pooled.gameObject.activeSelf);
            // A click activates the pooled source with the click clip. Two frames later it is
            // inactive again, and the pool has not grown.
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.True(pooled.gameObject.activeSelf);
            Assert.Equal("UI_Click_Tap_Hybrid_mono", pooled.Source.clip.name);
            Step(2);
            Assert.False(pooled.gameObject.activeSelf);
            Assert.Equal(1, pool.childCount);

            // A missing path returns null and logs the path instead of throwing.
            Assert.Null(SoundManager.PlaySpatialSound(Vector3.zero, "Sounds/Nowhere/Missing"));
            Assert.Contains("Attempted to play invalid sound Sounds/Nowhere/Missing", Log);
        }

        [Fact]
        public void PadMovesAndClicksTheDialogueResponses()
        {
            Empty();
            Play.Levels.Players(Vector3.zero);
            Pad("connect");
            Step();
            DialogueManager.StartDialogue("FIREBOSS", Player);
            // Four seconds pass before the responses can be selected.
            Step(4 * 60);
            Pad("press A");
            Step(2);
            // The first A press selects Response1; after that, the D-pad moves the selection and A
            // chooses.
            Assert.Equal("Response1", EventSystem.current.currentSelectedGameObject.name);
            Pad("press DPadDown");
            Assert.Equal("Response2", EventSystem.current.currentSelectedGameObject.name);
            Pad("press A");
            Assert.Contains("[Dialogue] chose: You...  You can speak?", Log);
        }

        [Fact]
        public void PadKeepsAButtonSelectedAndBClicksTheCancelButton()
        {
            Empty();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var ok = Play.Levels.Object("Ok", new Vector3(0, 1)).AddComponent<Button>();
            var cancel = Play.Levels.Object("Cancel", new Vector3(0, 2)).AddComponent<Button>();
            // NoAutoHighlight keeps the cancel button from being the one selected first, so the
            // connected pad selects Ok.
            cancel.gameObject.AddComponent<UICancelButton>().NoAutoHighlight = true;
            int clicked = 0, cancelled = 0;
            ok.onClick.AddListener(() => clicked++);
            cancel.onClick.AddListener(() => cancelled++);
            Pad("connect");
            Step();
            Assert.Equal(ok.gameObject, EventSystem.current.currentSelectedGameObject);
            Pad("press B");
            // B clicks the cancel button even though Ok is selected.
            Assert.Equal((0, 1), (clicked, cancelled));
            Pad("hold A 3");
            // Holding A for three frames clicks Ok only once.
            Assert.Equal((1, 1), (clicked, cancelled));
        }

        [Fact]
        public void CreditsRollSkipAndEndInTheMainMenu()
        {
            Load(GameLevels.EndgameScreen);
            Step(30);
            var card = Object.FindObjectOfType<TextMeshProUGUI>();
            Assert.Equal("The End", card.text);
            // At 30 frames the first card is partway through fading in.
            Assert.InRange(card.color.a, 0.3f, 0.7f);
            // Space and Return each skip straight to the next card.
            Hold(1, KeyCode.Space);
            Step();
            Assert.StartsWith("Design and Programming\n", card.text);
            Hold(1, KeyCode.Return);
            Step();
            Assert.StartsWith("Art and Animation\n", card.text);
            // After the second skip, the roll still runs 10 frames short of 900 frames, and 20
            // frames later it has ended in the main menu.
            Step(3 * 5 * 60 - 10);
            Assert.Equal("EndgameScreen", SceneManager.GetActiveScene().name);
            Step(20);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    }
}
