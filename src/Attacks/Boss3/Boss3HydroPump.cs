/*
 * Fires one aimed water beam. The windup picks a target and, at 80 % of the windup, locks onto the
 * centre of its collider. The beam then shows as a two-point LineRenderer from the laser origin,
 * and FixedUpdate applies damage along it for LaserTime before a short recovery. The line renderer
 * and particle system are built or fetched lazily on first use. The charge sound and the beam
 * sound share one AudioSource field, so each phase stops the previous sound. With the defaults a
 * run lasts 2 + 1.5 + 0.4 = 3.9 s.
 */
using System;
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3Hydropump : Boss3BaseAttack
    {
        private float LaserDamage
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(10f, "Boss3.Attacks.Hydropump.LaserDamage");
            }
        }
        
        private float LaserSize
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(1f, "Boss3.Attacks.Hydropump.LaserSize");
            }
        }

        private float WindupTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(2f, "Boss3.Attacks.Hydropump.WindupTime");
            }
        }

        private float LaserTime
        {
            get
            {
                // The beam duration is read from the KickTime key.
                return Configuration.GlobalConfig.GetConfiguredOverride(1.5f, "Boss3.Attacks.Hydropump.KickTime");
            }
        }

        private float RecoverTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(0.4f, "Boss3.Attacks.Hydropump.RecoverTime");
            }
        }

        private LineRenderer _lineRenderer;

        public LineRenderer Laser
        {
            get
            {
                // Created on first use as a hidden child of the boss with world-space points.
                // Setting the tint through material gives this renderer its own copy of the shared
                // laser material.
                if (!_lineRenderer)
                {
                    var obj = new GameObject();
                    obj.transform.parent = Player.transform;
                    _lineRenderer = obj.AddComponent<LineRenderer>();
                    _lineRenderer.useWorldSpace = true;
                    _lineRenderer.enabled = false;
                    _lineRenderer.sharedMaterial = Resources.Load<Material>("Materials/LaserMaterial");
                    _lineRenderer.sortingOrder = 10;
                    _lineRenderer.material.SetColor("_TintColor", Assignment.LaserColor);
                }
                return _lineRenderer;
            }
        }

        private ParticleSystem _emitPart;

        public ParticleSystem EmitParticles
        {
            get
            {
                if(!_emitPart)
                {
                    // Stays null when the laser origin has no particle system, which is why
                    // callers test it before use.
                    _emitPart = Assignment.LaserOrigin.GetComponent<ParticleSystem>();
                }
                return _emitPart;
            }
        }

        /// <summary>
        /// Not cleared when the attack completes, so a later run reuses it while it still exists
        /// and picks a new one only otherwise.
        /// </summary>
        public PlayerController Target;

        private void ShowLaser()
        {
            if (EmitParticles)
            {
                EmitParticles.Play();
            }
            Laser.enabled = true;
            Laser.startWidth = LaserSize;
            Laser.endWidth = LaserSize;
        }

        private void HideLaser()
        {
            if (EmitParticles)
            {
                EmitParticles.Stop();
            }
            Laser.enabled = false;
        }

        private void SetLaserPoints(Vector3 start, Vector3 end)
        {
            // Both ends take the smaller of the two z values so the beam lies flat in one plane.
            var minZ = Mathf.Min(start.z, end.z);

            start.z = minZ;
            end.z = minZ;

            Laser.positionCount = 2;
            Laser.SetPosition(0, start);
            Laser.SetPosition(1, end);
        }

        public PlayerController PickTarget()
        {
            return PlayerManager.GetRandomEnemy(Player.Team);
        }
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
            HideLaser();
            CoolingDown = false;
            WindingUp = false;
            _Following = false;
        }

        

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }
        public override void FixedUpdate()
        {
            if (Laser.enabled)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the damage rate is
                // LaserDamage per second. With the default 10 and a 0.02 s step, each tick deals
                // 0.2 along the ray from the first point toward the second.
                var hit = ApplyDamage(Laser.GetPosition(0), Laser.GetPosition(1) - Laser.GetPosition(0), LaserDamage * Time.deltaTime, true, DamageType.Water);
                // A hit gives the stronger 0.3 shake and skips the weaker 0.15 one.
                if (hit)
                {
                    ScreenShake.AddScreenShake(2, 0.3f, 2f);
                    return;
                }
                ScreenShake.AddScreenShake(2, 0.15f, 2f);
            }
        }

        [SerializeField]
        private bool _Following;
        /// <summary>
        /// Fraction of the windup after which the aim point is sampled. With the default 2 s windup
        /// the aim locks at 1.6 s, 0.4 s before the beam fires.
        /// </summary>
        private float PercentageOfWindupForTargetPick = 0.8f;
        [SerializeField]
        private AudioSource LaserSoundPlayer;
        [SerializeField]
        private Vector3 tarPos = Vector3.zero;

        void StartWindup()
        {
            if(!Target)
            {
                Target = PickTarget();
            }
            if (!Target)
            {
                CompleteAttack();
                return;
            }
            LaserSoundPlayer = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss3/Boss3_HydropumpChargeUp_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            Player.Anim.WindingUp = true;
            _Following = true;
            RunDelayed(() =>
            {
                if (!IsCurrentAttack || Target == null)
                {
                    return;
                }
                var col = Target.GetComponentInChildren<Collider2D>();
                // Only this sample sets the aim, so the target's later movement is not followed.
                // If the target is gone at that moment, tarPos keeps its previous value.
                tarPos = col.bounds.center; 
            }, PercentageOfWindupForTargetPick * WindupTime);
            RunDelayed(() =>
            {
                StartKick();
            }, WindupTime);
        }

        void StartKick()
        {
            if (!IsCurrentAttack)
            {
                return;
            }

            LaserSoundPlayer.Stop();
            LaserSoundPlayer = null;

            LaserSoundPlayer = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss3/Boss3_Hydropump_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            ShowLaser();
            
            var start = Assignment.LaserOrigin.position;
            start.z = Mathf.Min(start.z, tarPos.z);
            // The direction is flattened to x and y and stretched to 1000 units so the beam runs
            // far past the aim point. If the aim point matches the origin in x and y, Normalize
            // gives zero and the beam has no length.
            var dir = tarPos - start;
            dir.z = 0f;
            dir.Normalize();
            SetLaserPoints(start, start + dir * 1000f);
            ScreenShake.AddScreenShake(2f, 0.5f, 6);
            Player.Anim.WindingUp = false;
            if(EmitParticles)
            {
                // Stopping emission one particle lifetime early lets the last particles die out
                // about when the beam hides. For example, with a 0.5 s lifetime and the default
                // 1.5 s beam, emission stops at 1.0 s.
                RunDelayed(() =>
                {
                    EmitParticles.Stop();
                }, LaserTime - EmitParticles.main.startLifetime.constant);
            }
            RunDelayed(() =>
            {
                StartRecover();
            }, LaserTime);

        }

        void StartRecover()
        {
            if (!IsCurrentAttack)
            {
                return;
            }
            LaserSoundPlayer.Stop();
            LaserSoundPlayer = null;
            HideLaser();
            Player.Anim.CoolingDown = true;
            RunDelayed(() =>
            {
                if (!IsCurrentAttack)
                {
                    return;
                }

                Player.Anim.CoolingDown = false;
                CompleteAttack();
            }, RecoverTime);
        }
    }
}
