/*
 * Sets up an onion minion on top of the first boss's setup. It registers nine Boss1 light attacks
 * and four Boss1 phase states.
 */
using Attacks.Boss1;
using Attacks.Boss2;
using AI.Boss1;
using AI.Boss2;
using UnityEngine;


public class Boss2_OnionAttackAssignment : Boss1AttackAssignment
{
    /// <summary>
    /// Phase 2 turns on Phase3Collider and turns off Phase1Collider. Any other phase does the
    /// reverse, and nothing changes without an AnimatorPhaseAssignment.
    /// </summary>
    public void SetupColliders()
    {
        AnimatorPhaseAssignment p = GetComponent<AnimatorPhaseAssignment>();
        if (p)
        {
            int phase = p.Phase;
            Phase1Collider.SetActive(phase != 2);
            Phase3Collider.SetActive(phase == 2);
        }
    }

    public enum AttackIndex
    {
        Lash = 0,
        GroundCascade = 1,
        Spin = 2,
        RootSpawn = 3,
    }
    protected override void InternalAttackAssign()
    {
        // The registration order here is kept as written. The states are added before SetState
        // selects Boss1Phase1: an onion skips the fire Guardian's waiting phase and its conversation.
        Player.AddAttackPairOnlyLight<Boss1Kick>();
        Player.AddAttackPairOnlyLight<Boss1LungeKick>();
        Player.AddAttackPairOnlyLight<Boss1Ring>();
        Player.AddAttackPairOnlyLight<Boss1Trailblazer>();
        Player.AddAttackPairOnlyLight<Boss1Cutter>();

        Player.AddAttackPairOnlyLight<Boss1Crack>();
        Player.AddAttackPairOnlyLight<Boss1Slam>();
        Player.AddAttackPairOnlyLight<Boss1Swoop>();
        Player.AddAttackPairOnlyLight<Boss1Firestorm>();
        BossInputController inputController = GetComponent<BossInputController>();
        inputController.Machine.AddState<Boss1Phase0>();
        inputController.Machine.AddState<Boss1Phase1>();
        inputController.Machine.AddState<Boss1Phase2>();
        inputController.Machine.AddState<Boss1Phase3>();
        inputController.Machine.SetState<Boss1Phase1>();
    }
}
