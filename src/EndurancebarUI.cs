/*
 * Draws an endurance bar for a target in LateUpdate. A smoothed copy of the endurance value drives
 * the fill and the number. While the target cannot recover yet, the inner image blinks white every
 * half second and the bar shows full. The inner image is found lazily among the foreground's
 * children, and its starting colour is captured once and restored when the lock-out ends.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EndurancebarUI : MonoBehaviour
{
    public EnduranceComponent Target;

    public Image ForegroundImage;
    [FormerlySerializedAs("ActualImage")] [SerializeField] private Image _actualImage;
    
    public TextMeshProUGUI EnduranceText;

    /// <summary>
    /// Falls back to the first child of ForegroundImage that has an Image and caches it. If no
    /// child has one, it stays null.
    /// </summary>
    public Image ActualImage
    {
        get
        {
            if (!_actualImage)
            {
                foreach (Transform tr in ForegroundImage.transform)
                {
                    Image img;
                    if ((img = tr.GetComponent<Image>()))
                    {
                        _actualImage = img;
                        break;
                    }
                }
            }

            return _actualImage;
        }
    }

    public bool OnlyShowOnDamage;

    public float SmoothSpeed = 8;
    private float _smoothValue = float.NegativeInfinity;

    /// <summary>
    /// Serialized together with the captured colour, so once set, the start colour is not read from
    /// the image again.
    /// </summary>
    [SerializeField] [HideInInspector] bool _hasInit = false;
    [SerializeField] [HideInInspector] private Color _startColor;

    private bool _wasLockedOut = false;
    private int offset;

    void LateUpdate()
    {
        if (!_hasInit)
        {
            _startColor = ActualImage.color;
            _hasInit = true;
        }

        if (Target)
        {
            // The target is locked out while its InsufficientRecoverTime lies ahead of the level
            // clock.
            var lockedOut = Target.InsufficientRecoverTime > Time.timeSinceLevelLoad;
            if (_wasLockedOut != lockedOut)
            {
                _wasLockedOut = lockedOut;
                // Resets the blink phase on each change of lock-out state so the image starts
                // visible. At the moment of change, with r = round(2t), offset equals r % 2, so
                // (offset + r) % 2 is 0 for both even and odd r, and the parity then flips every
                // half second.
                offset = Mathf.RoundToInt(Time.timeSinceLevelLoad * 2) % 2;
            }

            // The first frame snaps to the real value, because the field starts at negative
            // infinity, instead of sliding up from zero. After that, each frame closes deltaTime *
            // SmoothSpeed of the gap; at 60 fps with speed 8 that is about 13%.
            if (_smoothValue < 0)
            {
                _smoothValue = Target.CurrentEndurance;
            }
            else
            {
                _smoothValue = Mathf.Lerp(_smoothValue, Target.CurrentEndurance, Time.deltaTime * SmoothSpeed);
            }

            if (ForegroundImage)
            {
                // Fill is the fraction of BaseEndurance; 50 of 200 gives 0.25.
                ForegroundImage.fillAmount = _smoothValue / Target.BaseEndurance;
            }

            if (EnduranceText)
            {
                EnduranceText.text = Mathf.RoundToInt(_smoothValue).ToString();
            }

            if (lockedOut)
            {
                var col = Color.white;
                if ((offset + Mathf.RoundToInt(Time.timeSinceLevelLoad * 2)) % 2 != 0)
                {
                    col.a = 0;
                }
                ActualImage.color = col;

                ForegroundImage.fillAmount = 1;
            }
            else
            {
                ActualImage.color = _startColor;
            }
        }
    }
}
