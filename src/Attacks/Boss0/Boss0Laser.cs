using System;
using System.Linq;
using UnityEngine;

namespace Attacks.Boss0
{
    /// <summary>
    /// Laser: picks a random enemy, locks its aim late in the windup, then fires a fixed straight
    /// beam for LaserTime and deals damage along it each physics step.
    /// </summary>
    public class Boss0Laser : Boss0BaseAttack
    {
        public bool _Following;
        public PlayerController Target;
        private LineRenderer _lineRenderer;
        private ParticleSystem _emitPart;

        [SerializeField]
        private AudioSource LaserSoundPlayer;

        public float Damage
        {
            get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss0.Attacks.LaserDamage"); }
            set { _Damage = value; }
        }
        [SerializeField]
        private float _Damage = 10f;
        //Fraction of the windup after which the target position is locked in
        public float PercentageOfWindupForTargetPick = 0.8f;
        /// <summary>
        /// With the defaults, the aim locks at 0.8 × 2 = 1.6s and the beam fires at 2s.
        /// </summary>
        public float WindupTime = 2f;
        public float LaserTime = 1.5f;
        public float CooldownTime = 0.4f;
        //The amount of units above the target player that the boss should hover
        public float AmountToHoverOverPlayer = 4.5f;
        //The speed at which the boss should move to hover over the target player
        public float TeleportSpeed = 20f;

        public float LaserSize
        {
            get { return Configuration.GlobalConfig.GetConfiguredOverride(_LaserSize, "Boss0.Attacks.Laser.LaserSize"); }
            set { _LaserSize = value; }
        }
        private float _LaserSize = 0.2f;

        /// <summary>
        /// Created lazily as a child of the boss and disabled until ShowLaser.
        /// </summary>
        public LineRenderer Laser
        {
            get
            {
                if (!_lineRenderer)
                {
                    //Create game object with line renderer and make it a child of the boss
                    GameObject newObj = new GameObject();
                    newObj.transform.parent = Player.transform;
                    _lineRenderer = newObj.AddComponent<LineRenderer>();

                    _lineRenderer.useWorldSpace = true;
                    _lineRenderer.enabled = false;
                    _lineRenderer.sharedMaterial = Resources.Load<Material>("Materials/LaserMaterial");
                    _lineRenderer.sortingOrder = 10;
                }
                return _lineRenderer;
            }
        }
        private void ShowLaser()
        {
            //Particles
            if (EmitParticles) EmitParticles.Play();

            Laser.enabled = true;
            Laser.startWidth = LaserSize;
            Laser.endWidth = LaserSize;
        }
        private void HideLaser()
        {
            //Particles
            if (EmitParticles) EmitParticles.Stop();

            Laser.enabled = false;
        }
        private void SetLaserPoints(Vector3 start, Vector3 end)
        {
            //Because we're in 2d, both points get the nearer of the two depths
            //so the beam is drawn in front of both objects
            float nearerZ = Mathf.Min(start.z, end.z);
            start.z = nearerZ;
            end.z = nearerZ;

            Laser.positionCount = 2;
            Laser.SetPosition(0, start);
            Laser.SetPosition(1, end);
        }
        public PlayerController PickTarget()
        {
            return PlayerManager.GetRandomEnemy(Player.Team);
        }
        public ParticleSystem EmitParticles
        {
            get
            {
                if (_emitPart)
                {
                    return _emitPart;
                }

                // Cached after the first lookup. This is null if LaserOrigin has no
                // ParticleSystem, so callers check it.
                return _emitPart = Assignment.LaserOrigin.GetComponent<ParticleSystem>();
            }
        }
        public override void SetupAttack()
        {
            //If the target is null, pick one to target
            if (!Target)
            {
                // A Target set from outside is kept. Only an empty one is replaced by a random
                // enemy.
                Target = PickTarget();
            }

            //If the target is still null, don't perform the attack
            if (!Target)
            {
                CompleteAttack();
                return;
            }

            // The charge sound's handle is kept so it can be stopped when the beam fires.
            LaserSoundPlayer = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Laser_Charge", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

            //Anim
            Player.Anim.WindingUp = true;

            //Tell the boss to follow the target
            _Following = true;

            //Target pos
            Vector3 tarPos = Vector3.zero;

            //Pick position of target just before laser swoops in
            Attacker.RunDelayed(() =>
            {
                //If this ceases to be the current attack, ignore the order
                if (!IsCurrentAttack || Target == null) return;


                var coll = Target.GetComponentInChildren<Collider2D>();
                // Aim at the collider's centre rather than the transform, so the beam goes through
                // the body. If the pick step returns early, tarPos stays at the world origin and
                // the beam aims there.
                tarPos = coll.bounds.center;
            }, PercentageOfWindupForTargetPick * WindupTime);

            //Delay the attack for a certain amout of time
            Attacker.RunDelayed(() =>
            {
                //If this ceases to be the current attack, ignore the order
                if (!IsCurrentAttack) return;

                LaserSoundPlayer.Stop(); LaserSoundPlayer = null;
                LaserSoundPlayer = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Laser_Shoot", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

                ShowLaser();
                //Use the nearer depth of origin and target so that the laser is drawn in front without depth issues.
                var start = Assignment.LaserOrigin.position;
                // The start gets the nearer depth of origin and target, the same rule
                // SetLaserPoints applies.
                start.z = Mathf.Min(start.z, tarPos.z);


                var dir = tarPos - start;
                // Direction is flattened to XY before normalizing. The beam is 1000 units long, so
                // it reaches past the screen, and it keeps this direction for the whole LaserTime.
                dir.z = 0f;
                dir.Normalize();
                SetLaserPoints(start, start + dir * 1000f);

                ScreenShake.AddScreenShake(2, 0.5f, 6);

                //Anim
                Player.Anim.WindingUp = false;

                if (EmitParticles)
                {
                    // Emission stops one particle lifetime before the beam hides, so the last
                    // particles fade as it disappears. For example, LaserTime 1.5 with lifetime
                    // 0.5 stops emission at 1.0s.
                    RunDelayed(() =>
                    {
                        //Particles
                        EmitParticles.Stop();
                    }, LaserTime - EmitParticles.main.startLifetime.constant);
                }

                Attacker.RunDelayed(() =>
                {
                    //If this ceases to be the current attack, ignore the order
                    if (!IsCurrentAttack) return;

                    //Stop sound
                    LaserSoundPlayer.Stop(); LaserSoundPlayer = null;

                    HideLaser();
                    Player.Anim.CoolingDown = true;

                    //Delay the cooldown
                    Attacker.RunDelayed(() =>
                    {
                        //If this ceases to be the current attack, ignore the order
                        if (!IsCurrentAttack) return;
                        Player.Anim.CoolingDown = false;
                        CompleteAttack();
                    }, CooldownTime);

                }, LaserTime);

            }, WindupTime);
        }
        public override void OnAttackCompleted()
        {
            // Checked before stopping because the handle is null again once the beam ends, yet an
            // interrupt can arrive during the charge.
            if (LaserSoundPlayer) { LaserSoundPlayer.Stop(); LaserSoundPlayer = null; }
            WindingUp = false;
            CoolingDown = false;
            HideLaser();
            // Cleared as the punch clears its own, so the next laser picks a fresh enemy.
            Target = null;
        }

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }
        public override void FixedUpdate()
        {
            if (Laser.enabled)
            {
                // Damage × deltaTime makes Damage a per-second rate: 10 at a 0.02 step gives 0.2
                // per step. The ray runs from the beam start along the full beam vector. The shake
                // is stronger when ApplyDamage returns true.
                if (ApplyDamage(Laser.GetPosition(0), Laser.GetPosition(1) - Laser.GetPosition(0), Damage * Time.deltaTime, true, DamageType.Water))
                {
                    ScreenShake.AddScreenShake(2f, 0.3f, 2f);
                }
                else
                {
                    ScreenShake.AddScreenShake(2f, 0.15f, 2f);
                }

            }
        }

        public override void Interrupt()
        {
            //Remove charging and cooldown
            WindingUp = false;
            CoolingDown = false;
            CompleteAttack();
        }
    }
}
