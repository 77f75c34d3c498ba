/*
 * Registers the boss's nine attacks as light-only attack pairs and adds the four phase states to
 * the input controller's machine, starting in Phase0. The registration order gives each attack the
 * number in its AttackIndex entry, which the AI passes to SetAttackMode. SetupColliders enables
 * one of two body colliders based on the current animator phase.
 */
using Attacks.Boss1;
using UnityEngine;
using UnityEngine.Audio;
using AI.Boss1;

public class Boss1AttackAssignment : AttackAssignment
{
    /// <summary>
    /// The order must match the AddAttackPairOnlyLight calls below, since the AI casts these values
    /// to slot numbers.
    /// </summary>
    public enum AttackIndex
    {
        Kick,
        LungeKick,
        FireRing,
        TrailBlazer,
        AirCutter,
        Crack,
        Slam,
        Swoop,
        Firestorm
    }

    protected override void InternalAttackAssign()
    {
        Player.AddAttackPairOnlyLight<Boss1Kick>();//0
        Player.AddAttackPairOnlyLight<Boss1LungeKick>();//1
        Player.AddAttackPairOnlyLight<Boss1Ring>();//2
        Player.AddAttackPairOnlyLight<Boss1Trailblazer>();//3
        Player.AddAttackPairOnlyLight<Boss1Cutter>();//4
        Player.AddAttackPairOnlyLight<Boss1Crack>();//5
        Player.AddAttackPairOnlyLight<Boss1Slam>();//6
        Player.AddAttackPairOnlyLight<Boss1Swoop>();//7
        Player.AddAttackPairOnlyLight<Boss1Firestorm>();//8

        var inputController = GetComponent<BossInputController>();
        inputController.Machine.AddState<AI.Boss1.Boss1Phase0>();
        inputController.Machine.AddState<AI.Boss1.Boss1Phase1>();
        inputController.Machine.AddState<AI.Boss1.Boss1Phase2>();
        inputController.Machine.AddState<AI.Boss1.Boss1Phase3>();
        // States must be added before SetState can select one.
        inputController.Machine.SetState<AI.Boss1.Boss1Phase0>();
    }

    public AudioSource Music;
    public ParticleSystem FlameRingParticleSystem;
    public Transform TrailblazerOrigin;
    public Transform CutterOrigin;
    public Transform FirestormOrigin;
    public Transform SwoopNWOrigin;
    public Transform SwoopNEOrigin;
    public Transform SwoopSWOrigin;
    public Transform SwoopSEOrigin;
    public GameObject Phase1Collider;
    public GameObject Phase3Collider;

    public float FirestormMinX;
    public float FirestormMaxX;

    /// <summary>
    /// Phase 2 (the Phase3 state) uses Phase3Collider, and every other phase uses Phase1Collider.
    /// Without an AnimatorPhaseAssignment nothing changes.
    /// </summary>
    public void SetupColliders()
    {
	    var p = GetComponent<AnimatorPhaseAssignment>();
	    if (p)
	    {
		    var phase = p.Phase;
			Phase1Collider.SetActive(phase != 2);
			Phase3Collider.SetActive(phase == 2);
	    }
    }
}
