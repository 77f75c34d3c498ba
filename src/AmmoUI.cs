/*
 * Keeps a row of child icons whose count follows the player's ammo count, and gives each icon the
 * sprite for the player's selected magic type. OnEnable adopts any Image children that already
 * exist. Each Update first swaps every icon's sprite if the selection has changed since the last
 * frame. It then destroys icons from the end of the list, or clones Prototype, until the list
 * length matches Value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AmmoUI : MonoBehaviour {
    public List<Sprite> Images;
    public GameObject Prototype;
    [SerializeField]
    private PlayerController _player;
    public List<Image> SpawnedImages;
    /// <summary>
    /// Starts at DamageType.Count, so the first Update refreshes the sprites unless the selection
    /// equals that value.
    /// </summary>
    DamageType _last = DamageType.Count;
    /// <summary>
    /// The sprite index is the selected type minus one, wrapped by the number of images. For
    /// example, type 3 with 2 images gives (3-1)%2 = 0.
    /// </summary>
    public Sprite CurrentSprite => Images.Count == 0 ? null : Images[((int)Player.PlayerAssignment.SelectedMagicType - 1) % Images.Count];
    public PlayerController Player {
        get {
            // Searches for the player only while none is cached: first through a parent status UI
            // manager, then through a parent PlayerController.
            if (!_player) {
                var psui = GetComponentInParent<PlayerStatusUIManager>();
                if (psui) {
                    _player = psui.Player;
                } else {
                    var plyr = GetComponentInParent<PlayerController>();
                    if (plyr) {
                        _player = plyr;
                    }
                }
            }
            return _player;
        }
        set {
            _player = value;
        }
    }

    [SerializeField]
    private int DebugValue;
    /// <summary>
    /// When the controller is not a player, the Inspector's DebugValue sets the icon count.
    /// </summary>
    public int Value => Player.IsPlayer ? Player.PlayerAssignment.AmmoCount : DebugValue;

    void UpdateImages() {
        foreach (var item in SpawnedImages) {
            item.sprite = CurrentSprite;
        }
    }

    void OnEnable() {
        foreach (Transform item in transform) {
            var img = item.GetComponent<Image>();
            if (img && !SpawnedImages.Contains(img)) {
                SpawnedImages.Add(img);
            }
        }
    }

    void Update() {
        if (!Player || !Player.Alive) return;
        if (_last != Player.PlayerAssignment.SelectedMagicType) {
            UpdateImages();
            _last = Player.PlayerAssignment.SelectedMagicType;
        }
        while (SpawnedImages.Count > Mathf.Max(Value, 0)) {
            Destroy(SpawnedImages[SpawnedImages.Count - 1].gameObject);
            SpawnedImages.RemoveAt(SpawnedImages.Count - 1);
        }
        while (SpawnedImages.Count < Value) {
            var spawn = Instantiate(Prototype, transform);
            var img = spawn.GetComponent<Image>();
            img.sprite = CurrentSprite;
            SpawnedImages.Add(img);
        }
    }
}
