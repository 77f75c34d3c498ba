/*
 * Sets up the boss. It registers its light attack slots in a fixed order and builds its AI state
 * machine: four phases starting at DemoBossPrePhase, or a single BossAIState when isTutorial is
 * set.
 */
using Attacks.Boss0;
using UnityEngine;

public class DemoBossAttackAssignment : AttackAssignment
{
	public ParticleSystem ExplosionParticles;
	public ParticleSystem ExplosionBoomParticles;
	public ParticleSystem WhirlpoolParticles;
	public GameObject TentaclePrefab;
	public Transform LaserOrigin;

	public AudioSource BossMusic;

	public bool isTutorial;

	protected override void InternalAttackAssign()
	{
		// The order sets each attack's slot index, which lookups such as
		// LightAttacks[(int)DemoBossAttack.Punch] depend on. Plain BaseAttack entries fill slots
		// that BeginAttack refuses to start.
		Player.AddAttackPairOnlyLight<Boss0Punch>();
		Player.AddAttackPairOnlyLight<Boss0Drill>();
		Player.AddAttackPairOnlyLight<Boss0Slam>();
		Player.AddAttackPairOnlyLight<Boss0Whirlpool>();
		Player.AddAttackPairOnlyLight<Boss0Laser>();
		Player.AddAttackPairOnlyLight<BaseAttack>();
		Player.AddAttackPairOnlyLight<Boss0Explosion>();
		Player.AddAttackPairOnlyLight<BaseAttack>();
		Player.AddAttackPairOnlyLight<BaseAttack>();

		// cont is used without a null check, so a BossInputController has to be on the same
		// object.
		BossInputController cont = GetComponent<BossInputController>();
		if (!isTutorial)
		{
			cont.Machine.AddState<AI.DemoBoss.DemoBossPrePhase>();
			cont.Machine.AddState<AI.DemoBoss.DemoBossPhase1>();
			cont.Machine.AddState<AI.DemoBoss.DemoBossPhase2>();
			cont.Machine.AddState<AI.DemoBoss.DemoBossPhase3>();
			cont.Machine.SetState<AI.DemoBoss.DemoBossPrePhase>();
		}
		else
		{
			cont.Machine.AddState<AI.BossAIState>();
			cont.Machine.SetState<AI.BossAIState>();
		}
	}
}
