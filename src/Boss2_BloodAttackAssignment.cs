/*
 * Gives a blood minion its single bite attack and a state machine that holds only
 * Boss2_BloodPhase, which it starts in.
 */
using Attacks.Boss1;
using Attacks.Boss2;
using AI.Boss2;
using UnityEngine;

public class Boss2_BloodAttackAssignment : AttackAssignment
{
    public PlayerController Target;
    protected override void InternalAttackAssign()
    {
        Player.AddAttackPairOnlyLight<Boss2BloodBite>();
        BossInputController inputController = GetComponent<BossInputController>();
        inputController.Machine.AddState<Boss2_BloodPhase>();
        inputController.Machine.SetState<Boss2_BloodPhase>();
    }
}
