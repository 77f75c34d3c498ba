/*
 * Runs a held ranged attack. Pressing spends one ammo for player-controlled characters, or aborts
 * with a notice when none is left, and freezes the animation. Releasing spawns a projectile at
 * CastOrigin facing AimVector, with damage 5, speed 15 and the selected magic type. The attack
 * then completes after 0.2 s, and the character stays still throughout.
 */
using System;
using UnityEngine;

namespace Attacks.Player
{
    public class CastAttack : BaseAttack
    {
        public const string FireProjectile = "Prefabs/Projectiles/FireProjectile";

        public override string AttackName => "Cast";
        public override float EnduranceCost => 0;

        public float Damage => 5;
        public float Speed => 15;

        public override void SetupAttack()
        {
            // Only player-controlled characters use ammo; other characters cast without spending
            // any.
            if (Player.IsPlayer)
            {
                if (Player.PlayerAssignment.AmmoCount <= 0)
                {
                    Player.PlayerAssignment.NotifyNoAmmo();
                    CompleteAttack();
                    return;
                }
                Player.PlayerAssignment.AmmoCount--;
            }
            // A speed of 0 freezes the animation pose for as long as the button is held.
            Player.Anim.OverrideSpeed(0);
            Collider = Player.GetComponent<Collider2D>();
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void AttackButtonReleased()
        {
            // A very large speed makes the rest of the animation play out almost at once; the
            // delayed ResetSpeed restores normal speed.
            Player.Anim.OverrideSpeed(1000000);

            var projPrefab = Resources.Load<GameObject>(FireProjectile);
            var projInst = UnityEngine.Object.Instantiate(projPrefab);
            Projectile projectile = projInst.GetComponent<Projectile>();
            projInst.transform.right = Player.AimVector;

            projInst.transform.position = ((PlayerAttackAssignment)Attacker.AttackAssignment).CastOrigin.position;

            SoundManager.PlaySpatialSound(projInst.transform.position, "Sounds/Player/Cast spell_shoot_fireball", null, MixerGroups.Master.Diagetic.Players.Mixer, 0.6f);

            SpriteRenderer projRenderer = projectile.GetComponentInChildren<SpriteRenderer>();

            // Only Water and Holy swap the sprite; every other type keeps the prefab's sprite.
            switch (Player.PlayerAssignment.SelectedMagicType)
            {
                case DamageType.Water:
                    projRenderer.sprite = Player.PlayerAssignment.WaterProj;
                    break;
                case DamageType.Holy:
                    projRenderer.sprite = Player.PlayerAssignment.RockProj;
                    break;
            }

            projectile.Setup(Attacker, Speed, Damage, Player.PlayerAssignment.SelectedMagicType, true, "Sounds/Player/Fireball hit");


            Attacker.RunDelayed(() =>
            {
                Player.Anim.ResetSpeed();
                CompleteAttack();
            }, 0.2f);
        }

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }
    }
}
