using UnityEngine;

namespace Attacks.Boss0
{
    /// <summary>
    /// Whirlpool: the boss drifts to the world origin and pulls enemies toward itself, then deals
    /// damage each physics step for PunchLoopTime.
    /// </summary>
    public class Boss0Whirlpool : Boss0BaseAttack
    {
        public bool Punching;

        public bool _Following;

        public float Damage
        {
            get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss0.Attacks.WhirlpoolDamage"); }
            set { _Damage = value; }
        }
        [SerializeField]
        private float _Damage = 8f;

        //Pull other players
        public float PullStrength = 2.5f;
        //how much pull is multiplied when blocking
        public float BlockMultiplier = 0.2f;

        public float WindupTime = 1f;
        public float WindupFloatTime = 0.2f;
        public float PunchLoopTime = 1.2f;
        public float CooldownTime = 0.4f;
        //Speed at which the boss moves to the center
        public float TeleportSpeed = 20f;
        private int oldLayer;

        public override void SetupAttack()
        {
            //Whirlpool particles start
            if (Assignment.WhirlpoolParticles)
            {
                Assignment.WhirlpoolParticles.Play();
            }

            //Stop the boss colliding with the world
            oldLayer = Player.gameObject.layer;
            // The boss ignores the world for the whole attack. The old layer is put back in the
            // final cooldown step, or on completion when the attack ends early.
            Player.gameObject.layer = LayerMask.NameToLayer("NoCollideWithWorld");

            //Anim
            Player.Anim.WindingUp = true;

            Punching = false;
            _Following = true;

            // Each delayed step checks IsCurrentAttack, so once the attack is interrupted no later
            // step runs.
            RunDelayed(() =>
            {
                //If this ceases to be the current attack, ignore the order
                if (!IsCurrentAttack) return;
                SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Whirlwind_1", transform, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                _Following = false;

                RunDelayed(() =>
                {
                    //If this ceases to be the current attack, ignore the order
                    if (!IsCurrentAttack) return;
                    Punching = true;

                    //Shake
                    ScreenShake.AddScreenShake(3, 0.75f, 2);

                    //Anim
                    Player.Anim.WindingUp = false;

                    //Particles end
                    if (Assignment.WhirlpoolParticles)
                    {
                        RunDelayed(() =>
                        {
                            //If this ceases to be the current attack, ignore the order
                            if (!IsCurrentAttack) return;
                            // This is scheduled at PunchLoopTime minus the particle lifetime plus 0.1.
                            // With 1.2 and 0.5, it stops at 0.8s, so the last particles die about 0.1s
                            // after damage ends.
                            Assignment.WhirlpoolParticles.Stop();
                        }, PunchLoopTime - Assignment.WhirlpoolParticles.main.startLifetime.constant + 0.1f);
                    }

                    RunDelayed(() =>
                    {
                        //If this ceases to be the current attack, ignore the order
                        if (!IsCurrentAttack) return;
                        Punching = false;
                        Player.Anim.CoolingDown = true;

                        //Cooldown
                        RunDelayed(() =>
                        {
                            //If this ceases to be the current attlck, ignore the order
                            if (!IsCurrentAttack) return;
                            //Restore collision with world
                            Player.gameObject.layer = oldLayer;
                            Player.Anim.CoolingDown = false;
                            CompleteAttack();
                        }, CooldownTime);
                    }, PunchLoopTime);
                }, WindupFloatTime);
            }, WindupTime);
        }

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }
        public override void OnAttackCompleted()
        {
            if (Assignment.WhirlpoolParticles && Assignment.WhirlpoolParticles.isPlaying) Assignment.WhirlpoolParticles.Stop();
            WindingUp = false;
            CoolingDown = false;
            // Also runs on interrupt, so the boss collides with the world again.
            Player.gameObject.layer = oldLayer;
        }
        public override void FixedUpdate()
        {
            //Teleport to center 
            transform.position = Vector3.Lerp(transform.position, Vector3.zero, Time.deltaTime * TeleportSpeed);

            // Pull applies whenever the attack's CoolingDown flag is clear.
            if (!CoolingDown)
            {
                //Apply vortex force to players
                foreach (var pl in PlayerManager.GetEnemiesOf(Player.Team))
                {
                    if (pl.Alive && pl.Move)
                    {
                        // Normalized, so the pull does not depend on distance.
                        var dir = ((Vector2)(transform.position - pl.transform.position)).normalized;
                        // Endurance is only spent when the player is blocking: 2 per second, or
                        // 0.04 per step at 0.02. A player who blocks and can pay gets 0.2 of the
                        // pull. Blocking without enough endurance gives full pull.
                        pl.Move.AddForce(dir * PullStrength * ((pl.Blocking && pl.TrySpendEndurance(Time.deltaTime * 2f)) ? BlockMultiplier : 1));
                    }
                }
            }
            

            if (Punching)
            {
                //Apply damage to target
                if(ApplyDamage(TargetCollider, Damage * Time.deltaTime, true))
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
