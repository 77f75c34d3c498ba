/*
 * Draws a health bar for a target in LateUpdate. A smoothed copy of health drives the fill and the
 * number. The inner image is red, or the target's shield colour while the target is immortal.
 * Optionally the whole bar is shown only while the smoothed value is still catching up after a
 * change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HealthbarUI : MonoBehaviour
{
    public HealthComponent Target;

    public Image ForegroundImage;

    public Image ActualImage;
    public TextMeshProUGUI HealthText;

    public bool OnlyShowOnDamage;

    /// <summary>
    /// Cached images toggled by OnlyShowOnDamage. A list that comes back empty is gathered again on
    /// the next frame.
    /// </summary>
    private System.Collections.Generic.List<Image> Images;

    public float SmoothSpeed = 8;
    private float _smoothValue = float.NegativeInfinity;

    void LateUpdate()
    {
        if (Target)
        {
            // Set ActualImage to Health Color
            if (ActualImage)
            {
                ActualImage.color = Color.red;

                // The shield colour applies only when the target has an immortal
                // ImmortalUntilDamagedByType and also a DamageFlash; otherwise the image stays
                // red.
                ImmortalUntilDamagedByType im = Target.GetComponent<ImmortalUntilDamagedByType>();
                if (im && im.IsImmortal)
                {
                    DamageFlash dmgFlash = Target.GetComponent<DamageFlash>();
                    if (dmgFlash)
                    {
                        ActualImage.color = dmgFlash.ShieldedTarget;
                    }
                }
            }

            // The first frame snaps to the current health, because the field starts at negative
            // infinity, instead of animating up from zero.
            if (_smoothValue < 0)
            {
                _smoothValue = Target.CurrentHealth;
            }
            else
            {
                _smoothValue = Mathf.Lerp(_smoothValue, Target.CurrentHealth, Time.deltaTime * SmoothSpeed);
            }

            if (ForegroundImage)
            {
                // Fill is the fraction of BaseHealth; 30 of 120 gives 0.25.
                ForegroundImage.fillAmount = _smoothValue / Target.BaseHealth;
            }

            if (HealthText)
            {
                HealthText.text = Mathf.RoundToInt(_smoothValue).ToString();
            }

            if (OnlyShowOnDamage)
            {
                // Child images, including inactive ones, are gathered once, and the image on this
                // object, if it has one, is added if it is missing.
                if (Images == null || Images.Count == 0)
                {
                    Images = new System.Collections.Generic.List<Image>(GetComponentsInChildren<Image>(true));
                    var ownImage = GetComponent<Image>();
                    if (ownImage && !Images.Contains(ownImage))
                    {
                        Images.Add(ownImage);
                    }
                }

                // Visible while the smoothed value still differs from health. After a drop from
                // 100 to 80 the bar shows during the slide and hides once the lerp lands
                // approximately on 80, which also makes it appear when healing.
                if (!Mathf.Approximately(_smoothValue, Target.CurrentHealth))
                {
                    foreach (var image in Images)
                    {
                        image.enabled = true;
                    }
                }
                else
                {
                    foreach (var image in Images)
                    {
                        image.enabled = false;
                    }
                }
            }
        }
    }
}
