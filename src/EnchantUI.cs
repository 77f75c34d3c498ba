/*
 * Shows the current target's name and highlights one of the enchantment images in the selected
 * colour. Each UpdateUI overload stores its arguments and then redraws through Refresh.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnchantUI : MonoBehaviour
{
    [Tooltip("Order is: Fire, Water, Holy, Unholy")]
    public List<Image> EnchantmentImages;

    public Color ElementSelectedColor;
    public Color ElementDeselectedColor;
    public DamageType Selected;

    public PlayerController Target;


    public TextMeshProUGUI TargetName;

    /// <summary>
    /// Redraws everything from the stored fields, so it can be called again at any time. The name
    /// label is hidden while there is no target.
    /// </summary>
    public void Refresh()
    {
        if (Target)
        {
            TargetName.gameObject.SetActive(true);
            TargetName.text = Target.gameObject.name;
        }
        else
        {
            TargetName.gameObject.SetActive(false);
        }

        // The image at index (int)Selected - 1 is highlighted. A DamageType whose integer value is
        // 1 lights the first image, and a value of 0 gives -1, which leaves every image in the
        // deselected colour.
        int sel = (int) Selected - 1;

        for (int i = 0; i < EnchantmentImages.Count; i++)
        {
            var img = EnchantmentImages[i];
            if (i == sel)
            {
                img.color = ElementSelectedColor;
            }
            else
            {
                img.color = ElementDeselectedColor;
            }
        }
    }

    public void UpdateUI(PlayerController tg)
    {
        Target = tg;
        Refresh();
    }

    public void UpdateUI(DamageType _sel)
    {
        Selected = _sel;
        Refresh();
    }

    public void UpdateUI(PlayerController tg, DamageType _sel)
    {
        Target = tg;
        Selected = _sel;
        Refresh();
    }
}
