/*
 * Runs a lunge: during windup the attacker stands still with a direction locked toward a picked
 * target, and during the kick it moves along that direction at LungeSpeed. Meanwhile fire damage
 * is applied to TargetCollider in a window that can start late. UpdateMove is called from both
 * Update and FixedUpdate and turns the WindingUp and CoolingDown flags into the desired move. A
 * RunDelayed chain of windup, kick, recover and complete sets those flags.
 */
using System.Linq;
using Configuration;
using UnityEngine;
using UnityEngine.Rendering;

namespace Attacks.Boss1
{
    public class Boss1LungeKick : Boss1BaseAttack
    {
        [SerializeField] private float _KickDamageDelay = 0f;
        
        [SerializeField] private float _LungeSpeed = 1f;
        [SerializeField] private float _Damage = 3f;
        [SerializeField] private float _WindupTime = 0.3f;
        [SerializeField] private float _KickTime = 0.3f;
        [SerializeField] private float _KickDamageTime = 0.2f;
        [SerializeField] private float _RecoverTime = 1f;

        public float LungeSpeed
        {
            get { return GlobalConfig.GetConfiguredOverride(_LungeSpeed, "Boss1.Attacks.LungeKick.LungeSpeed"); }
        }
        public float Damage
        {
            get { return GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.LungeKick.Damage"); }
            set { _Damage = value; }
        }

        public float WindupTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.LungeKick.WindupTime"); }
        }
        
        public float KickTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.LungeKick.KickTime"); }
        }


        public float KickDamageDelay
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageDelay, "Boss1.Attacks.LungeKick.KickDamageDelay"); }
        }
        
        public float KickDamageTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.LungeKick.KickDamageTime"); }
        }
        
        public float RecoverTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.LungeKick.RecoverTime"); }
        }

        /// <summary>
        /// Unit direction toward the target, fixed once in StartWindup; the lunge does not follow
        /// the target afterwards.
        /// </summary>
        private Vector2 MoveVector = Vector2.zero;

        public override void SetupAttack()
        {
            base.SetupAttack();
            
            StartWindup();
        }

        public override void Interrupt()
        {
            base.Interrupt();
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            base.OnAttackCompleted();
            
            CoolingDown = false;
            WindingUp = false;
            Kicking = false;
        }

        private void UpdateMove()
        {
            // Movement happens only while neither flag is set, which within the chain is the
            // KickTime span from StartKick to StartRecover; with LungeSpeed 1 the desired move is
            // the unit direction itself.
            if (!WindingUp && !CoolingDown)
                Player.Move.DesiredMove = MoveVector * LungeSpeed;
            else
                Player.Move.DesiredMove = Vector2.zero;
        }

        public override void Update()
        {
            UpdateMove();
        }

        private bool Kicking;

        public override void FixedUpdate()
        {
            UpdateMove();
            base.FixedUpdate();
            
            if (Kicking)
            {
                ApplyDamage(TargetCollider, Damage, false, DamageType.Fire);
            }
        }

        private void StartWindup()
        {
            PlayerController target = PickTarget();
            // If the target sits on the attacker, normalized yields the zero vector and the lunge
            // stays in place.
            MoveVector = (target.transform.position - transform.position).normalized;
            
            WindingUp = true;
            
            RunDelayed(StartKick, WindupTime);
        }

        private void StartKick()
        {
            // The sound handle is kept so the damage-window close can fade it out.
            AudioSource snd = SoundManager.PlaySpatialSound(transform.position,
                "Sounds/Bosses/Boss1/Boss1_Lunge", null,
                MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

            WindingUp = false;
            
            ScreenShake.AddScreenShake(5f, 0.65f, 4f);

            // If KickDamageDelay exceeds the damage window, the off callback waits for it, so the
            // window is empty rather than lasting until completion.
            RunDelayed(() => { Kicking = true; }, KickDamageDelay);

            // With delay 0.1, damage time 0.2 and kick time 0.3, damage is on from 0.1 s to 0.2 s
            // after the kick starts, and the fade begins at 0.2 s.
            RunDelayed(() =>
            {
                snd.FadeOut(1f);
                Kicking = false;
            }, Mathf.Max(KickDamageDelay, Mathf.Min(KickDamageTime, KickTime)));
            
            RunDelayed(StartRecover, KickTime);
        }

        private void StartRecover()
        {
            CoolingDown = true;
            
            RunDelayed(CompleteAttack, RecoverTime);
        }
    }
}
