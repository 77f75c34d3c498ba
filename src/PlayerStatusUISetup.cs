/*
 * Spawns one status card per player as a child of this object whenever SpawnPlayers raises
 * OnPlayerSpawn. Each card is stored in Spawned at the player's index so GetPlayerUI can find it
 * by player. The event subscription follows this component's enabled state.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatusUISetup : SingletonBehavior<PlayerStatusUISetup>
{
    public GameObject Prefab;
    public List<PlayerStatusUIManager> Spawned = new List<PlayerStatusUIManager>();

    /// <summary>
    /// Linear scan that skips null padding slots and destroyed cards; the first card bound to ply
    /// wins.
    /// </summary>
    public static PlayerStatusUIManager GetPlayerUI(PlayerController ply)
    {
        if (Instance && Instance.Spawned != null)
        {
            foreach (var item in Instance.Spawned)
            {
                if (item && item.Player == ply)
                {
                    return item;
                }
            }
        }

        return null;
    }

    void Setup(PlayerController ply, int index)
    {
        Debug.Log("Setting up player");
        var obj = Instantiate(Prefab, transform);
        var man = obj.GetComponent<PlayerStatusUIManager>();

        // Pads with nulls so Spawned[index] exists; for example, index 2 on an empty list adds
        // three nulls. A card already stored at that index is replaced in the list.
        while (Spawned.Count <= index)
        {
            Spawned.Add(null);
        }

        man.Initialize(ply, index);
        Spawned[index] = man;
    }

    private void OnEnable()
    {
        Debug.Log("Subscribing");

        SpawnPlayers.Instance.OnPlayerSpawn += Setup;
    }
    private void OnDisable()
    {
        // Unsubscribes only while the SpawnPlayers instance still exists.
        if (SpawnPlayers.Instance)
        {
            SpawnPlayers.Instance.OnPlayerSpawn -= Setup;
        }
    }
}
