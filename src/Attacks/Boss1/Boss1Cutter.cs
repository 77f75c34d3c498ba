/*
 * Runs a timed ranged attack: the attacker stands still and fires projectiles from a cutter origin
 * at a picked target. SetupAttack starts a chain of RunDelayed steps. StartWindup sets WindingUp.
 * StartFire sets Flaming and schedules both its end and StartRecover. StartRecover sets
 * CoolingDown and schedules CompleteAttack. While Flaming is set, FixedUpdate spawns one
 * projectile per ProjectileInterval through SpawnProjectile, and OnAttackCompleted clears all
 * three flags, including when Interrupt ends the attack early.
 */
using System.Linq;
using Configuration;
using UnityEngine;

namespace Attacks.Boss1
{
    public class Boss1Cutter : Boss1BaseAttack
    {
        [SerializeField] private float _Damage = 3f;
        [SerializeField] private float _WindupTime = 0.3f;
        [SerializeField] private float _KickTime = 0.3f;
        [SerializeField] private float _KickDamageTime = 0.2f;
        [SerializeField] private float _RecoverTime = 1f;

        [SerializeField] private float _ProjectileInterval = 0.1f;
        [SerializeField] private float _ProjectileSpeed = 5f;

        /// <summary>
        /// Each getter passes its serialized field and a config key to
        /// GlobalConfig.GetConfiguredOverride, so runtime values come from that call rather than
        /// the field alone; the setter writes only the field.
        /// </summary>
        public float Damage
        {
            get { return GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.Cutter.Damage"); }
            set { _Damage = value; }
        }

        public float WindupTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.Cutter.WindupTime"); }
        }
        
        public float KickTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.Cutter.KickTime"); }
        }
        
        public float KickDamageTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.Cutter.KickDamageTime"); }
        }
        
        public float RecoverTime
        {
            get { return GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.Cutter.RecoverTime"); }
        }

        public float ProjectileInterval
        {
            get { return GlobalConfig.GetConfiguredOverride(_ProjectileInterval, "Boss1.Attacks.Cutter.ProjectileInterval"); }
        }
        
        public float ProjectileSpeed
        {
            get { return GlobalConfig.GetConfiguredOverride(_ProjectileSpeed, "Boss1.Attacks.Cutter.ProjectileSpeed"); }
        }
        

        public const string FireProjectile = "Prefabs/Projectiles/FireProjectile";

        /// <summary>
        /// Earliest timeSinceLevelLoad for the next spawn; it starts at zero, so the first fire
        /// phase spawns on its first fixed step.
        /// </summary>
        private float nextSpawn;
        private bool Flaming;
            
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
            // Zeroing the desired move every frame keeps the attacker in place for the whole
            // attack.
            Player.Move.DesiredMove = Vector2.zero;
        }

        private void SpawnProjectile(Vector3 dir)
        {
            GameObject go =
                GameObject.Instantiate(Resources.Load<GameObject>(Boss1Cutter.FireProjectile));

            // Halving the collider and then doubling the object's scale leaves the collider's
            // world size as in the prefab while the visual is twice as large; the collider is
            // touched only if one exists.
            Projectile proj = go.GetComponent<Projectile>();
            var coll = proj.GetComponentInChildren<CapsuleCollider2D>();
            
            if (coll)
            {
                coll.size /= 2f;
            }
            
            
            // The right assignment comes last and sets the final rotation, so the projectile's
            // local x axis points along dir.
            go.transform.up = Vector2.up;
            go.transform.right = dir;
            
            go.transform.position = Assignment.CutterOrigin.position;
            go.transform.localScale *= 2f;

            SoundManager.PlaySpatialSound(go.transform.position,
                "Sounds/Bosses/Boss1/Boss1_AirCutter", null,
                MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            
            proj.Setup(this.Attacker, this.ProjectileSpeed, this.Damage, DamageType.Fire, true,
                "Sounds/Player/Fireball hit");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Spawns are gated by time, not step count: with the 0.1 s interval and 0.2 s default
            // window, about two or three projectiles come out.
            if (Flaming && nextSpawn < Time.timeSinceLevelLoad)
            {
                // PickTarget is called on every spawn, and aim is taken from the cutter origin at
                // that moment.
                Vector2 dir = PickTarget().transform.position - Assignment.CutterOrigin.position;

                SpawnProjectile(dir);

                Player.Anim.LookDirection = dir;
                
                nextSpawn = Time.timeSinceLevelLoad + ProjectileInterval;
                
                ScreenShake.AddScreenShake(2f, 2f, 4f);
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

            // Firing stops after the shorter of KickDamageTime and KickTime; with defaults it
            // stops at 0.2 s, recovery starts at 0.3 s and CompleteAttack runs at 1.3 s after fire
            // began.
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
