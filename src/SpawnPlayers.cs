/*
 * Spawns the players when the scene starts and keeps them in Spawned, which the static PlayerList
 * exposes. With no joins recorded, it adopts the first existing PlayerController marked IsPlayer,
 * or else instantiates DebugPrefab with debug input. Otherwise it instantiates each joined
 * player's prefab at a rotating spawn point, assigns an animator and an input component, and
 * writes the object back into the join data. Listeners get OnBeginSpawnPlayers first,
 * OnPlayerSpawn for each player, then PostSpawnPlayers and the static StaticPostSpawnPlayers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class SpawnPlayers : SingletonBehavior<SpawnPlayers>
{
    public bool FriendlyFire;

    public List<PlayerController> Spawned = new List<PlayerController>();
    public List<Transform> SpawnPoints = new List<Transform>();
    public List<RuntimeAnimatorController> PlayerAnimators = new List<RuntimeAnimatorController>();

    public GameObject DebugPrefab;

    /// <summary>
    /// Spawn points are reused in turn. With 3 points, i = 3 gets point 0. An empty list or a
    /// destroyed point falls back to this object's position.
    /// </summary>
    private Vector3 GetSpawnPoint(int i)
    {
        if (SpawnPoints.Count == 0)
            return transform.position;

        var point = SpawnPoints[i % SpawnPoints.Count];
        return point ? point.position : transform.position;
    }

    private void SetupPlayerAnimator(Animator anim, int i)
    {
        Debug.Log("Attempting to set animators");
        if (PlayerAnimators.Count == 0)
        {
            Debug.LogError("Animators empty");
            return;
        }

        Debug.Log("Overriding character controller");
        // Animators cycle the same way, by i % count, so with 2 controllers the third player gets
        // the first.
        anim.runtimeAnimatorController = PlayerAnimators[i % PlayerAnimators.Count];
    }

    #region Events

    public event Action OnBeginSpawnPlayers;
    public event Action<PlayerController, int> OnPlayerSpawn;
    public event Action PostSpawnPlayers;
    public static event Action StaticPostSpawnPlayers;

    #endregion

    /// <summary>
    /// Null when no SpawnPlayers singleton exists.
    /// </summary>
    public static List<PlayerController> PlayerList => SingletonBehavior<SpawnPlayers>.Instance != null
        ? SingletonBehavior<SpawnPlayers>.Instance.Spawned
        : null;

    private void Start()
    {
        if (Spawned == null)
        {
            Spawned = new List<PlayerController>();
        }

        // Anything placed in Spawned from the inspector is dropped before spawning.
        Spawned.Clear();
        Debug.Log("Spawning players");
        if (OnBeginSpawnPlayers != null)
            OnBeginSpawnPlayers();

        if (!SingletonBehavior<PlayerJoinState>.Instance ||
            SingletonBehavior<PlayerJoinState>.Instance.JoinCount == 0)
        {
            var pcs = FindObjectsOfType<PlayerController>();
            // Short circuit for debug scenes where we already have a player
            foreach (var p in pcs)
            {
                // Each PlayerController visited gets index 0, including non-players found before
                // the first IsPlayer.
                p.PlayerIndex = 0;
                if (p.IsPlayer)
                {
                    Spawned.Add(p);
                    if (OnPlayerSpawn != null)
                    {
                        // The name is only set when OnPlayerSpawn has listeners, though the player
                        // is added either way.
                        p.name = "Player " + 0;
                        OnPlayerSpawn(p, 0);
                    }

                    if (PostSpawnPlayers != null)
                    {
                        PostSpawnPlayers();
                    }

                    if (StaticPostSpawnPlayers != null)
                    {
                        StaticPostSpawnPlayers();
                    }

                    // Returns after the first IsPlayer match, so only one existing player is
                    // adopted and no DebugPrefab is created.
                    return;
                }
			}

            // No players, create one
            var go = Instantiate(DebugPrefab, GetSpawnPoint(0), Quaternion.identity);
            // Override player index
            go.GetComponent<PlayerController>().PlayerIndex = 0;
            SetupPlayerAnimator(go.GetComponent<PlayerController>().Anim.Anim, 0);

            go.name = "Player " + 0;
            go.AddComponent<AnyInputComponent>(); // Enables debug input
            // The player is added to Spawned whether or not OnPlayerSpawn has listeners.
            Spawned.Add(go.GetComponent<PlayerController>());
            if (OnPlayerSpawn != null)
            {
                OnPlayerSpawn(go.GetComponent<PlayerController>(), 0);
            }

            if (PostSpawnPlayers != null)
            {
                PostSpawnPlayers();
            }

            if (StaticPostSpawnPlayers != null)
            {
                StaticPostSpawnPlayers();
            }
        }
        else
        {
            for (int i = 0; i < SingletonBehavior<PlayerJoinState>.Instance.JoinCount; i++)
            {
                var jd = SingletonBehavior<PlayerJoinState>.Instance.Joins[i];
                // PlayerPrefabID indexes PlayerPrefabs directly. A null entry logs an error and
                // skips that join.
                var pfb = SingletonBehavior<PlayerJoinState>.Instance.PlayerPrefabs[jd.PlayerPrefabID];

                if (!pfb)
                {
                    Debug.LogError("Error spawning player prefab " + jd.PlayerPrefabID);
                    continue;
                }

                // With FriendlyFire off, players are parented under this object; with it on, they
                // sit at the scene root.
                var go = Instantiate(pfb, GetSpawnPoint(i), Quaternion.identity,
                    FriendlyFire ? null : transform); // Specifying parent object
                var pc = go.GetComponent<PlayerController>();
                pc.PlayerIndex = i;
                SetupPlayerAnimator(pc.Anim.Anim, i);

                // Names here start at 1, so i = 0 becomes "Player 1", unlike the "Player 0" of the
                // debug path.
                go.name = "Player " + (i + 1);
                jd.PlayerObject = go;
                jd.CreateInputComponent(); // Create input component specifically for this player

                // jd is stored back into Joins[i] so the join list holds the new PlayerObject and
                // input setup.
                SingletonBehavior<PlayerJoinState>.Instance.Joins[i] = jd;


                // As in the debug path, Spawned fills whether or not OnPlayerSpawn has listeners;
                // a skipped prefab above still makes player i's position in Spawned differ from i.
                Spawned.Add(pc);
                if (OnPlayerSpawn != null)
                {
                    OnPlayerSpawn(pc, i);
                }
            }

            if (PostSpawnPlayers != null)
            {
                PostSpawnPlayers();
            }

            if (StaticPostSpawnPlayers != null)
            {
                StaticPostSpawnPlayers();
            }
        }
    }

    /// <summary>
    /// Linear search by reference. It returns the position in Spawned, not PlayerIndex, or -1 when
    /// the player is absent.
    /// </summary>
    public int GetPlayerIndex(PlayerController player)
    {
        for (int i = 0; i < Spawned.Count; i++)
        {
            if (Spawned[i] == player)
            {
                return i;
            }
        }

        return -1;
    }
}
