using UnityEngine;

/// <summary>
/// Floaty's animation: idle, or dead once UseDead is set.
/// </summary>
public class MinimalAnimationController : MonoBehaviour
{
    public bool UseDead;

    private void Update()
    {
        var anim = GetComponentInChildren<Animator>();
        if (anim)
            anim.SetBool("Dead", UseDead);
    }
}
