using UnityEngine;

/// <summary>
/// Moves a character each physics step at DesiredMove (a velocity), plus the pushes added that
/// step; a dash replaces DesiredMove for its duration.
/// </summary>
public class MovementComponent : MonoBehaviour
{
    public Vector2 DesiredMove { get; set; }

    /// <summary>
    /// The character's own walking is blocked; attacks and dashes still move it.
    /// </summary>
    public bool PreventWalk { get; set; }

    private Vector2 _push;
    private Vector2 _dashVelocity;
    private float _dashEnd = float.NegativeInfinity;

    public bool IsDashing => Time.time < _dashEnd;

    public void AddForce(Vector2 force)
    {
        _push += force;
    }

    public void Dash(Vector2 velocity, float time)
    {
        _dashVelocity = velocity;
        _dashEnd = Time.time + time;
    }

    private void FixedUpdate()
    {
        var velocity = (IsDashing ? _dashVelocity : DesiredMove) + _push;
        _push = Vector2.zero;
        var body = GetComponent<Rigidbody2D>();
        if (body)
            body.velocity = velocity;
        else
            transform.position += (Vector3)(velocity * Time.deltaTime);
    }
}
