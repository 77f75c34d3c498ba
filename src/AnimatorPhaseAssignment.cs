/*
 * Copies Phase into the animator's "BossPhase" integer when the component is enabled and again
 * every frame. Changing Phase therefore shows in the animator on the next frame.
 */
using UnityEngine;

public class AnimatorPhaseAssignment : MonoBehaviour {
    PlayerController _player;
    public PlayerController Player {
        get {
            if (!_player) {
                _player = GetComponent<PlayerController>();
            }
            return _player;
        }
    }

    Animator _anim;
    public Animator Anim {
        get {
            if (!_anim) {
                // Prefers the Animator held by the player's Anim wrapper, and falls back to the
                // first Animator among the children.
                if (Player.Anim) {
                    _anim = Player.Anim.Anim;
                } else {
                    _anim = GetComponentInChildren<Animator>();
                }
            }
            return _anim;
        }
    }

    public int Phase;

    private void OnEnable() {
        Anim.SetInteger("BossPhase", Phase);
    }

    // Update is called once per frame
    void Update() {
        Anim.SetInteger("BossPhase", Phase);
    }
}
