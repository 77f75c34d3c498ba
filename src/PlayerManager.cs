using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Registry of the characters in play, by team. Characters register while enabled; the manager
/// object is created with the first one.
/// </summary>
public class PlayerManager : SingletonBehavior<PlayerManager>
{
    private static readonly List<PlayerController> Characters = new List<PlayerController>();

    public static bool InstanceExists => Instance;

    public static void Register(PlayerController pc)
    {
        if (!Instance)
        {
            new GameObject("_PlayerManager").AddComponent<PlayerManager>();
        }
        if (!Characters.Contains(pc))
        {
            Characters.Add(pc);
        }
    }

    public static void Unregister(PlayerController pc)
    {
        Characters.Remove(pc);
    }

    private static IEnumerable<PlayerController> Existing => Characters.Where(c => c).ToList();

    /// <summary>
    /// The human players, living or dead.
    /// </summary>
    public static IEnumerable<PlayerController> GetAllPlayers() => Existing.Where(c => c.IsPlayer);

    public static int PlayerCount => GetAllPlayers().Count();

    /// <summary>
    /// Living characters that no human controls: bosses, minions and NPCs.
    /// </summary>
    public static int NPCCount => Existing.Count(c => !c.IsPlayer && c.Alive);

    /// <summary>
    /// The living characters of every other team.
    /// </summary>
    public static IEnumerable<PlayerController> GetEnemiesOf(Team team) => Existing.Where(c => c.Team != team && c.Alive);

    public static IEnumerable<PlayerController> GetEnemiesOf(PlayerController p) =>
        p ? GetEnemiesOf(p.Team) : Enumerable.Empty<PlayerController>();

    public static PlayerController GetRandomEnemy(Team team) => GetEnemiesOf(team).ToList().Random();

    public static PlayerController GetRandomEnemy(PlayerController p) => GetEnemiesOf(p).ToList().Random();

    public static PlayerController GetRandomPlayer() => GetAllPlayers().Where(c => c.Alive).ToList().Random();
}
