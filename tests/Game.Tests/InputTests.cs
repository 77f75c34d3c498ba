/*
 * Checks how players come into being and respond to devices. This covers joined players spawned by
 * Play.Levels.Players, a scene's own player being adopted, the debug player reading any device,
 * keyboard walking and freezing during dialogue, gamepad presses, and Alt+P handing a boss between
 * its AI and the keyboard. Gamepads are driven through GamePad's connect and state setters, and
 * small scenes are registered as the tests need them.
 */
using System.Linq;
using Dialogue;
using InputSystem.XboxGamepad;
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Players from joins or the debug player, driven by keyboard and pads; boss possession.
    /// </summary>
    public class InputTests : ArenaTest
    {
        [Fact]
        public void EachJoinSpawnsANamedPlayerWithItsOwnDevice()
        {
            int spawned = 0, post = 0;
            // spawned counts OnPlayerSpawn calls and post counts the static post-spawn event.
            // Three joins must give 3 and 1.
            SpawnPlayers.StaticPostSpawnPlayers += () => post++;
            var state = Play.Levels.Join(3);
            SceneManager.RegisterScene("Joins", () =>
                Play.Levels.Players(new Vector3(0, -4), new Vector3(4, -4)).OnPlayerSpawn += (pc, i) => spawned++);
            SceneManager.LoadScene("Joins");
            Step(1);
            var players = SpawnPlayers.PlayerList;
            Assert.Equal(new[] { "Player 1", "Player 2", "Player 3" }, players.Select(p => p.name));
            Assert.Equal((3, 1), (spawned, post));
            // Player 1 takes the keyboard and the others take gamepads 0 and 1 in join order. With
            // two spawn points, the third player lands within a unit of the first.
            Assert.IsType<KeyboardInputComponent>(players[0].Input);
            Assert.Equal(new[] { 0, 1 }, players.Skip(1).Select(p => ((GamepadInputComponent)p.Input).GamepadIndex));
            Assert.Same(players[1].gameObject, state.Joins[1].PlayerObject);
            Assert.True((players[2].transform.position - new Vector3(0, -4)).magnitude < 1);
            Assert.Equal(3, PlayerManager.PlayerCount);

            // With nobody listening for spawns, the players are listed all the same.
            SceneManager.RegisterScene("Unwatched", () => Play.Levels.Players(new Vector3(0, -4)));
            SceneManager.LoadScene("Unwatched");
            Step(1);
            Assert.Equal(new[] { "Player 1", "Player 2", "Player 3" }, SpawnPlayers.PlayerList.Select(p => p.name));
        }

        [Fact]
        public void WithoutJoinsTheScenePlayerIsAdoptedOrTheDebugPlayerTakesAnyDevice()
        {
            // With no joins, the arena player is named Player 0 and reads any device, so a pad
            // connected as index three walks it about a unit up in 60 frames.
            var pc = Arena();
            Assert.Equal("Player 0", pc.name);
            Assert.IsType<AnyInputComponent>(pc.Input);
            GamePad.Connect(PlayerIndex.Three);
            var pad = GamePad.GetState(PlayerIndex.Three);
            pad.ThumbSticks.Left.Y = 1;
            GamePad.SetState(PlayerIndex.Three, pad);
            Step(60);
            GamePad.Connect(PlayerIndex.Three, false);
            Assert.Equal(1, pc.transform.position.y, 0.2);

            SceneManager.RegisterScene("Adopt", () =>
            {
                // A player already in the scene with a keyboard input is adopted, and no second
                // player is spawned.
                Object.Instantiate(Resources.Load<GameObject>(Play.Levels.PlayerPrefab)).AddComponent<KeyboardInputComponent>();
                Play.Levels.Players(new Vector3(0, -4));
            });
            SceneManager.LoadScene("Adopt");
            Step(1);
            Assert.Single(Object.FindObjectsOfType<PlayerController>());
            Assert.IsType<KeyboardInputComponent>(SpawnPlayers.PlayerList.Single().Input);

            // The debug player is listed even with nobody listening for spawns.
            SceneManager.RegisterScene("Unwatched", () => Play.Levels.Players(new Vector3(0, -4)));
            SceneManager.LoadScene("Unwatched");
            Step(1);
            Assert.IsType<AnyInputComponent>(SpawnPlayers.PlayerList.Single().Input);
        }

        [Fact]
        public void KeyboardPlayerWalksAtMoveSpeedAndStopsWhileADialogueFreezesIt()
        {
            var pc = Arena(1);
            // Returns the height gained over 60 frames of a key. That is 5 units at first, none
            // while FIREBOSS freezes the player, and −5 after it ends.
            float Walk(KeyCode key)
            {
                float y = pc.transform.position.y;
                Hold(60, key);
                return pc.transform.position.y - y;
            }
            Assert.Equal(5, Walk(KeyCode.W), 0.2);
            DialogueManager.StartDialogue("FIREBOSS", pc);
            Assert.Equal(0, Walk(KeyCode.S), 0.15);
            DialogueManager.Instance.FinishDialogue();
            Assert.Equal(-5, Walk(KeyCode.S), 0.2);
        }

        [Fact]
        public void PadPressesAreSeenOnTheirFrameByEveryReader()
        {
            var pc = Arena(2);
            var second = SpawnPlayers.PlayerList[1];
            GamePad.Connect(PlayerIndex.One);
            var pad = GamePad.GetState(PlayerIndex.One);
            pad.Buttons.Y = ButtonState.Pressed;
            pad.Buttons.A = ButtonState.Pressed;
            GamePad.SetState(PlayerIndex.One, pad);
            Step(1);
            // Two reads in the same frame both see the press, and the next frame does not,
            // although the button is still down.
            Assert.True(GamepadHelper.GetGamepadButtonPressed(0, XboxButton.A));
            Assert.True(GamepadHelper.GetGamepadButtonPressed(0, XboxButton.A));
            Step(1);
            Assert.False(GamepadHelper.GetGamepadButtonPressed(0, XboxButton.A));
            GamePad.Connect(PlayerIndex.One, false);
            // Pad 0 drives the second player, so its Y changes only that player's magic to Water.
            Assert.Equal(DamageType.Water, second.PlayerAssignment.SelectedMagicType);
            Assert.Equal(DamageType.Fire, pc.PlayerAssignment.SelectedMagicType);
        }

        [Fact]
        public void AltPSwapsABossBetweenItsAIAndTheKeyboardKeepingTheAIState()
        {
            Load(GameLevels.DemoLevel);
            Step(5);
            var boss = Object.FindObjectsOfType<PlayerController>().Single(p => p.Team == Team.Enemy);
            var machine = boss.GetComponent<BossInputController>().Machine;
            var state = machine.Current;
            // Alt+P hands the boss to the keyboard, where D moves it MoveSpeed units in 60 frames.
            // Right Alt hands it back to the same controller and machine, still in the state it
            // had.
            Hold(1, KeyCode.LeftAlt, KeyCode.P);
            Step(1);
            float x = boss.transform.position.x;
            Hold(60, KeyCode.D);
            Assert.IsType<KeyboardInputComponent>(boss.Input);
            Assert.Equal(boss.MoveSpeed, boss.transform.position.x - x, 0.2);
            Hold(1, KeyCode.RightAlt, KeyCode.P);
            Step(1);
            var ai = Assert.IsType<BossInputController>(boss.Input);
            Assert.Same(machine, ai.Machine);
            Assert.Same(state, machine.Current);
            Assert.Same(ai, machine.Input);
        }
    }
}
