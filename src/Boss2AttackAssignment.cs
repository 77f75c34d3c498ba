/*
 * Wires up boss two. It holds the scene references its attacks use: roots, boulder area, gust
 * particles, minion spawns and prefabs. On Awake it binds each root projectile to the boss and
 * hides it. It registers three light attacks and two phase states, and starts in Phase1. The
 * AttackIndex values are the numbers that Boss2BaseState passes to SetAttackMode.
 */
using UnityEngine;
using Attacks.Boss2;
using AI.Boss2;
using Configuration;
using System.Collections.Generic;
public class Boss2AttackAssignment : AttackAssignment
{
    public AudioSource Music;
    public List<Boss2_Root_Projectile> OuterRoots = new List<Boss2_Root_Projectile>();
    public List<Boss2_Root_Projectile> InnerRoots = new List<Boss2_Root_Projectile>();

    public Bounds BoulderSpawnBounds;
    public GameObject BoulderProjectile;

    public ParticleSystem GustParticles;
    public List<Transform> WorldMinionSpawns;

    /// <summary>
    /// The configured value is rounded: 10.4 gives 10.
    /// </summary>
    public static int MaxMinions => Mathf.RoundToInt(GlobalConfig.GetConfiguredOverride(10f, "Boss2.Properties.MaxMinions"));

    /// <summary>
    /// The limit is inclusive. With a limit of 10, CanSpawnMinions is still true at 10 NPCs.
    /// </summary>
    public static bool CanSpawnMinions => PlayerManager.NPCCount <= MaxMinions;

    public List<GameObject> MinionPrefabs;

    public enum AttackIndex
    {
        RootSlam = 0,
        BoulderRain = 1,
        Gust = 2,
        RootSlamMinion = 3,
        BoulderRainMinion = 4,
        Crack = 5,
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(BoulderSpawnBounds.center, BoulderSpawnBounds.size);
    }

    /// <summary>
    /// Yields outer roots first, then inner roots, reading both lists at the moment it is
    /// enumerated.
    /// </summary>
    public IEnumerable<Boss2_Root_Projectile> Roots
    {
        get
        {
            foreach (Boss2_Root_Projectile root in OuterRoots)
            {
                yield return root;
            }
            foreach (Boss2_Root_Projectile root in InnerRoots)
            {
                yield return root;
            }
        }
    }
    protected override void Awake()
    {
        base.Awake();
        // base.Awake runs first. Each root is then bound to this boss and hidden until an attack
        // uses it.
        foreach (Boss2_Root_Projectile root in Roots)
        {
            root.Setup(Player);
            root.gameObject.SetActive(false);
        }
    }
    protected override void InternalAttackAssign()
    {
        Player.AddAttackPairOnlyLight<Boss2RootSlam>();
        Player.AddAttackPairOnlyLight<Boss2BoulderRain>();
        Player.AddAttackPairOnlyLight<Boss2Gust>();
        BossInputController inputController = GetComponent<BossInputController>();
        inputController.Machine.AddState<Boss2Phase1>();
        inputController.Machine.AddState<Boss2Phase2>();
        // Both phases are registered before SetState, and Phase1 is the starting state.
        inputController.Machine.SetState<Boss2Phase1>();
    }
}
