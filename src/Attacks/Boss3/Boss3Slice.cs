/*
 * Lunges the boss at a randomly chosen player. The direction is fixed when the windup starts. The
 * boss turns invisible and loses its hitbox for the last 0.5 s of the windup. It then requests
 * movement at LungeSpeed and deals damage each fixed step for KickTime, and finally recovers
 * before completing. UpdateMove, called from both Update and FixedUpdate, derives the move from
 * the WindingUp and CoolingDown flags, so during a run the non-zero move is requested only between
 * windup and recovery. With the defaults a run lasts 0.7 + 0.4 + 0.4 = 1.5 s, at 35 units per
 * second for 0.4 s, about 14 units.
 */
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3Slice : Boss3BaseAttack
    {

        private float Damage
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(5f, "Boss3.Attacks.Slice.Damage");
            }
        }
        
        private float WindupTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(0.7f, "Boss3.Attacks.Slice.WindupTime");
            }
        }

        private float KickTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(0.4f, "Boss3.Attacks.Slice.KickTime");
            }
        }

        private float RecoverTime
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(0.4f, "Boss3.Attacks.Slice.RecoverTime");
            }
        }

      

        private float LungeSpeed
        {
            get
            {
                return Configuration.GlobalConfig.GetConfiguredOverride(35f, "Boss3.Attacks.Slice.LungeSpeed");
            }
        }

        private Vector2 MoveVector = Vector2.zero;
        private bool Kicking;

        private SpriteRenderer _rend; 
        private CapsuleCollider2D _hitbox;

        public override void SetupAttack()
        {
            StartWindup();
            // StartWindup only schedules delayed steps, so _rend is assigned here before any of
            // them reads it.
            _rend = Player.Anim.Anim.GetComponent<SpriteRenderer>();
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            // Restoring full opacity covers a run that ends while the sprite is still hidden.
            _rend.color = Color.white;
            CoolingDown = false;
            WindingUp = false;
            Kicking = false;
        }

        private void UpdateMove()
        {
            if (!WindingUp && !CoolingDown)
            {
                Player.Move.DesiredMove = MoveVector * LungeSpeed;
            }
            else
            {
                Player.Move.DesiredMove = Vector2.zero;
            }
        }

        public override void Update()
        {
            UpdateMove();
            
        }

        public override void FixedUpdate()
        {
            UpdateMove();
            if (Kicking)
            {
                ApplyDamage(TargetCollider, Damage, false, DamageType.Water);
            }
        }

        void StartWindup()
        {
            var target = PlayerManager.GetRandomPlayer();
            // The unit direction is fixed here, so the lunge does not follow the target once the
            // windup starts.
            MoveVector = (target.transform.position - transform.position).normalized;
            WindingUp = true;
            RunDelayed(() =>
            {
                StartKick();
            }, WindupTime);
            // With the default 0.7 s windup this step runs at 0.2 s, leaving the boss unseen and
            // unhittable for 0.5 s. The WindingUp test skips it once the lunge has begun.
            RunDelayed(() =>
            {
                if (WindingUp)
                {
                    _hitbox = Player.Anim.Anim.GetComponent<CapsuleCollider2D>();
                    _hitbox.enabled = false;
                    _rend.color = ColorUtils.WithAlpha(Color.white, 0f);
                }
            }, WindupTime - 0.5f);
        }

        void StartKick()
        {
            _hitbox.enabled = true;
            _rend.color = Color.white;
            AudioSource snd = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss1/Boss1_Lunge", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
            
            Kicking = true;
            WindingUp = false;
            ScreenShake.AddScreenShake(5, 0.65f, 4);
            RunDelayed(
                () =>
                {
                    snd.FadeOut();
                    Kicking = false;
                    StartRecover();
                }, KickTime);
        }

        void StartRecover()
        {
            CoolingDown = true;
            RunDelayed(() =>
            {
                CompleteAttack();
            }, RecoverTime);
        }
    }
}
