using Attacks.Boss1;
using Attacks.Boss2;
using AI.Boss2;
using UnityEngine;


public class Boss2_ExplodeAttackAssignment : AttackAssignment
{
    public ParticleSystem ExplodeEffect;
    
    protected override void InternalAttackAssign()
    {
        // Registers no attacks. The state is added before SetState selects it.
        BossInputController inputController = GetComponent<BossInputController>();
        inputController.Machine.AddState<Boss2_ExplodePhase>();
        inputController.Machine.SetState<Boss2_ExplodePhase>();
        // The AI stops once the carrot is dead, so its death ticks the state once to set off the blast.
        Player.Health.Death.OnDeath += inputController.Machine.Update;
    }
}
