/*
 * Gives a healer minion its particle stream and a state machine that runs only Boss2_HealPhase.
 * Boss decides which creature that state heals.
 */
using Attacks.Boss1;
using Attacks.Boss2;
using AI.Boss2;
using UnityEngine;


public class Boss2_HealAttackAssignment : AttackAssignment
{
    public ParticleSystem HealParticles;
    [SerializeField] private PlayerController _boss;

    /// <summary>
    /// Found on demand: first a Boss2AttackAssignment in the scene, then a Boss3AttackAssignment.
    /// The result is cached, and the search runs again while no boss is found. The setter assigns a
    /// boss directly.
    /// </summary>
    public PlayerController Boss
    {
        get
        {
            if (!_boss)
            {
                Boss2AttackAssignment assign = FindObjectOfType<Boss2AttackAssignment>();
                if (assign)
                {
                    _boss = assign.Player;
                }
                else
                {
                    Boss3AttackAssignment assign3 = FindObjectOfType<Boss3AttackAssignment>();
                    if (assign3)
                    {
                        _boss = assign3.Player;
                    }
                }
            }

            return _boss;
        }
        set { _boss = value; }
    }
    
    protected override void InternalAttackAssign()
    {
        BossInputController inputController = GetComponent<BossInputController>();
        inputController.Machine.AddState<Boss2_HealPhase>();
        inputController.Machine.SetState<Boss2_HealPhase>();
    }
}
