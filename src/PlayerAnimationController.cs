/*
 * Each LateUpdate pushes the owning PlayerController's state into the sprite Animator. It flips
 * the sprite's x scale toward the look or move direction, sets playback speed from an override or
 * from walking speed, and writes the pose booleans. The Animator and the controller are found
 * lazily and cached.
 */
using UnityEngine;

/// <summary>
/// Drives a character's sprite Animator: facing (the sign of its x scale), playback speed and the
/// pose flags the attacks and AI set.
/// </summary>
public class PlayerAnimationController : MonoBehaviour
{
    [SerializeField]
    private Animator _anim;

    private PlayerController _player;
    /// <summary>
    /// -1 means no override; any value of 0 or more is reapplied every frame.
    /// </summary>
    private float _speedOverride = -1;

    public Animator Anim
    {
        get
        {
            if (!_anim)
                _anim = GetComponentInChildren<Animator>(true);
            return _anim;
        }
    }

    private PlayerController Player
    {
        get
        {
            if (!_player)
                _player = GetComponentInParent<PlayerController>();
            return _player;
        }
    }

    public bool Stunned { get; set; }
    public bool WindingUp { get; set; }
    public bool CoolingDown { get; set; }
    public bool Attacking => Player && Player.Attacker && Player.Attacker.HasActiveAttack;

    public Vector2 LookDirection { get; set; } = Vector2.right;
    public bool CustomLookDirection { get; set; }
    public bool ConfigEnableSpeedModulation { get; set; } = true;
    public bool ConfigEnableMoveDirectionFlip { get; set; } = true;

    public void OverrideSpeed(float speed)
    {
        _speedOverride = speed;
        if (Anim)
            Anim.speed = speed;
    }

    public void ResetSpeed()
    {
        _speedOverride = -1;
        if (Anim)
            Anim.speed = 1;
    }

    private void LateUpdate()
    {
        if (!Anim)
            return;
        var move = Player && Player.Move ? Player.Move.DesiredMove : Vector2.zero;
        var facing = CustomLookDirection ? LookDirection : move;
        // Below 0.01 the last facing is kept, so a character that stops keeps looking the same
        // way.
        if (ConfigEnableMoveDirectionFlip && Mathf.Abs(facing.x) > 0.01f)
        {
            var scale = Anim.transform.localScale;
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(facing.x);
            Anim.transform.localScale = scale;
        }
        // A DesiredMove of magnitude 2.5 with MoveSpeed 5 plays at half speed, and Water's 1.5
        // factor gives 7.5 / 5 = 1.5. The Max guards against a zero MoveSpeed. With modulation off
        // and no override, the speed is left as it is.
        if (_speedOverride >= 0)
            Anim.speed = _speedOverride;
        else if (ConfigEnableSpeedModulation && Player && move.sqrMagnitude > 0.01f)
            Anim.speed = move.magnitude / Mathf.Max(Player.MoveSpeed, 0.01f);
        else if (ConfigEnableSpeedModulation)
            Anim.speed = 1;
        Anim.SetBool("Moving", move.sqrMagnitude > 0.01f);
        Anim.SetBool("Attacking", Attacking);
        Anim.SetBool("WindingUp", WindingUp);
        Anim.SetBool("CoolingDown", CoolingDown);
        Anim.SetBool("Stunned", Stunned);
    }
}
