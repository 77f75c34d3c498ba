using System;
using UnityEngine;

/// <summary>
/// Something a player can use by pressing Confirm within UseRadius of it.
/// </summary>
public class UsableComponent : MonoBehaviour
{
    public float UseRadius = 3;

    public event Action<PlayerController> OnUse;

    public void Use(PlayerController user)
    {
        OnUse?.Invoke(user);
    }

    /// <summary>
    /// Uses the nearest usable in reach of the player, if any.
    /// </summary>
    public static bool TryUse(PlayerController user)
    {
        UsableComponent best = null;
        float bestDistance = float.PositiveInfinity;
        foreach (var usable in FindObjectsOfType<UsableComponent>())
        {
            if (!usable.enabled || usable.transform.root == user.transform.root)
                continue;
            float distance = Vector2.Distance(usable.transform.position, user.transform.position);
            if (distance <= usable.UseRadius && distance < bestDistance)
            {
                best = usable;
                bestDistance = distance;
            }
        }
        if (!best)
            return false;
        best.Use(user);
        return true;
    }
}
