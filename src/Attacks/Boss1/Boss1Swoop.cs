/*
 * Runs a boss swoop that hides the boss sprite, then makes one to three straight passes, each from
 * a different one of four origin points and aimed at the current target. SetupAttack resets the
 * origin list and the animator facing, disables the phase three collider and records the start
 * position before StartWindup schedules the first pass. While Swooping is true, Update drives
 * movement along MoveDir and FixedUpdate applies fire damage and plays a throttled lunge sound.
 * After the last pass the boss returns to its recorded position and recovers for RecoverTime
 * before completing, and OnAttackCompleted clears the flags and re-enables the collider.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Rendering;
using UnityEngine.Audio;

namespace Attacks.Boss1
{
    public class Boss1Swoop : Boss1BaseAttack
    {
        [SerializeField] private float _Damage = 3;
        public float Damage { get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss1.Attacks.Swoop.Damage"); } set { _Damage = value; } }

        [SerializeField] private float _WindupTime = 0.3f;
        public float WindupTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss1.Attacks.Swoop.WindupTime"); } }

        [SerializeField] private float _KickTime = 0.3f;
        public float KickTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_KickTime, "Boss1.Attacks.Swoop.KickTime"); } }

        [SerializeField] private float _KickDamageTime = 0.2f;
        public float KickDamageTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_KickDamageTime, "Boss1.Attacks.Swoop.KickDamageTime"); } }

        [SerializeField] private float _RecoverTime = 1;
        public float RecoverTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_RecoverTime, "Boss1.Attacks.Swoop.RecoverTime"); } }

        [SerializeField] private float _SwoopSpeed = 5;
        public float SwoopSpeed { get { return Configuration.GlobalConfig.GetConfiguredOverride(_SwoopSpeed, "Boss1.Attacks.Swoop.SwoopSpeed"); } }

        private List<Transform> _origins;
        public List<Transform> Origins
        {
            get
            {
                // Rebuilt from the four assigned origins when null or emptied, so each attack
                // draws passes from a full set; StartFire removes each used origin, and at most
                // three passes leave at least one in the list.
                if (_origins == null || _origins.Count == 0)
                {
                    _origins = new List<Transform>{ Assignment.SwoopNEOrigin, Assignment.SwoopNWOrigin, Assignment.SwoopSEOrigin, Assignment.SwoopSWOrigin };
                }

                return _origins;
            }
        }

        public override void SetupAttack()
        {
            base.SetupAttack();

            // Forces the animator's x scale positive, so the sprite is not mirrored while
            // swooping.
            var scale = Player.Anim.Anim.transform.localScale;
            if (scale.x < 0) scale.x = -scale.x;
            Player.Anim.Anim.transform.localScale = scale;

            // Clearing the cache makes the next read of Origins rebuild all four points for this
            // attack.
            _origins = null;

            Assignment.Phase3Collider.SetActive(false);

            _rend = Player.Anim.Anim.GetComponent<SpriteRenderer>();

            // Saved so the boss can be put back here after the final pass.
            _oldPos = transform.position;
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
            
            _origins = null;
            
            Assignment.Phase3Collider.SetActive(true);
            CoolingDown = WindingUp = Swooping = false;
        }

        public override void Update()
        {
            if (Swooping)
            {
                // MoveDir is fixed at the start of each pass, so the boss travels in a straight
                // line for the whole pass.
                Player.Move.DesiredMove = MoveDir * SwoopSpeed;
            }
        }

        private float _nextSoundTime = 0;
        public override void FixedUpdate()
        {
            if (Swooping)
            {
                // Plays the lunge sound at most once every 0.15 s of level time while swooping.
                if (_nextSoundTime < Time.timeSinceLevelLoad)
                {
                    SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss1/Boss1_Lunge", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                    _nextSoundTime = Time.timeSinceLevelLoad + 0.15f;
                }

                // Damage is tried on every physics step during a pass, and a successful hit adds
                // screen shake.
                if (ApplyDamage(TargetCollider, Damage, false, DamageType.Fire))
                {
                    ScreenShake.AddScreenShake(5f, 0.5f, 5f);
                }
            }
        }

        private PlayerController _target;
        public PlayerController Target
        {
            get
            {
                // Re-picks when the cached target is missing or dead, so a dead target is replaced
                // before the next pass takes its aim.
                if (!_target || !_target.Alive) _target = PickTarget();
                return _target;
            }
            set
            {
                _target = value;
            }
        }

        private SpriteRenderer _rend;
        private Vector2 _oldPos;
        private Vector2 MoveDir;

        private void StartWindup()
        {
            Target = PickTarget();

            WindingUp = true;

            RunDelayed(() => {
                // Random.Range with ints excludes the maximum, so 1, 2 or 3 passes are made.
                StartFire(Random.Range(1, 4));
            }, WindupTime);

            RunDelayed(() => {
                // Hides the sprite during the windup; StartFire makes it white again when the
                // first pass begins.
                _rend.color = Color.clear;
            }, WindupTime - 0.5f);
        }

        private void StartFire(int passesLeft = 0)
        {
            // Cleared at each pass start, so hits recorded on an earlier pass are forgotten.
            hitHistory.Clear();

            _rend.color = Color.white;
            var origin = Origins.Random();
            transform.position = origin.position;
            Origins.Remove(origin);

            Swooping = true;
            WindingUp = false;

            // Direction is taken once per pass, from the new origin toward the target; for
            // example, origin (4,4) and target (0,1) give (-0.8,-0.6).
            MoveDir = (Target.transform.position - transform.position).normalized;

            // With passesLeft 3, passes run as 3, 2, 1, and each non-final pass chains the next
            // one after KickTime; only the pass with passesLeft 1 or less ends the swoop.
            if (passesLeft <= 1)
            {
                //Shorter of the two is first, so if either is zero, no damage is applied
                RunDelayed(() => {
                    Swooping = false;
                }, Mathf.Min(KickDamageTime, KickTime));

                RunDelayed(() => {
                    // StartRecover runs now, and the position reset waits one frame after it.
                    WaitFrames(() =>
                    {
                        transform.position = _oldPos;
                    }, 1);

                    StartRecover();
                }, KickTime);
            }
            else
            {
                RunDelayed(() => {
                    StartFire(passesLeft - 1);
                }, KickTime);
            }

            
        }

        private void StartRecover()
        {

            // CompleteAttack runs RecoverTime after the final pass's KickTime has elapsed.
            CoolingDown = true;
            RunDelayed(() =>
            {
                CompleteAttack();
            }, RecoverTime);

        }


        private bool Swooping;
    }
}
