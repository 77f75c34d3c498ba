/*
 * Adds UI audio to a Button. A click sound plays through an onClick listener that is added in
 * OnEnable and removed in OnDisable. A select sound plays on the frame the EventSystem's selection
 * moves onto this object, which Update detects by comparing against the previous frame. Both clips
 * come from Inspector overrides or are loaded from Resources by default path. Volume and Pitch
 * apply to both clips.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour {
    public const string DefaultButtonSound = "Sounds/UI/UI_Click_Tap_Hybrid_mono";
    public const string DefaultButtonSelectSound = "Sounds/UI/UI_Click_Cut_mono";

    [SerializeField]
    private AudioClip _overrideClick;
    [SerializeField]
    private AudioClip _overrideSelect;

    public AudioClip Clicked {
        get {
            // A loaded clip is cached in the override field. If the load returns nothing, the load
            // is tried again on the next access.
            if (!_overrideClick) {
                _overrideClick = Resources.Load<AudioClip>(DefaultButtonSound);
            }
            return _overrideClick;
        }
    }


    public AudioClip Selected {
        get {
            if (!_overrideSelect) {
                _overrideSelect = Resources.Load<AudioClip>(DefaultButtonSelectSound);
            }
            return _overrideSelect;
        }
    }

    void PlayClickSound() {
        if (Clicked) {
            SoundManager.PlayNonSpatialSound(Clicked, Volume, Pitch, null);
        }
    }

    void PlaySelectSound() {
        if (Selected) {
            SoundManager.PlayNonSpatialSound(Selected, Volume, Pitch, null);
        }
    }


    UnityEngine.UI.Button _btn;
    public UnityEngine.UI.Button Button {
        get {
            if (!_btn) {
                _btn = GetComponent<UnityEngine.UI.Button>();
            }
            return _btn;
        }
    }

    void OnEnable() {
        Button.onClick.AddListener(PlayClickSound);
        // Clearing this means an object that is still selected when re-enabled plays the select
        // sound again.
        _wasSelected = false;
    }

    void OnDisable() {
        Button.onClick.RemoveListener(PlayClickSound);
    }

    bool _wasSelected;
    void Update() {
        // Without an EventSystem, _wasSelected keeps its old value.
        if (EventSystem.current) {
            var selected = EventSystem.current.currentSelectedGameObject == gameObject;
            if (selected && !_wasSelected) {
                PlaySelectSound();
            }
            _wasSelected = selected;
        }
    }

    public float Volume = 1;
    public float Pitch = 1;

}
