/*
 * These tests play the player's kit by holding keys for a set number of frames and stepping the
 * game. They then check the damage each hit reports, endurance, staff charges, attack state,
 * movement and the status cards. ArenaTest builds and loads a small scene with players, status
 * cards and an enemy dummy, and it gathers every hit the dummy takes into Hits. Arena must run
 * before any key is held, because the players, the dummy and Hits only exist once that scene has
 * loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Attacks.Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// An arena built from Play's pieces (players from the player prefab, the status cards) with a
    /// target dummy standing at (3, -4).
    /// </summary>
    public abstract class ArenaTest : GameTest
    {
        /// <summary>
        /// Assigned inside the scene builder, so it stays null until Arena has loaded the scene.
        /// </summary>
        protected HealthComponent Dummy;
        /// <summary>
        /// Every DamageInfo the dummy reports is appended in order, so the tests can index it, for
        /// example Hits[1] for the second hit.
        /// </summary>
        protected readonly List<DamageInfo> Hits = new List<DamageInfo>();

        /// <summary>
        /// Registers the builder, loads the scene and steps two frames so spawning can finish. It
        /// returns the first player the spawner lists. Any joins are set up before the load, so the
        /// builder's Players call runs with them in place.
        /// </summary>
        protected PlayerController Arena(int joins = 0)
        {
            SceneManager.RegisterScene("Arena", () =>
            {
                Play.Levels.Camera();
                Play.Levels.Players(new Vector3(0, -4), new Vector3(-2, -4));
                Play.Levels.StatusUI();
                var go = Play.Levels.Object("Dummy", new Vector3(3, -4));
                // The dummy gets a PlayerController only so that it can sit on the Enemy team,
                // opposite the players.
                go.AddComponent<PlayerController>().Team = Team.Enemy;
                // The 1 by 2 collider gives the stab, slash and staff shot a body to hit at the
                // dummy's spot.
                go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
                Dummy = go.AddComponent<HealthComponent>();
                go.AddComponent<DeathComponent>();
                // The handler is attached each time the scene is built, and Hits is never cleared,
                // so hits pile up for the whole test.
                Dummy.OnDamageTaken += Hits.Add;
            });
            if (joins > 0)
                Play.Levels.Join(joins);
            SceneManager.LoadScene("Arena");
            // Two frames let the spawned players and their cards start before the caller reads
            // PlayerList.
            Step(2);
            return SpawnPlayers.PlayerList[0];
        }

        /// <summary>
        /// Looks up the status card belonging to a given player.
        /// </summary>
        protected static PlayerStatusUIManager Card(PlayerController pc) => PlayerStatusUIManager.GetPlayerUI(pc);
    }

    /// <summary>
    /// The player's kit, played with the README's keys.
    /// </summary>
    public class KitTests : ArenaTest
    {
        [Fact]
        public void SwordStabsAndSlashesWhatItTouches()
        {
            var pc = Arena();
            Hold(20, KeyCode.D);
            Hold(1, KeyCode.K);
            // Worked number: endurance starts the press at 20, the stab costs 5.5, and one frame
            // of regeneration at 60 frames a second is added back.
            Assert.Equal(20 - 5.5f + pc.EnduranceComponent.RegenRate / 60f, pc.Endurance, 3);
            Step(30);
            // Stab: 6 Physical, Fire attunement deals x1.5; its first hit refunds one staff charge.
            Assert.Equal(new[] { 9f }, Hits.Select(h => h.Amount));
            // Staff charges start at zero here, as the staff test's opening assert shows, so one
            // refund leaves exactly 1.
            Assert.Equal(1, pc.PlayerAssignment.AmmoCount);
            // Q switches the kit's mode, so that K now slashes; the status card's labels change
            // from Cast/Stab to Enchant/Slash.
            Hold(1, KeyCode.Q);
            Step(30);
            float before = pc.Endurance;
            Hold(1, KeyCode.K);
            Assert.Equal("Slash", pc.Attacker.CurrentAttack.AttackName);
            // The slash costs 3.25 endurance and gets one frame of regeneration back, measured
            // from the value just before the press.
            Assert.Equal(before - 3.25f + pc.EnduranceComponent.RegenRate / 60f, pc.Endurance, 3);
            Step(20);
            // With the same x1.5 from Fire attunement, 7.5 means the slash deals 5 base damage.
            Assert.Equal(7.5f, Hits[1].Amount);
            // Twenty frames are enough for the slash to finish and clear CurrentAttack.
            Assert.Null(pc.Attacker.CurrentAttack);
        }

        [Fact]
        public void StaffFiresTheAttunedElementAlongTheAimAndNeedsAmmo()
        {
            var pc = Arena();
            // With zero charges, holding J only logs a refusal and spawns no projectile.
            Hold(10, KeyCode.J);
            Assert.Contains("Player 0 has no staff charges", Log);
            Assert.Null(Object.FindObjectOfType<Projectile>());

            pc.PlayerAssignment.AmmoCount = 2;
            // X attunes Water, so the shot fired next is typed Water and uses the player's water
            // sprite.
            Hold(1, KeyCode.X);
            // Holding the right arrow with J aims the shot along +x, which is why
            // transform.right.x is 1.
            Hold(5, KeyCode.J, KeyCode.RightArrow);
            Step(1);
            var shot = Object.FindObjectOfType<Projectile>();
            // Firing spends one of the two charges.
            Assert.Equal(1, pc.PlayerAssignment.AmmoCount);
            Assert.Equal(DamageType.Water, shot.Type);
            Assert.Equal(1, shot.transform.right.x, 3);
            Assert.Same(pc.PlayerAssignment.WaterProj, shot.GetComponentInChildren<SpriteRenderer>().sprite);
            Step(20);
            // Unity's overloaded bool is false once the projectile has been destroyed after
            // reaching the dummy.
            Assert.False(shot);
            // 5 Water; Water attunement deals x0.75.
            Assert.Equal(DamageType.Water, Hits.Single().Type);
            Assert.Equal(3.75f, Hits.Single().Amount);
        }

        [Fact]
        public void EnchantPicksAPlayerOnTheCardAndCoatsTheirNextSwordHit()
        {
            // Two joins give a second player, Player 1, for the enchant to pick.
            var pc = Arena(2);
            // C attunes Holy, the element that later coats the hit.
            Hold(1, KeyCode.C);
            Hold(1, KeyCode.Q);
            // Casting in enchant mode shows the chosen target's name on the caster's card until
            // the cast ends.
            Hold(10, KeyCode.J);
            Assert.Equal("Player 1", Card(pc).Enchant.TargetName.text);
            Assert.True(Card(pc).Enchant.TargetName.gameObject.activeInHierarchy);
            Step(20);
            Assert.False(Card(pc).Enchant.TargetName.gameObject.activeInHierarchy);
            // The caster's next Physical damage is now overridden to Holy.
            Assert.Equal(DamageType.Holy, pc.Attacker.PeekOverridenDamageType(DamageType.Physical));

            // Sixty frames of walking right bring the player within reach of the dummy at x = 3.
            Hold(60, KeyCode.D);
            Hold(1, KeyCode.K);
            Step(20);
            Assert.Equal(DamageType.Holy, Hits.Single().Type);
            // The override is used up by that one hit, so Physical maps back to Physical.
            Assert.Equal(DamageType.Physical, pc.Attacker.PeekOverridenDamageType(DamageType.Physical));
        }

        [Fact]
        public void EnchantWithNobodyToPickStillEnds()
        {
            // The spawner lists only one of the scene's two players; once it is dead, the other
            // player's enchant finds nobody living to pick.
            SceneManager.RegisterScene("Bare", () =>
            {
                // Each instance gets keyboard input, so both players hear the held keys.
                for (int i = 0; i < 2; i++)
                    Object.Instantiate(Resources.Load<GameObject>(Play.Levels.PlayerPrefab)).AddComponent<KeyboardInputComponent>();
                Play.Levels.Players(new Vector3(0, -4));
            });
            SceneManager.LoadScene("Bare");
            Step(2);
            var listed = SpawnPlayers.PlayerList.Single();
            // The player that the spawner does not list is the one whose enchant has nobody to
            // pick.
            var pc = PlayerManager.GetAllPlayers().Single(p => p != listed);
            listed.Health.TakeDamage(new DamageInfo { BaseAmount = 1000 });
            Hold(1, KeyCode.Q);
            Hold(10, KeyCode.J);
            Step(20);
            // Even with no target, the cast must finish instead of leaving an attack running.
            Assert.Null(pc.Attacker.CurrentAttack);
        }

        [Fact]
        public void AttunementChangesSpeedDefenceBlockingAndRegeneration()
        {
            var pc = Arena();
            // Attunes with the given key, then returns how far the player moves in 60 frames of
            // holding A; the result is negative because A walks toward -x.
            float Walk(KeyCode attune)
            {
                Hold(1, attune);
                float x = pc.transform.position.x;
                Hold(60, KeyCode.A);
                return pc.transform.position.x - x;
            }
            // TakeDamage writes the final amount back into the DamageInfo it is given, and that
            // amount is returned here.
            float Hit(float amount)
            {
                var info = new DamageInfo { BaseAmount = amount };
                pc.Health.TakeDamage(info);
                return info.Amount;
            }
            // Walking speeds per second: Fire about 5, Water 7.5 and Earth 3. Fire takes x1.5 (10
            // becomes 15), while Water takes x1.
            Assert.Equal(-5f, Walk(KeyCode.Z), 0.2);
            Assert.Equal(15f, Hit(10));
            Assert.Equal(-7.5f, Walk(KeyCode.X), 0.2);
            Assert.Equal(10f, Hit(10));
            Assert.Equal(-3f, Walk(KeyCode.C), 0.2);

            // Earth: x0.5, then stamina soaks the rest; a fully blocked hit still reports, with 0.
            var taken = new List<float>();
            pc.Health.OnDamageTaken += d => taken.Add(d.Amount);
            float health = pc.Health.CurrentHealth;
            // Worked number: 30 halves to 15 and the 20 endurance soaks all 15, leaving 5
            // endurance and no health lost.
            Assert.Equal(0f, Hit(30));
            Assert.Equal(new[] { 0f }, taken);
            Assert.Equal(health, pc.Health.CurrentHealth);
            Assert.Equal(5f, pc.Endurance, 3);
            Step(60);
            // No endurance comes back over 60 frames while attuned to Earth.
            Assert.Equal(5f, pc.Endurance, 3);
            // Next, 30 halves to 15 and the remaining 5 endurance soaks 5, so 10 gets through.
            Assert.Equal(10f, Hit(30));

            // With switching disallowed, Z is refused and logged, and Holy from the earlier C
            // stays selected.
            pc.PlayerAssignment.DisallowElementSwitch = true;
            Hold(1, KeyCode.Z);
            Assert.Equal(DamageType.Holy, pc.PlayerAssignment.SelectedMagicType);
            Assert.Contains("Player 0 cannot switch element now", Log);
        }

        [Fact]
        public void DashBurstsAlongTheStickAndIsBrieflyInvincible()
        {
            var pc = Arena();
            Hold(1, KeyCode.W, KeyCode.Space);
            // Invincibility begins on the same frame as the dash press.
            Assert.True(pc.Health.IsGodMode);
            Step(14);
            // After 14 frames the dash has carried the player 4 units up from y = -4, with no
            // sideways drift.
            Assert.Equal(-4 + 4f, pc.transform.position.y, 0);
            Assert.Equal(0, pc.transform.position.x, 3);
            Step(10);
            Assert.False(pc.Health.IsGodMode);
            // Worked number: 20 endurance minus the dash's 2, plus 25 frames of regeneration,
            // checked to one decimal.
            Assert.Equal(20 - 2 + 25 / 60f * pc.EnduranceComponent.RegenRate, pc.Endurance, 1);
        }

        [Fact]
        public void AStabLungesAlongTheDirectionPressedWithIt()
        {
            var pc = Arena();
            // Holding W with the stab makes the lunge go upward, from y = -4 to above 1.
            Hold(10, KeyCode.W, KeyCode.K);
            Step(20);
            Assert.Equal(0, pc.transform.position.x, 3);
            Assert.True(pc.transform.position.y > 1);

            Play.Program.Run("pad 0 connect");
            // The left stick pushed fully down, then the trigger held for 10 frames, makes the
            // pad's stab lunge downward instead.
            Play.Program.Run("pad 0 stick left 0 -1");
            Play.Program.Run("pad 0 hold RightTrigger 10");
            Play.Program.Run("pad 0 stick left 0 0");
            // Pad state outlives the engine's reset, so pad one is disconnected before the test
            // ends.
            XInputDotNetPure.GamePad.Connect(XInputDotNetPure.PlayerIndex.One, false);
            Step(20);
            Assert.Equal(0, pc.transform.position.x, 3);
            Assert.True(pc.transform.position.y < -3);
        }

        [Fact]
        public void EachPlayerGetsAStatusCardThatFollowsThem()
        {
            var pc = Arena(2);
            // One card exists per player, and each player finds its own card.
            Assert.Equal(2, Object.FindObjectsOfType<PlayerStatusUIManager>().Length);
            var card = Card(pc);
            Assert.NotSame(card, Card(SpawnPlayers.PlayerList[1]));
            // Text and Alpha read child objects of the card by path.
            string Text(string path) => card.transform.Find(path).GetComponent<TextMeshProUGUI>().text;
            float Alpha(string path) => card.transform.Find(path).GetComponent<Image>().color.a;

            // With nothing switched yet, the labels read Cast and Stab.
            Assert.Equal(("Cast", "Stab"), (Text("Weapon/Light"), Text("Weapon/Heavy")));
            // The health bar's own object has no image: only its children show while it catches up.
            card.Health.OnlyShowOnDamage = true;
            // Under the default Fire attunement, 20 becomes 30 damage, so health falls to 70 and
            // the bar to 0.7.
            pc.Health.TakeDamage(new DamageInfo { BaseAmount = 20 });
            pc.PlayerAssignment.AmmoCount = 3;
            Hold(1, KeyCode.Q);
            // The bar shows right away after damage while OnlyShowOnDamage is set.
            Assert.True(card.Health.ForegroundImage.enabled);
            Hold(1, KeyCode.X);
            Step(120);
            Assert.Equal(("70", "Enchant", "Slash"), (Text("Health/Text"), Text("Weapon/Light"), Text("Weapon/Heavy")));
            Assert.Equal(0.7f, card.Health.ForegroundImage.fillAmount, 2);
            Assert.Equal(3, card.GetComponentsInChildren<AmmoUI>().Single().SpawnedImages.Count);
            // The selected element, Water, shows at full alpha and Fire is dimmed to 0.3.
            Assert.Equal((0.3f, 1f), (Alpha("Element/Fire"), Alpha("Element/Water")));
            // After 120 frames the bar has caught up and hides again.
            Assert.False(card.Health.ForegroundImage.enabled);
            Assert.DoesNotContain(Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void APlayerAfterAJoinWithNoPrefabStillFindsItsCard()
        {
            // Join returns the join state so the test can edit it before Arena loads the scene.
            var state = Play.Levels.Join(2);
            state.PlayerPrefabs.Add(null);
            // The first join asks for prefab 1, and the spawn logs an error.
            state.Joins[0] = new PlayerJoin { PlayerPrefabID = 1 };
            var pc = Arena();
            Assert.Contains("Error spawning player prefab 1", Log);
            // The listed player still finds its card, which reads P2.
            Assert.Equal("P2", Card(pc).CardText.text);
        }
    }
}
