/*
 * Runs a minion bite. It fixes a direction toward its assigned target or a random player, waits
 * WindupTime, then lunges for BiteTime while applying holy damage every physics step. It then
 * holds still for RecoverTime and completes. Settings come from configuration with inline
 * defaults, and none of the overrides call the BaseAttack versions.
 */
using UnityEngine;

namespace Attacks.Boss2
{
    public class Boss2BloodBite : BaseAttack
    {
        public float Damage { get { return Configuration.GlobalConfig.GetConfiguredOverride(5f, "Boss2.Minions.Damage_Blood.Damage"); } }
        public float WindupTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(0.3f, "Boss2.Minions.Damage_Blood.WindupTime"); } }
        public float BiteTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(0.3f, "Boss2.Minions.Damage_Blood.BiteTime"); } }
        public float RecoverTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(1f, "Boss2.Minions.Damage_Blood.RecoverTime"); } }
        public float LungeSpeed { get { return Configuration.GlobalConfig.GetConfiguredOverride(20f, "Boss2.Minions.Damage_Blood.LungeSpeed"); } }

        private bool Biting;

        private Boss2_BloodAttackAssignment _assign;
        public Boss2_BloodAttackAssignment Assignment { get {
                if (!_assign) _assign = Player.GetComponent<Boss2_BloodAttackAssignment>();
                return _assign;
            } }
        public override void SetupAttack()
        {
            StartWindup();
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            CoolingDown = WindingUp = Biting = false;
        }

        private Vector2 MoveVector = Vector2.zero;
        private void UpdateMove()
        {
            // Only the bite phase moves, at LungeSpeed (default 20) along MoveVector.
            if (!WindingUp && !CoolingDown)
            {
                Player.Move.DesiredMove = MoveVector * LungeSpeed;
            }
            else
            {
                Player.Move.DesiredMove = Vector2.zero;
            }
        }

        public override void Update()
        {
            UpdateMove();
        }

        public override void FixedUpdate()
        {
            UpdateMove(); //Prevent flickering during motion update

            if (Biting)
            {
                // Tried on every physics step while Biting; the result is not used, so a hit does
                // not end the bite early.
                ApplyDamage(TargetCollider, Damage, false, DamageType.Holy);
            }
        }

        private void StartWindup()
        {
            // Direction is fixed here at the start of the windup; if no player is found,
            // MoveVector keeps its previous value, which is zero on the first attack.
            PlayerController tg = Assignment.Target ? Assignment.Target : PlayerManager.GetRandomPlayer();

            if (tg)
            {
                MoveVector = (tg.transform.position - transform.position).normalized;
            }

            WindingUp = true;

            RunDelayed(() =>
            {
                StartKick();
            }, WindupTime);
        }

        private void StartKick()
        {
            Biting = true;
            WindingUp = false;

            RunDelayed(() =>
            {
                Biting = false;
                StartRecover();
            }, BiteTime);
        }

        private void StartRecover()
        {
            CoolingDown = true;

            RunDelayed(() =>
            {
                CompleteAttack();
            }, RecoverTime);
        }
    }
}
