/*
 * Runs a ground slam: the attacker stands still, winds up, then after KickDamageDelay releases an
 * evenly spaced ring of fire projectiles from its position. While Kicking is set, it also applies
 * fire damage to TargetCollider on each fixed step. A RunDelayed chain of windup, kick, recover
 * and complete drives the flags. OnAttackCompleted clears them on completion or interrupt, and the
 * slam sound repeats at most every 0.15 s during the damage window.
 */
using System.Linq;
using Configuration;
using UnityEngine;
using UnityEngine.Rendering;

namespace Attacks.Boss1
{
    public class Boss1Slam : Boss1BaseAttack
    {
        [SerializeField] private float _KickDamageDelay = 0f;
        
        [SerializeField] private float _Damage = 3f;
        [SerializeField] private float _WindupTime = 0.3f;
        [SerializeField] private float _KickTime = 0.3f;
        [SerializeField] private float _KickDamageTime = 0.2f;
        [SerializeField] private float _RecoverTime = 1f;

        public float Damage
        {
            get { return GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.Slam.Damage"); }
            set { _Damage = value; }
        }

        public float WindupTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.Slam.WindupTime"); }
        }
        
        public float KickTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.Slam.KickTime"); }
        }
        
        public float KickDamageTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.Slam.KickDamageTime"); }
        }

        public float KickDamageDelay
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageDelay, "Boss1.Attacks.Slam.KickDamageDelay"); }
        }
        
        public float RecoverTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.Slam.RecoverTime"); }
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
        /// Starts at zero, so the first kicking step plays the slam sound at once.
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
                        "Sounds/Bosses/Boss1/Boss1_Slam", null,
                        MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                    _nextSoundTime = Time.timeSinceLevelLoad + 0.15f;
                }
                // Full Damage is passed on every fixed step of the window, not scaled by step
                // length.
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
            // Kicking and the projectile ring both wait for KickDamageDelay, while WindingUp is
            // cleared right away below, so during a delay neither WindingUp nor Kicking is set.
            RunDelayed(() =>
            {
                Kicking = true;

                GameObject fireProjectile =
                 Resources.Load<GameObject>(Boss1Firestorm.FireProjectile);
                
                int projectiles =
                    GlobalConfig.GetConfiguredOverride(32, "Boss1.Attacks.Slam.ProjectileCount");
                // Copying the count to a float makes i / projectilesF divide in floating point;
                // with ints every angle would be 0. For 32 projectiles the step is 11.25 degrees,
                // giving 0, 11.25, ..., 348.75, and a count of zero or less spawns nothing.
                float projectilesF = projectiles;
                
                for (int i = 0; i < projectiles; i++)
                {
                    float deg = i / projectilesF*360f;                
                    
                    var obj = GameObject.Instantiate(fireProjectile);
                    var proj = obj.GetComponent<Projectile>();
                    proj.transform.position = Attacker.transform.position;
                    proj.transform.localScale *= 2f;
                    // Rotating about the z axis turns each projectile in the 2D plane; no collider
                    // is halved here, so the doubled scale also doubles any prefab collider's
                    // world size.
                    proj.transform.rotation = Quaternion.AngleAxis(deg, Vector3.forward);
                    
                    // Speed and damage come from their own config keys with default 10, separate
                    // from this attack's Damage property.
                    proj.Setup(Attacker, GlobalConfig.GetConfiguredOverride(10, "Boss1.Attacks.Slam.ProjectileSpeed"), GlobalConfig.GetConfiguredOverride(10, "Boss1.Attacks.Slam.ProjectileDamage"), DamageType.Fire, true, null);
                }

            }, KickDamageDelay);
            
            WindingUp = false;
            
            ScreenShake.AddScreenShake(5f, 0.5f, 5f);

            // If KickDamageDelay is past this time, this callback waits for it, so Kicking does
            // not stay on through the recovery.
            RunDelayed(() =>
            {
                Kicking = false;
            }, Mathf.Max(KickDamageDelay, Mathf.Min(KickDamageTime, KickTime)));
            
            // StartRecover runs at KickTime regardless of the delay, so a KickDamageDelay beyond
            // KickTime releases the ring during recovery.
            RunDelayed(StartRecover, KickTime);
        }

        private void StartRecover()
        {
            CoolingDown = true;
            
            RunDelayed(CompleteAttack, RecoverTime);
        }
    }
}
