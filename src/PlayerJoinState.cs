using System;
using System.Collections.Generic;
using InputSystem;
using UnityEngine;

/// <summary>
/// Who joined and with which device; kept across level loads.
/// </summary>
public class PlayerJoinState : SingletonBehavior<PlayerJoinState>
{
    public List<PlayerJoin> Joins = new List<PlayerJoin>();
    public List<GameObject> PlayerPrefabs = new List<GameObject>();

    public int JoinCount => Joins.Count;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}

/// <summary>
/// One joined player: the device, the prefab chosen, and the object spawned for it.
/// </summary>
[Serializable]
public struct PlayerJoin
{
    public InputType InputType;
    public int GamepadIndex;
    public int PlayerPrefabID;
    public GameObject PlayerObject;

    public void CreateInputComponent()
    {
        switch (InputType)
        {
            case InputType.KeyboardMouse:
                PlayerObject.AddComponent<KeyboardInputComponent>();
                break;
            case InputType.XboxGamepad:
                PlayerObject.AddComponent<GamepadInputComponent>().GamepadIndex = GamepadIndex;
                break;
            default:
                Debug.LogError($"No input component for {InputType}");
                break;
        }
    }
}
