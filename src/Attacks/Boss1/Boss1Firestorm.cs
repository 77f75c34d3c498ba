/*
 * Runs an attack that pulls the attacker toward a firestorm origin and rains projectiles down
 * across a horizontal span. SetupAttack saves the Phase3Collider layer, moves it to
 * NoCollideWithWorld, then starts the same windup, fire, recover and complete chain of RunDelayed
 * steps as Boss1Cutter. OnAttackCompleted restores the saved layer and clears the flags. While
 * Flaming is set, FixedUpdate spawns a row of downward projectiles once per ProjectileInterval,
 * and each column fires only by chance.
 */
using System;
using System.Linq;
using Configuration;
using UnityEngine;

namespace Attacks.Boss1
{
    public class Boss1Firestorm : Boss1BaseAttack
    {
        [SerializeField] private float _Damage = 3f;
        [SerializeField] private float _WindupTime = 0.3f;
        [SerializeField] private float _KickTime = 0.3f;
        [SerializeField] private float _KickDamageTime = 0.2f;
        [SerializeField] private float _RecoverTime = 1f;

        [SerializeField] private float _ProjectileInterval = 0.1f;
        [SerializeField] private float _ProjectileSpeed = 5f;

        [SerializeField] private float _TeleportSpeed = 10f;

        public float Damage
        {
            get { return GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.Firestorm.Damage"); }
            set { _Damage = value; }
        }

        public float WindupTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.Firestorm.WindupTime"); }
        }
        
        public float KickTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.Firestorm.KickTime"); }
        }
        
        public float KickDamageTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.Firestorm.KickDamageTime"); }
        }
        
        public float RecoverTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.Firestorm.RecoverTime"); }
        }

        public float ProjectileInterval
        {
            get { return GlobalConfig.GetConfiguredOverride(_ProjectileInterval, "Boss1.Attacks.Firestorm.ProjectileInterval"); }
        }
        
        public float ProjectileSpeed
        {
            get { return GlobalConfig.GetConfiguredOverride(_ProjectileSpeed, "Boss1.Attacks.Firestorm.ProjectileSpeed"); }
        }

        public float TeleportSpeed
        {
            get { return GlobalConfig.GetConfiguredOverride(_TeleportSpeed, "Boss1.Attacks.Firestorm.TeleportSpeed"); }
        }

        /// <summary>
        /// Layer of Phase3Collider before the attack; it must be read before SetupAttack changes
        /// the layer, or completion would restore NoCollideWithWorld.
        /// </summary>
        private int _oldLayer;

        public override void SetupAttack()
        {
            base.SetupAttack();
            
            _oldLayer = Assignment.Phase3Collider.layer;
            Assignment.Phase3Collider.layer = LayerMask.NameToLayer("NoCollideWithWorld");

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
            Assignment.Phase3Collider.layer = _oldLayer;
            
            CoolingDown = false;
            WindingUp = false;
            Flaming = false;
        }

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }

        private float nextSpawn;
        
        public const string FireProjectile = "Prefabs/Projectiles/FireProjectile";
        private bool Flaming;

        public override void FixedUpdate()
        {
            // Each step moves a fraction Time.deltaTime*TeleportSpeed of the remaining distance;
            // inside FixedUpdate deltaTime is the fixed step, so with a 0.02 s step and speed 10
            // the attacker closes 20% of the gap per step, and at a fraction of 1 or more Lerp
            // clamps and it snaps onto the origin.
            if (Assignment.FirestormOrigin)
            {
                transform.position = Vector3.Lerp(transform.position, Assignment.FirestormOrigin.position, Time.deltaTime*TeleportSpeed);
            }
            
            if (Flaming && nextSpawn < Time.timeSinceLevelLoad)
            {
                // SpawnChance is a percentage: each column rolls in 0 to 100 and spawns when the
                // roll is at or below it, so 50 gives about half the columns and 100 or more gives
                // every column.
                float spawnChance =
                    GlobalConfig.GetConfiguredOverride(50f, "Boss1.Attacks.Firestorm.SpawnChance");
                
                // Columns run from FirestormMinX up to but not including FirestormMaxX, stepping
                // by ProjectileDistance read on every pass; for example, -10 to 10 with step 2
                // gives x = -10, -8, ..., 8, ten columns. The step must be positive for the loop
                // to end.
                for (float x = Assignment.FirestormMinX; x < Assignment.FirestormMaxX; x += GlobalConfig.GetConfiguredOverride(2f, "Boss1.Attacks.Firestorm.ProjectileDistance"))
                {
                    float rand = UnityEngine.Random.Range(0f, 100f);
                    if (rand <= spawnChance)
                    {
                        GameObject go =
                            GameObject.Instantiate(Resources.Load<GameObject>(Boss1Firestorm.FireProjectile));
                        
                        Projectile proj = go.GetComponent<Projectile>();
                        // As in Boss1Cutter, halving the collider against the later doubled scale
                        // keeps the prefab's world hit size.
                        var coll = proj.GetComponentInChildren<CapsuleCollider2D>();
                        
                        if (coll)
                        {
                            coll.size /= 2f;
                        }
                        
                        
                        SoundManager.PlaySpatialSound(go.transform.position,
                            "Sounds/Bosses/Boss1/Boss1_AirCutter", null,
                            MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                        
                        // Each projectile starts at height 30 and, since right is assigned last to
                        // -up, its local x axis points straight down.
                        go.transform.position = new Vector2(x, 30f);
                        go.transform.up = Vector3.right;
                        go.transform.right = -Vector3.up;
                        go.transform.localScale *= 2f;

                        proj.WorldHits = 1;
                        proj.Setup(this.Attacker, this.ProjectileSpeed, this.Damage,
                            DamageType.Fire, true, "Sounds/Player/Fireball hit");
                    }
                }

                // The next row is scheduled only after the whole row is done, whatever the rolls
                // gave, so a row with no spawns still uses up an interval.
                nextSpawn = Time.timeSinceLevelLoad + ProjectileInterval;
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
            
            ScreenShake.AddScreenShake(5f, 0.5f, 1.25f);

            // Firing stops after the shorter of KickDamageTime and KickTime, no later than
            // StartRecover at KickTime.
            RunDelayed(() =>
            {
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
