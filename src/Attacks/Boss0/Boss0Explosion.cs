/*
 * Runs a timed charge, blast and recover sequence for the boss. SetupAttack clears the flags and
 * calls Charge, which plays particles and sound, schedules Explode after ChargeTime and fades the
 * screen to white over the same span. Explode hits every enemy of the boss's team once and
 * schedules Recover, which sets CoolingDown and schedules CompleteAttack. With the default timings
 * the attack ends 2 + 0.5 + 2 = 4.5 seconds after setup. Each step returns early once this is no
 * longer the current attack, so an interrupted chain stops there.
 */
using UnityEngine;

namespace Attacks.Boss0
{
    public class Boss0Explosion : Boss0BaseAttack
    {
        /// <summary>
        /// 0 while charging and 1 from the blast on; Update uses it to shake the screen only during
        /// the charge.
        /// </summary>
        public int Phase;

        //Speed at which the boss moves to the center
        public float TeleportSpeed = 20f;

        public float Damage
        {
            // The configured override for this key takes precedence over the serialized default of
            // 12.
            get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss0.Attacks.ExplosionDamage"); }
            set { _Damage = value; }
        }
        [SerializeField]
        private float _Damage = 12f;

        //Time before the explosion happens
        public float ChargeTime = 2f;
        //Time before entering recover phase
        public float ExplodeTime = 0.5f;
        //Time before the attack is complete
        public float RecoverTime = 2f;
        private void Charge()
        {
            if (!IsCurrentAttack) return;
            Phase = 0;
            WindingUp = true;
            Assignment.ExplosionParticles.Play();

            SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Explosion_Charge", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

            //Delay
            Attacker.RunDelayed(Explode, ChargeTime);
            // When the fade ends, the overlay is cleared almost at once and the charge particles
            // are stopped and cleared. This happens at about the same moment the blast fires.
            OverlayController.Fade(ChargeTime, Color.white, false, () =>
            {
                OverlayController.Fade(0.01f, Color.clear, false);
                Assignment.ExplosionParticles.Stop();
                Assignment.ExplosionParticles.Clear();
            });
        }
        private void Explode()
        {
            if (!IsCurrentAttack) return;
            Assignment.ExplosionBoomParticles.Play();
            Phase = 1;
            ScreenShake.AddScreenShake(5, 2f, 1.25f);
            WindingUp = false;

            SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Explosion_Blast2", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

            //Deal damage to players
            foreach (var player in PlayerManager.GetEnemiesOf(Player.Team))
            {
                // Each enemy takes a single hit of the full Damage, whatever its distance from the
                // boss.
                player.Health.TakeDamage(new DamageInfo()
                {
                    BaseAmount = Damage,
                    origin = transform.position,
                    Type = DamageType.Unholy,
                    Inflictor = Attacker,
                });
            }

            //Recover
            Attacker.RunDelayed(Recover, ExplodeTime);
        }
        private void Recover()
        {
            if (!IsCurrentAttack) return;
            CoolingDown = true;
            Attacker.RunDelayed(CompleteAttack, RecoverTime);
        }
        public override void OnAttackCompleted()
        {
            CoolingDown = false;
            WindingUp = false;
        }
        public override void SetupAttack()
        {
            CoolingDown = false;
            WindingUp = false;
            Charge();
        }

        public override void FixedUpdate()
        {
            //Teleport to center 
            transform.position = Vector3.Lerp(transform.position, Vector3.zero, Time.deltaTime * TeleportSpeed);
        }
        public override void Update()
        {
            switch (Phase)
            {
                case 0: ScreenShake.AddScreenShake(4, 0.1f, 6); break;
            }
        }
    }
}
