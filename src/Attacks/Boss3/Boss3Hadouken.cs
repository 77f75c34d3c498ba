/*
 * Runs a three-phase fire attack through chained delayed callbacks. A windup comes first. Then a
 * short flaming window follows, in which FixedUpdate fires a projectile at a picked target every
 * ProjectileInterval. A recovery ends the attack. The Flaming, WindingUp and CoolingDown flags
 * carry the phase between the timed steps and the per-frame updates. Every step first checks that
 * the attack is still current, so a completed or interrupted run stops advancing. With the
 * defaults a run lasts 0.3 + 0.3 + 1.0 = 1.6 s.
 */
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3Hadouken : Boss3BaseAttack
    {
        /// <summary>
        /// Level time, from Time.timeSinceLevelLoad, after which the next projectile may go out.
        /// Starting at 0 lets the first shot fire on the first flaming step.
        /// </summary>
        private float nextSpawn = 0;

        [SerializeField]
        private float _Damage = 3f;
        /// <summary>
        /// Only this tuning value has a setter, and it writes the serialized field that the getter
        /// passes to GetConfiguredOverride as its fallback.
        /// </summary>
        public float Damage
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss3.Attacks.Hadouken.Damage");
            }
            set
            {
                _Damage = value;
            }
        }

        [SerializeField]
        private float _WindupTime = 0.3f;
        public float WindupTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss3.Attacks.Hadouken.WindupTime");
            }
        }

        [SerializeField]
        private float _KickTime = 0.3f;
        public float KickTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(_KickTime, "Boss3.Attacks.Hadouken.KickTime");
            }
        }

        [SerializeField]
        private float _KickDamageTime = 0.2f;
        public float KickDamageTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss3.Attacks.Hadouken.KickDamageTime");
            }
        }

        [SerializeField]
        private float _RecoverTime = 1.0f;
        public float RecoverTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss3.Attacks.Hadouken.RecoverTime");
            }
        }

        [SerializeField]
        private float _ProjectileInterval = 0.1f;
        public float ProjectileInterval
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(_ProjectileInterval, "Boss3.Attacks.Hadouken.ProjectileInterval");
            }
        }

        [SerializeField]
        private float _ProjectileSpeed = 5f;
        public float ProjectileSpeed
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(_ProjectileSpeed, "Boss3.Attacks.Hadouken.ProjectileSpeed");
            }
        }

        public const string FireProjectile = "Prefabs/Projectiles/FireProjectile";

        /// <summary>
        /// Set by StartFire and cleared by the first delayed step after it; FixedUpdate fires
        /// projectiles only while it holds.
        /// </summary>
        private bool Flaming;

        public override void SetupAttack()
        {
            base.SetupAttack();
            StartWindup();
        }

        /// <summary>
        /// Ends the attack at once; OnAttackCompleted clears all phase flags and each pending step,
        /// finding the attack no longer current, does nothing.
        /// </summary>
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
            // Holding the desired move at zero every frame keeps the boss in place for the whole
            // attack.
            Player.Move.DesiredMove = Vector2.zero;
        }

        #region Projectile
        private void SpawnProjectile(Vector3 dir)
        {
            var projPrefab = Resources.Load<GameObject>(FireProjectile);
            var obj = Object.Instantiate(projPrefab);
            var projectile = obj.GetComponent<Projectile>();
            // The local collider size is halved and the object scale doubled below, so the
            // collider keeps its prefab extent in the world while the visual doubles. For example,
            // at prefab scale 1 a 1×2 collider becomes 0.5×1 locally and 1×2 again at scale 2.
            var col = projectile.GetComponentInChildren<CapsuleCollider2D>();
            if (col)
            {
                col.size = col.size / 2;
            }

            obj.transform.up = Vector2.up;
            // Turns the projectile so its x axis points along dir, the offset from the hadouken
            // origin to the target.
            obj.transform.right = dir;

            obj.transform.position = Assignment.HadoukenOrigin.position;
            obj.transform.localScale *= 2;

            SoundManager.PlaySpatialSound(obj.transform.position, "Sounds/Bosses/Boss1/Boss1_AirCutter", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

            projectile.Setup(Attacker, ProjectileSpeed, Damage, DamageType.Fire, true, "Sounds/Player/Fireball hit");
        }
        #endregion

        #region DelayedActions
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (Flaming)
            {
                if (nextSpawn < Time.timeSinceLevelLoad)
                {
                    var tar = (Vector2) (PickTarget().transform.position - Assignment.HadoukenOrigin.position);
                    SpawnProjectile(tar);
                    Player.Anim.LookDirection = tar;
                    // Each fixed step fires at most one shot, timed from the current time. With
                    // the default 0.1 s interval and a 0.2 s flaming window, that gives roughly
                    // two shots, depending on fixed-step timing.
                    nextSpawn = Time.timeSinceLevelLoad + ProjectileInterval;
                    ScreenShake.AddScreenShake(2f, 2f, 4f);
                }
            }
        }

        void StartWindup()
        {
            WindingUp = true;
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                StartFire();
            }, WindupTime);
        }

        void StartFire()
        {
            Flaming = true;
            WindingUp = false;
            ScreenShake.AddScreenShake(5f, 0.5f, 5f);
            // Taking the smaller of the two times stops the flame no later than recovery starts.
            // With the defaults it stops at 0.2 s while recovery begins at 0.3 s.
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                Flaming = false;
            }, Mathf.Min(KickDamageTime, KickTime));
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                StartRecover();
            }, KickTime);
        }

        void StartRecover()
        {
            CoolingDown = true;
            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                CompleteAttack();
            }, RecoverTime);
        }
        #endregion
    }
}
