using System;
using System.Collections;
using System.Collections.Generic;
using Conditions;
using InputSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// One builder per level: what that scene holds for the game's code, built in place of a
    /// Unity scene file. The shared pieces are here.
    /// </summary>
    public static partial class Levels
    {
        public static void RegisterAll()
        {
            SceneManager.RegisterScene(nameof(GameLevels.MainMenu), MainMenu);
            SceneManager.RegisterScene(nameof(GameLevels.HubLevel), HubLevel);
            SceneManager.RegisterScene(nameof(GameLevels.DemoLevel), DemoLevel);
            SceneManager.RegisterScene(nameof(GameLevels.Boss1Room), Boss1Room);
            SceneManager.RegisterScene(nameof(GameLevels.Boss2Room), Boss2Room);
            SceneManager.RegisterScene(nameof(GameLevels.FinalBossRoom), FinalBossRoom);
            SceneManager.RegisterScene(nameof(GameLevels.EndgameScreen), EndgameScreen);
        }

        public const string PlayerPrefab = "Prefabs/Player";

        /// <summary>
        /// Joins: the first player on the keyboard, the others on gamepads 1, 2, 3.
        /// </summary>
        public static PlayerJoinState Join(int players)
        {
            var state = new GameObject("_PlayerJoinState").AddComponent<PlayerJoinState>();
            state.PlayerPrefabs.Add(Resources.Load<GameObject>(PlayerPrefab));
            for (int i = 0; i < players; i++)
            {
                state.Joins.Add(new PlayerJoin
                {
                    InputType = i == 0 ? InputType.KeyboardMouse : InputType.XboxGamepad,
                    GamepadIndex = i - 1,
                });
            }
            return state;
        }

        public static GameObject Object(string name, Vector3 position, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// The camera that frames every tracked character.
        /// </summary>
        public static AutoCamera Camera()
        {
            var go = new GameObject("Main Camera");
            go.AddComponent<Camera>();
            return go.AddComponent<AutoCamera>();
        }

        /// <summary>
        /// Where the levels spawn their players: a row below the middle.
        /// </summary>
        public static readonly Vector3[] SpawnRow = { new Vector3(0, -4), new Vector3(2, -4), new Vector3(-2, -4), new Vector3(4, -4) };

        /// <summary>
        /// Spawns the players at the points (the debug player with no joins).
        /// </summary>
        public static SpawnPlayers Players(params Vector3[] points)
        {
            var go = new GameObject("SpawnPlayers");
            var spawn = go.AddComponent<SpawnPlayers>();
            spawn.DebugPrefab = Resources.Load<GameObject>(PlayerPrefab);
            spawn.PlayerAnimators.Add(Resources.Load<RuntimeAnimatorController>("Animators/Player"));
            for (int i = 0; i < points.Length; i++)
                spawn.SpawnPoints.Add(Object("Spawn " + i, points[i], go.transform).transform);
            return spawn;
        }

        /// <summary>
        /// The players' status cards. Call it after Players(): the setup subscribes to SpawnPlayers.
        /// </summary>
        public static PlayerStatusUISetup StatusUI()
        {
            var go = new GameObject("StatusUI");
            go.AddComponent<Canvas>();
            var setup = go.AddComponent<PlayerStatusUISetup>();
            setup.Prefab = Resources.Load<GameObject>("Prefabs/IngameUI/PlayerStatusCard");
            return setup;
        }

        /// <summary>
        /// "World" walls around the arena (inner size), and camera bounds a little outside them.
        /// </summary>
        public static void Walls(Vector2 center, Vector2 size)
        {
            var root = new GameObject("Walls");
            void Wall(string name, Vector2 at, Vector2 extent)
            {
                var wall = Object(name, at, root.transform);
                wall.layer = LayerMask.NameToLayer("World");
                wall.AddComponent<BoxCollider2D>().size = extent;
            }
            Wall("North", center + new Vector2(0, size.y / 2 + 0.5f), new Vector2(size.x + 2, 1));
            Wall("South", center - new Vector2(0, size.y / 2 + 0.5f), new Vector2(size.x + 2, 1));
            Wall("East", center + new Vector2(size.x / 2 + 0.5f, 0), new Vector2(1, size.y + 2));
            Wall("West", center - new Vector2(size.x / 2 + 0.5f, 0), new Vector2(1, size.y + 2));
            var bounds = root.AddComponent<CameraBounds>();
            bounds.Bounds = new Bounds(center, new Vector3(size.x + 2, size.y + 2, 2000));
        }

        /// <summary>
        /// Ends a boss level: LevelEnd on the boss (quest keys {questPrefix}VICTORY / DEFEAT),
        /// LevelEndUI's victory and defeat banners, then back to the hub. Call it from the boss
        /// level's builder once the boss exists, e.g. LevelEndUI(boss, "BOSS1_"); with no boss only
        /// a defeat ends the level.
        /// </summary>
        public static LevelEnd LevelEndUI(PlayerController boss, string questPrefix)
        {
            var end = new GameObject("LevelEnd").AddComponent<LevelEnd>();
            end.Boss = boss;
            end.QuestPrefix = questPrefix;
            var canvas = new GameObject("LevelEndUI");
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            var ui = canvas.AddComponent<LevelEndUI>();
            ui.VictoryGraphics.Add(Object("Victory", Vector3.zero, canvas.transform).AddComponent<UnityEngine.UI.Image>());
            ui.DefeatGraphics.Add(Object("Defeat", Vector3.zero, canvas.transform).AddComponent<UnityEngine.UI.Image>());
            canvas.SetActive(true);
            end.OnLevelEnd += () => end.StartCoroutine(BackToHub());
            return end;
        }

        /// <summary>
        /// Loads the hub once LevelEndUI's banner has faded in (1 s), shown (3 s) and faded out (1 s).
        /// </summary>
        private static IEnumerator BackToHub()
        {
            yield return new WaitForSeconds(5);
            LoadSystem.Load(GameLevels.HubLevel);
        }

        /// <summary>
        /// A door that a player uses with Confirm: it loads the level once the quest stage
        /// openedBy (if any) is 1, and says it is locked before that.
        /// </summary>
        public static UsableComponent Door(GameObject door, GameLevels level, string openedBy)
        {
            var open = new Condition { Type = ConditionType.QuestStage, Key = openedBy, Op = ConditionOp.Equal, Value = 1 };
            var usable = door.AddComponent<UsableComponent>();
            usable.OnUse += user =>
            {
                if (openedBy == null || ConditionEvaluation.Evaluate(open))
                    LoadSystem.Load(level);
                else
                    Debug.Log($"{door.name} is locked");
            };
            return usable;
        }

        /// <summary>
        /// The main menu: loading it starts a new game (no quest progress); its one button, clicked
        /// with Return or a pad's A, loads the hub.
        /// </summary>
        private static void MainMenu()
        {
            QuestManager.Reset();
            Camera();
            var events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<StandaloneInputModule>();
            var canvas = new GameObject("Menu");
            canvas.AddComponent<Canvas>();
            var start = Object("Start", Vector3.zero, canvas.transform).AddComponent<Button>();
            start.gameObject.AddComponent<ButtonClickSound>();
            Object("Text", Vector3.zero, start.transform).AddComponent<TextMeshProUGUI>().text = "Start";
            start.onClick.AddListener(() => LoadSystem.Load(GameLevels.HubLevel));
        }
    }
}
