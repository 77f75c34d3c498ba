/*
 * Registers the third boss's ten light-only attacks on the player and builds its AI. The five
 * phase states are added to the input controller's state machine, which is then put in the idle
 * state.
 */
using UnityEngine;

public class Boss3AttackAssignment : AttackAssignment
{
    
    /// <summary>
    /// The ten values follow the same order as the AddAttackPairOnlyLight calls in
    /// InternalAttackAssign, from Whirlpool first to Slap last. The phase states cast these values
    /// to int for their attack entries.
    /// </summary>
    public enum AttackIndex
    {
        Whirlpool,        
        Slice,        
        Hydropump,        
        RootSlam,        
        Leech,        
        MinionSpawn,        
        Trailblazer,        
        Hadouken,        
        MeteorSlam,        
        Slap
        
    }

    // attack
    public Transform LaserOrigin;
    public Color LaserColor;
    public GameObject RootPrefab;
    public GameObject WhirlpoolPrefab;

    public GameObject CurrWhirlpool;
    public GameObject EffectsRoot;
    public System.Collections.Generic.List<GameObject> MinionPrefabs;

    public Transform TrailblazerOrigin;
    public Transform HadoukenOrigin;
    public ParticleSystem FlameRingParticleSystem;


    protected override void InternalAttackAssign()
    {
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3Whirlpool>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3Slice>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3Hydropump>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3RootSlam>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3Leech>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3MinionSpawn>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3Trailblazer>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3Hadouken>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3MeteorSlam>();
        Player.AddAttackPairOnlyLight<Attacks.Boss3.Boss3WeakSlap>();
        
        // Reading Machine creates the state machine on first use.
        BossInputController input = GetComponent<BossInputController>();
        // AddState<T> returns the existing instance when a state of that exact type is already
        // present, so repeating these calls adds no duplicates.
        input.Machine.AddState<AI.Boss3.Boss3PhaseIdle>();
        input.Machine.AddState<AI.Boss3.Boss3Phase1>();
        input.Machine.AddState<AI.Boss3.Boss3Phase2>();
        input.Machine.AddState<AI.Boss3.Boss3Phase3>();
        input.Machine.AddState<AI.Boss3.Boss3WeakPhase>();
        // The boss starts idle, and Boss3PhaseIdle never transitions on its own, so nothing in
        // that state moves the boss on.
        input.Machine.SetState<AI.Boss3.Boss3PhaseIdle>();
    }
}
