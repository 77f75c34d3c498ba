/*
 * Runs a close-range kick: the attacker stands still, winds up, then for a short window applies
 * fire damage to TargetCollider on every fixed step. A RunDelayed chain of windup, kick, recover
 * and complete drives the WindingUp, Kicking and CoolingDown flags. OnAttackCompleted clears them
 * whether the chain finishes or Interrupt ends it early.
 */
using System.Linq;
using Configuration;
using UnityEngine;
using UnityEngine.Rendering;

namespace Attacks.Boss1
{
    public class Boss1Kick : Boss1BaseAttack
    {
        [SerializeField] private float _Damage = 3f;
        [SerializeField] private float _WindupTime = 0.3f;
        [SerializeField] private float _KickTime = 0.3f;
        [SerializeField] private float _KickDamageTime = 0.2f;
        [SerializeField] private float _RecoverTime = 1f;

        public float Damage
        {
            get { return GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.Kick.Damage"); }
            set { _Damage = value; }
        }

        public float WindupTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.Kick.WindupTime"); }
        }
        
        public float KickTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.Kick.KickTime"); }
        }
        
        public float KickDamageTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.Kick.KickDamageTime"); }
        }
        
        public float RecoverTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.Kick.RecoverTime"); }
        }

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

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }

        private bool Kicking;

        /// <summary>
        /// Throttles the punch sound to one play per 0.15 s while Kicking; starting at zero, the
        /// first kicking step plays it at once.
        /// </summary>
        float _nextSoundTime = 0f;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            
            if (Kicking)
            {
                if (_nextSoundTime < Time.timeSinceLevelLoad)
                {
                    SoundManager.PlaySpatialSound(transform.position,
                        "Sounds/Bosses/Boss1/Boss1_Punch", null,
                        MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                    _nextSoundTime = Time.timeSinceLevelLoad + 0.15f;
                }
                // Full Damage is passed on every fixed step, not scaled by step length, so a 0.2 s
                // window at a 0.02 s step makes about ten calls.
                ApplyDamage(TargetCollider, Damage, false, DamageType.Fire);
            }
        }

        private void StartWindup()
        {
            WindingUp = true;
            
            RunDelayed(StartKick, WindupTime);
        }

        private void StartKick()
        {
            Kicking = true;
            WindingUp = false;
            
            ScreenShake.AddScreenShake(5f, 0.5f, 5f);

            // Kicking lasts min(KickDamageTime, KickTime), which is 0.2 s with defaults, ending
            // before StartRecover at 0.3 s.
            RunDelayed(() =>
            {
                Kicking = false;
            }, Mathf.Min(KickDamageTime, KickTime));
            
            RunDelayed(StartRecover, KickTime);
        }

        private void StartRecover()
        {
            CoolingDown = true;
            
            RunDelayed(CompleteAttack, RecoverTime);
        }
    }
}
