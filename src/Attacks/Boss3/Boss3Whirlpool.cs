/*
 * Makes the boss stand still while it summons a whirlpool. After a 1 s windup it shakes the
 * screen, waits 0.6 s, and spawns the whirlpool prefab at the attacker's position. It then
 * recovers for 0.4 s and completes, 2 s in all with the defaults. The spawned object is stored on
 * Assignment.CurrWhirlpool, and its Boss3WhirlpoolProj gets the attacker so it can find enemies
 * and steer.
 */
using System;
using Configuration;
using UnityEngine;

namespace Attacks.Boss3
{
    public class Boss3Whirlpool : Boss3BaseAttack
    {
        private float Damage => GlobalConfig.GetConfiguredOverride(8f, "Boss3.Attacks.Whirlpool.Damage");
        private float WindupTime => GlobalConfig.GetConfiguredOverride(1f, "Boss3.Attacks.Whirlpool.WindupTime");
        private float KickTime => GlobalConfig.GetConfiguredOverride(0.6f, "Boss3.Attacks.Whirlpool.KickTime");
        private float RecoverTime => GlobalConfig.GetConfiguredOverride(0.4f, "Boss3.Attacks.Whirlpool.RecoverTime");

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
            CoolingDown = false;
            WindingUp = false;
        }

        public override void Update()
        {
            // DesiredMove is zeroed on every frame of every phase, so the boss never moves during
            // this attack.
            Player.Move.DesiredMove = Vector2.zero;
        }

        private void StartWindup()
        {
            WindingUp = true;

            RunDelayed(StartKick, WindupTime);
        }

        private void StartKick()
        {
            // Each delayed step is dropped once the attack is no longer current.
            if (!IsCurrentAttack) return;
            WindingUp = false;
            ScreenShake.AddScreenShake(2, 0.5f, 6);

            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                var whirlpool = UnityEngine.Object.Instantiate(Assignment.WhirlpoolPrefab, Player.transform.position, Quaternion.identity);
                Assignment.CurrWhirlpool = whirlpool;
                var whirlpoolProj = whirlpool.GetComponent<Projectile>();
                whirlpool.GetComponent<Boss3WhirlpoolProj>().Player = Player;
                // Damage is scaled by the physics step, at which the projectile deals it, so the
                // configured 8 acts as a rate per second of contact, not a per-hit value.
                whirlpoolProj.Setup(Player.Attacker, whirlpoolProj.Speed, Damage * Time.fixedDeltaTime, whirlpoolProj.Type, false);

                StartRecover();
            }, KickTime);
        }

        private void StartRecover()
        {
            CoolingDown = true;

            RunDelayed(() =>
            {
                if (!IsCurrentAttack) return;
                CompleteAttack();
            }, RecoverTime);
        }
    }

}
