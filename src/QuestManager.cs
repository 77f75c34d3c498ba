using System.Collections.Generic;

/// <summary>
/// Quest progress as named stages; a key never set reads -1. Kept for the whole run, across level
/// loads.
/// </summary>
public static class QuestManager
{
    private static readonly Dictionary<string, int> Stages = new Dictionary<string, int>();

    public static int GetQuestStage(string key)
    {
        return Stages.TryGetValue(key, out var stage) ? stage : -1;
    }

    public static void SetQuestStage(string key, int stage)
    {
        Stages[key] = stage;
    }

    /// <summary>
    /// Forgets every stage: a new game.
    /// </summary>
    public static void Reset()
    {
        Stages.Clear();
    }

    /// <summary>
    /// Adds to the stage, counting an unset key as 0.
    /// </summary>
    public static void IncrementQuestStage(string key, int amount)
    {
        Stages[key] = (Stages.TryGetValue(key, out var stage) ? stage : 0) + amount;
    }
}
