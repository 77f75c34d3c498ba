/*
 * Shows the player's current weapon sprite and the names of its light and heavy attacks. Update
 * polls CurrentAttackMode each frame and calls Refresh only when it differs from the last drawn
 * value. WeaponSets is indexed by attack mode. Player has to be set before Refresh is called, as
 * PlayerStatusUIManager.Initialize does.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerWeaponUI : MonoBehaviour
{
    public List<Sprite> WeaponSets;
    public Image CurrentWeaponImage;
    public TextMeshProUGUI LightAttackText;
    public TextMeshProUGUI HeavyAttackText;
    public PlayerController Player;

    /// <summary>
    /// Last attack mode drawn; -1 makes the first Update with a player call Refresh unless the mode
    /// is itself -1.
    /// </summary>
    int _last = -1;

    private string GetAttackText(BaseAttack atk)
    {
        return atk == null ? null : atk.AttackName;
    }

    void UpdateWeaponText(TextMeshProUGUI text, BaseAttack attack)
    {
        if (text)
        {
            // A missing attack hides its label instead of showing empty text.
            if (attack)
            {
                text.gameObject.SetActive(true);
                text.text = GetAttackText(attack);
            }
            else
            {
                text.gameObject.SetActive(false);
            }
        }
    }


    public void Refresh()
    {
        if (CurrentWeaponImage)
        {
            // Modes at or beyond the list's count clear the sprite; for example, mode 3 with three
            // sprites shows none.
            if (Player.CurrentAttackMode < WeaponSets.Count)
            {
                CurrentWeaponImage.sprite = WeaponSets[Player.CurrentAttackMode];
            }
            else
            {
                CurrentWeaponImage.sprite = null;
            }
        }

        UpdateWeaponText(LightAttackText, Player.Attacker.LightAttack);
        UpdateWeaponText(HeavyAttackText, Player.Attacker.HeavyAttack);
    }

    void Update()
    {
        if (!Player)
        {
            return;
        }
        if (Player.CurrentAttackMode != _last)
        {
            Refresh();
            // Stored only after drawing, so the next frame compares against what is on screen.
            _last = Player.CurrentAttackMode;
        }
    }
}
