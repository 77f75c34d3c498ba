using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ends a boss level once: in victory when Boss dies, in defeat when every player has died. Records
/// the outcome as {QuestPrefix}VICTORY = 1 or one more {QuestPrefix}DEFEAT.
/// </summary>
public class LevelEnd : MonoBehaviour
{
    public PlayerController Boss;
    public string QuestPrefix;

    public bool HasVictory { get; private set; }
    public bool HasEnded { get; private set; }

    public event Action OnLevelEnd;

    private void Update()
    {
        if (HasEnded)
            return;
        if (Boss && !Boss.Alive)
        {
            End(true);
        }
        else if (PlayerManager.PlayerCount > 0 && PlayerManager.GetAllPlayers().All(p => !p.Alive))
        {
            End(false);
        }
    }

    private void End(bool victory)
    {
        HasEnded = true;
        HasVictory = victory;
        if (victory)
            QuestManager.SetQuestStage(QuestPrefix + "VICTORY", 1);
        else
            QuestManager.SetQuestStage(QuestPrefix + "DEFEAT", Mathf.Max(QuestManager.GetQuestStage(QuestPrefix + "DEFEAT"), 0) + 1);
        Debug.Log(victory ? "Victory!" : "Defeat...");
        OnLevelEnd?.Invoke();
    }
}
