/*
 * Runs a flame ring around the attacker: it stands still, winds up, then for a short window emits
 * particles from the assigned ring particle system and applies fire damage to TargetCollider on
 * every fixed step. A RunDelayed chain of windup, fire, recover and complete sets the flags. The
 * ring sound is faded when the window closes.
 */
using System.Linq;
using Configuration;
using UnityEngine;

namespace Attacks.Boss1
{
    public class Boss1Ring : Boss1BaseAttack
    {
        [SerializeField] private float _Damage = 3f;
        [SerializeField] private float _WindupTime = 0.3f;
        [SerializeField] private float _KickTime = 0.3f;
        [SerializeField] private float _KickDamageTime = 0.2f;
        [SerializeField] private float _RecoverTime = 1f;
        
        /// <summary>
        /// FixedUpdate multiplies this by the step length, so it acts as a per-second emission
        /// rate.
        /// </summary>
        [SerializeField] private float _ParticlesPerTick = 50;

        public float Damage
        {
            get { return GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.FlameRing.Damage"); }
            set { _Damage = value; }
        }

        public float WindupTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.FlameRing.WindupTime"); }
        }
        
        public float KickTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.FlameRing.KickTime"); }
        }
        
        public float KickDamageTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.FlameRing.KickDamageTime"); }
        }
        
        public float RecoverTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.FlameRing.RecoverTime"); }
        }

        public float ParticlesPerTick
        {
            get { return GlobalConfig.GetConfiguredOverride(_ParticlesPerTick, "Boss1.Attacks.FlameRing.ParticlesPerTick"); }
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
            Flaming = false;
        }

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }

        private bool Flaming;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            
            if (Flaming)
            {
                // FloorToInt drops the fraction each step, so 50 at a 0.02 s step emits one
                // particle per step, while any rate below 50 at that step emits none.
                Assignment.FlameRingParticleSystem.Emit(Mathf.FloorToInt(ParticlesPerTick * Time.deltaTime));
                
                ScreenShake.AddScreenShake(2f, 0.5f, 8f);
                // Scaling by fixedDeltaTime makes Damage a per-second amount: 3 gives 0.06 per
                // step at 0.02 s, about 0.6 over the 0.2 s default window.
                ApplyDamage(TargetCollider, Damage * Time.fixedDeltaTime, true, DamageType.Fire);
            }
        }

        private void StartWindup()
        {
            WindingUp = true;
            
            RunDelayed(StartFire, WindupTime);
        }

        private void StartFire()
        {
            Flaming = true;
            WindingUp = false;
            
            ScreenShake.AddScreenShake(5f, 0.5f, 5f);

            var snd = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss1/Boss1_FlameRing",
                null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            // Closes after min(KickDamageTime, KickTime), stopping both sound and damage no later
            // than StartRecover.
            RunDelayed(() =>
            {
                snd.FadeOut(1f);
                Flaming = false;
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
