using UnityEngine;

namespace Attacks.Boss0
{
    /// <summary>
    /// Slam: same timing as Punch but with no target or following. Damage goes to TargetCollider
    /// while Punching is set.
    /// </summary>
    public class Boss0Slam : Boss0BaseAttack
    {
        public bool Punching;

        public bool _Following;
        public float Damage
        {
            get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss0.Attacks.SlamDamage"); }
            set { _Damage = value; }
        }
        [SerializeField]
        private float _Damage = 5f;
        public float WindupTime = 1f;
        public float WindupFloatTime = 0.2f;
        public float PunchLoopTime = 0.6f;
        public float PunchImpactTime = 0.2f;
        public float CooldownTime = 0.4f;

        public override void SetupAttack()
        {
            //Anim
            Player.Anim.WindingUp = true;

            Punching = false;
            //Tell the boss to follow the target
            _Following = true;

            Attacker.RunDelayed(() =>
            {
                //If this ceases to be the current attlck, ignore the order
                if (!IsCurrentAttack) return;
                _Following = false;

                Attacker.RunDelayed(() =>
                {
                    //If this ceases to be the current attlck, ignore the order
                    if (!IsCurrentAttack) return;
                    SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Slam", transform, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);


                    //Stop following
                    Punching = true;

                    //Shake
                    ScreenShake.AddScreenShake(3, 0.75f, 2);

                    //Anim
                    Player.Anim.WindingUp = false;

                    // This ends the damage window after PunchImpactTime (0.2s), well before the
                    // cooldown starts at PunchLoopTime (0.6s). It only clears a flag, so it has no
                    // current-attack check.
                    Attacker.RunDelayed(() => { Punching = false; }, PunchImpactTime);
                    Attacker.RunDelayed(() =>
                    {
                        //If this ceases to be the current attlck, ignore the order
                        if (!IsCurrentAttack) return;
                        // Cleared again so damage is off when the cooldown starts, even if
                        // PunchLoopTime is shorter than PunchImpactTime.
                        Punching = false;
                        Player.Anim.CoolingDown = true;

                        //Delay the cooldown
                        Attacker.RunDelayed(() =>
                        {
                            //If this ceases to be the current attlck, ignore the order
                            if (!IsCurrentAttack) return;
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
        public override void FixedUpdate()
        {
            if (Punching)
            {
                //Apply damage to target
                ApplyDamage(TargetCollider, Damage);
            }
        }
        public override void Interrupt()
        {
            // Stop damage at once, before the flags are cleared and the attack completes.
            Punching = false;

            //Remove charging and cooldown
            WindingUp = false;
            CoolingDown = false;
            CompleteAttack();
        }
    }
}
