/*
 * Drives one player's status card. Initialize binds it to a player, labels it from a zero-based
 * index, and passes that player to the weapon, health and endurance widgets. A profile sprite
 * loaded from Resources replaces the text label when one is found. The enchant methods forward
 * straight to the EnchantUI child, and lookups by player go through PlayerStatusUISetup's list of
 * spawned cards.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PlayerStatusUIManager : MonoBehaviour
{
    public PlayerController Player;
    public HealthbarUI Health;
    public EndurancebarUI Endurance;
    public PlayerWeaponUI Weapon;
    public TextMeshProUGUI CardText;
    public Image ProfileImage;
    public EnchantUI Enchant;

    /// <summary>
    /// Delegates to the setup's list and returns null when no card is bound to ply.
    /// </summary>
    public static PlayerStatusUIManager GetPlayerUI(PlayerController ply)
    {
        return PlayerStatusUISetup.GetPlayerUI(ply);
    }


    public void Initialize(PlayerController ply, int index)
    {
        // The index is zero-based, so index 0 shows "P1".
        CardText.text = "P" + (index + 1);
        Player = ply;

        // Player must be assigned before Refresh, which reads the player's attack mode and
        // attacks.
        Weapon.Player = Player;
        Weapon.Refresh();

        string filename =  ResourceLinks.Sprites.Profiles.Players.GetFilePath("Player{0}Profile", index);
        // Resources.Load returns null when nothing is at that path, and SetProfileSprite then
        // falls back to the text label.
        SetProfileSprite(Resources.Load<Sprite>(filename));

        Health.Target = Player.Health;
        Endurance.Target = Player.EnduranceComponent;
    }

    public void SetProfileSprite(Sprite sprite)
    {
        // Exactly one of the two is shown: the label when the sprite is null or destroyed, the
        // image otherwise.
        CardText.gameObject.SetActive(!sprite);
        ProfileImage.gameObject.SetActive(!!sprite);
        ProfileImage.sprite = sprite;
    }

    
    public void ShowEnchantUI(bool show)
    {
        // Runs even when hiding, so the panel's contents are current before the next show.
        Enchant.Refresh();
        Enchant.gameObject.SetActive(show);
    }
    public void UpdateEnchantUI(DamageType selected)
    {
        Enchant.UpdateUI(selected);
    }
    public void UpdateEnchantUI(PlayerController tg)
    {
        Enchant.UpdateUI(tg);
    }
    public void UpdateEnchantUI(PlayerController target, DamageType selected)
    {
        Enchant.UpdateUI(target, selected);
    }

}
