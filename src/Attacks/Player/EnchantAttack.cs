/*
 * Enchants a chosen living player with the selected magic type. While the button is held, Update
 * keeps Target on a living player and refreshes the enchant UI. On release, the target's Attacker
 * is enchanted and the attack completes after 0.2 s, and OnAttackCompleted clears the UI.
 * SelectedPlayer is not reset between uses, so the last choice carries over.
 */
using UnityEngine;

namespace Attacks.Player
{
    public class EnchantAttack : BaseAttack
    {
        public const string FireProjectile = "Prefabs/Projectiles/FireProjectile";

        public override string AttackName => "Enchant";
        public override float EnduranceCost => 5;

        public int SelectedPlayer = -1;

        public float Damage = 1;
        public float Speed = 15;

        public PlayerController Target
        {
            get
            {
                // A value of -1 means unset: the first read resolves it to this character's own
                // index, so the first default target is the caster.
                if (SelectedPlayer == -1)
                    SelectedPlayer = SingletonBehavior<SpawnPlayers>.Instance.GetPlayerIndex(Player);
                PlayerController pl = SpawnPlayers.PlayerList.GetIfInRange(SelectedPlayer);
                if (pl && pl.Alive)
                    return pl;
                return null;
            }
        }
        
        public DamageType SelectedDamageType
        {
            // This is backed by the player's assignment, the same value CastAttack reads for its
            // projectile type.
            get => Player.PlayerAssignment.SelectedMagicType;
            set => Player.PlayerAssignment.SelectedMagicType = value;
        }

        public override void SetupAttack()
        {
            WindingUp = true;
            Collider = Player.GetComponent<Collider2D>();
            var playerUI = PlayerStatusUIManager.GetPlayerUI(Player);
            if (playerUI)
            {
                playerUI.UpdateEnchantUI(Target, SelectedDamageType);
            }
        }

        public override void OnAttackCompleted()
        {
            var playerUI = PlayerStatusUIManager.GetPlayerUI(Player);
            if (playerUI)
            {
                playerUI.UpdateEnchantUI(null);
            }


            WindingUp = false;
        }

        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void AttackButtonReleased()
        {
            WindingUp = false;

            SoundManager.PlaySpatialSound(transform.position, "Sounds/Player/Cast spell_enchanting", null, MixerGroups.Master.Diagetic.Players.Mixer, 0.6f, 0.7f);

            // If no living player is found during the hold, Target is null at this point and
            // nobody is enchanted.
            if (Target)
                Target.Attacker.Enchant(SelectedDamageType);

            Attacker.RunDelayed(() =>
            {
                Player.Anim.ResetSpeed();
                CompleteAttack();
            }, 0.2f);
        }

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
            // After release WindingUp is false, so the target stays fixed during the 0.2 s wait.
            if (!WindingUp)
                return;
            var playerUI = PlayerStatusUIManager.GetPlayerUI(Player);
            if (!Target)
            {
                Debug.Log("No target found");
                // Steps through the list cyclically for at most Count tries, so with no living
                // player it stops with Target null, and with an empty list it does not run. For
                // example, with 3 players and index 2 dead, index 0 is tried, then index 1.
                for (int i = 0; i < SpawnPlayers.PlayerList.Count; i++) 
                {
                    SelectedPlayer = (SelectedPlayer + 1) % SpawnPlayers.PlayerList.Count;
                    if (Target)
                        break;
                }
            }
            if (playerUI)
            {
                playerUI.UpdateEnchantUI(Target, SelectedDamageType);
            }
            else
            {
                Debug.Log("Did not find player UI :/");
            }
        }
    }
}
