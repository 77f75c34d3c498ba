/*
 * Runs the conversations of the dialogue tagged "GAMESTART", choosing on each run between resuming
 * the controls tutorial, a follow-up conversation steered by boss-fight quest stages, or the
 * first-meeting introduction. The tutorial is one long coroutine that alternates dialogue text,
 * screen fades and overlay prompts with exercises, each gated by small waiting helpers that either
 * poll a condition every frame or subscribe to damage or use events and unsubscribe once the wait
 * ends. Quest stages held by QuestManager are the shared state: TUTORIAL_ACTIVE marks a tutorial
 * in progress, MQ_GAMESTART records a finished introduction, and the BOSS and PL_ stages pick the
 * lines spoken, with -1 treated throughout as an unset stage. Inside each exercise the player
 * positions are saved before the UI hides and restored after the fade to black, and player and
 * Guardian stats are reset between exercises. Floaty and the Guardian template are fetched lazily
 * from TutorialAssetComponent and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dialogue.Scripts.Floaty
{
    [RegisterDialogue("GAMESTART")]
    public class GameStartFloatyDialogue : CoroutineDialogue
    {
        /// <summary>
        /// Cache behind Floaty; stays empty until the property is first read.
        /// </summary>
        private PlayerController _floaty;

        public PlayerController Floaty
        {
            get
            {
                // Uses Unity's object truth test, so a destroyed object reads as missing and is
                // fetched again from TutorialAssetComponent instead of being returned as a dead
                // reference.
                if (!_floaty)
                    _floaty = TutorialAssetComponent.Instance.Floaty;

                return _floaty;
            }
        }

        /// <summary>
        /// Holds the Guardian template, not a spawned Guardian; Tutorial instantiates its own copy
        /// of it and destroys only that copy.
        /// </summary>
        private GameObject _boss;

        public GameObject Boss
        {
            get
            {
                // Same lazy lookup as Floaty: refetched whenever the cached object is missing or
                // destroyed.
                if (!_boss)
                    _boss = TutorialAssetComponent.Instance.TutorialBoss;

                return _boss;
            }
        }

        public override void OnDialogueEnd()
        {
            // Base end handling runs first, then TUTORIAL_ACTIVE is set to 0, the same value
            // Tutorial writes at its own end.
            base.OnDialogueEnd();

            QuestManager.SetQuestStage("TUTORIAL_ACTIVE", 0);
        }

        protected override IEnumerator RunDialogue()
        {
            SetProfileImage("Sprites/Profiles/FloatyProfile");

            // Order matters: a tutorial stage of 1 wins over everything else; otherwise any
            // MQ_GAMESTART of 0 or more, such as the 10 written at the end of the introduction,
            // leads to the follow-up talk, and only an unset stage plays the introduction.
            if(QuestManager.GetQuestStage("TUTORIAL_ACTIVE") == 1)
            {
                yield return Tutorial();
            }
            else if(QuestManager.GetQuestStage("MQ_GAMESTART") >= 0)
            {
                yield return RunSecondConvo();
            }
            else
            {
                yield return RunIntroDialogue();
            }
        }

        /// <summary>
        /// Waits until the counted damage on one target reaches amount. The total starts at -1 as a
        /// "nothing counted yet" marker, and the first counted hit replaces it instead of adding,
        /// so the marker never leaks into the sum. Example with amount 100: hits of 60 and 50 take
        /// the total -1 → 60 → 110 and the wait ends. With the default amount of 0, any counted
        /// hit, even one of 0, ends it, while no hit at all keeps it waiting.
        /// </summary>
        private IEnumerator WaitForPlayerDamaged(PlayerController target, float amount = 0f, Func<DamageInfo, bool> doesDamageCount = null)
        {
            float _dmg = -1f;

            void DmgMethod(DamageInfo dmg)
            {
                if(doesDamageCount is null || doesDamageCount(dmg))
                {
                    if(_dmg < 0f)
                    {
                        _dmg = dmg.Amount;
                    }
                    else
                    {
                        _dmg += dmg.Amount;
                    }
                }
            }

            // The handler is attached before the first yield, so damage taken from the very first
            // waiting frame onward is counted.
            target.Health.OnDamageTaken += DmgMethod;

            while(_dmg < amount) {
                yield return null;
            }

            // Detaching here keeps later damage from writing into a finished wait's local total.
            target.Health.OnDamageTaken -= DmgMethod;
        }

        /// <summary>
        /// Same counting as WaitForPlayerDamaged, but one total is shared across every target, so
        /// hits on different players add together. shouldBreak is checked each frame only while the
        /// total is still below amount, and a true result ends the wait early with the total
        /// unchanged.
        /// </summary>
        private IEnumerator WaitForPlayersDamaged(List<PlayerController> targets, float amount = 0f, Func<DamageInfo, bool> doesDamageCount = null, Func<bool> shouldBreak = null)
        {
            float _dmg = -1f;

            void DmgMethod(DamageInfo dmg)
            {
                if(doesDamageCount is null || doesDamageCount(dmg))
                {
                    if(_dmg < 0f)
                    {
                        _dmg = dmg.Amount;
                    }
                    else
                    {
                        _dmg += dmg.Amount;
                    }
                }
            }

            // The same local handler is attached to every target, and the identical instance is
            // detached below, so each subscription pairs with its removal.
            foreach(var target in targets)
                target.Health.OnDamageTaken += DmgMethod;

            while(_dmg < amount && (shouldBreak is null || !shouldBreak()))
            {
                yield return null;
            }

            foreach(var target in targets)
                target.Health.OnDamageTaken -= DmgMethod;
        }

        /// <summary>
        /// Waits until the component reports a use by a user that doesUserCount accepts, or by any
        /// user when no filter is given; the event only sets a flag and the loop polls it once per
        /// frame.
        /// </summary>
        private IEnumerator WaitForUsableUsed(UsableComponent comp, Func<PlayerController, bool> doesUserCount = null)
        {
            bool used = false;

            void UsedMethod(PlayerController user)
            {
                if(doesUserCount is null || doesUserCount(user))
                {
                    used = true;
                }
            }

            comp.OnUse += UsedMethod;

            while(!used)
            {
                yield return null;
            }

            comp.OnUse -= UsedMethod;
        }

        /// <summary>
        /// Checks finished before the first yield, so an already met condition returns at once and
        /// innerLoop never runs. Otherwise innerLoop runs once per frame after the yield, and
        /// finished is tested again right after it on the same frame.
        /// </summary>
        private IEnumerator TutorialBlock(Func<bool> finished, Action innerLoop)
        {
            while(!finished())
            {
                yield return null;
                innerLoop();
            }
        }

        /// <summary>
        /// Ends once at least PlayerCount distinct players have met the condition on some frame. A
        /// player who meets it once stays counted even if the condition lapses later.
        /// </summary>
        private IEnumerator TutorialBlockForeachPlayer(HashSet<PlayerController> players, Func<PlayerController, bool> condition)
        {
            // Clearing first keeps players counted in an earlier exercise from finishing this one,
            // because the same set is passed into every exercise.
            players.Clear();

            // Ends when the set holds PlayerCount entries; with two players both must have met the
            // condition on some frame, though not necessarily the same frame. A PlayerCount of 0
            // ends it before any frame passes.
            yield return TutorialBlock(() => players.Count >= PlayerManager.PlayerCount, () =>
            {
                foreach(var ply in PlayerManager.GetAllPlayers())
                {
                    if(condition(ply))
                    {
                        players.Add(ply);
                    }
                }
            });

            // Emptied again so the shared set carries nothing into the next exercise.
            players.Clear();
        }

        /// <summary>
        /// Restores every player's health and endurance to their base values and clears NoDeath and
        /// PreventWalk; the Guardian only gets its health back. Called between exercises so damage
        /// and locks from one do not carry into the next.
        /// </summary>
        private void ResetTutorialStats(PlayerController boss)
        {
            foreach(var ply in PlayerManager.GetAllPlayers())
            {
                ply.Health.NoDeath = false;
                ply.Move.PreventWalk = false;

                ply.Health.CurrentHealth = ply.Health.BaseHealth;
                ply.EnduranceComponent.CurrentEndurance = ply.EnduranceComponent.BaseEndurance;
            }

            boss.Health.CurrentHealth = boss.Health.BaseHealth;
        }

        private IEnumerator Tutorial()
        {
            // Written first so RunDialogue sends any rerun of this dialogue straight back into the
            // tutorial while the stage is 1.
            QuestManager.SetQuestStage("TUTORIAL_ACTIVE", 1);

            HashSet<PlayerController> HasDone = new HashSet<PlayerController>();

            yield return HideDialogueUI();

            yield return OverlayController.Fade(1f, Color.black);

            // Floaty is moved 100 units along x with its camera tracking and controller disabled;
            // the tutorial's end reverses each of these, subtracting the same offset.
            Floaty.transform.position += new Vector3(100f, 0f, 0f);
            Floaty.GetComponent<CameraTrackTarget>().enabled = false;
            Floaty.enabled = false;

            foreach(var ply in PlayerManager.GetAllPlayers())
            {
                // Element switching is locked and every player is set to fire for the movement,
                // dash, sword and staff exercises; the lock is lifted when the element lessons
                // begin.
                ply.PlayerAssignment.DisallowElementSwitch = true;
                ply.PlayerAssignment.SetMagicType(DamageType.Fire, false);
            }

            HideUIContent();

            yield return ShowDialogueUI();

            yield return OverlayController.Fade(1f, 0f);

            yield return ShowText("Movement is controlled with the <b>Left Stick</b>.");

            // Positions are saved while the text is still on screen, before players get control,
            // so RestorePositions after the fade puts everyone back where the exercise began.
            SavePositions();

            yield return HideDialogueUI();

            yield return ShowOverlayText("<b>Left Stick</b> to Move");

            // Counts a player on any frame where its desired move is nonzero, so even a slight
            // stick tilt is enough.
            yield return TutorialBlockForeachPlayer(HasDone, (ply) => ply.Move.DesiredMove.magnitude > 0f);

            yield return new WaitForSeconds(2f);

            yield return OverlayController.Fade(1f, Color.black);

            RestorePositions();

            // Spawns a copy of the Guardian template at (0, 20); inst is reused to reposition the
            // Guardian between attempts and is destroyed when the tutorial ends.
            GameObject inst = UnityEngine.Object.Instantiate(Boss);
            inst.transform.position = new Vector3(0f, 20f);

            yield return ShowDialogueUI();

            yield return OverlayController.Fade(1f, 0f);

            var BossPlayer = inst.GetComponent<PlayerController>();

            // wasPlayerHurt starts true so the retry loop body runs at least once; ranOnce picks
            // the first-time text over the retry text.
            bool ranOnce = false;
            bool wasPlayerHurt = true;        

            while(wasPlayerHurt)
            {
                wasPlayerHurt = false;

                if(!ranOnce)
                {
                    yield return ShowText("To dash,  aim the <b>Left Stick</b> in a direction and press the <b>Left Bumper</b>.");

                    yield return ShowText("I have prepared a Shadow Guardian for you.  Be prepared to evade its attack!");

                    ranOnce = true;
                }
                else
                {
                    // The retry line says "One of you" with more than one player and "You" with
                    // one.
                    yield return ShowText((PlayerManager.PlayerCount > 1 ? "One of you" : "You") + " didn't successfully evade!  Try again!");

                    yield return ShowText("To dash, aim the <b>Left Stick</b> in a direction and press the <b>Left Bumper</b>.");
                }

                SavePositions();

                yield return HideDialogueUI();

                yield return ShowOverlayText("<b>Left Stick + LB</b> to Dash\nDodge the Guardian's drill");

                BossPlayer.SetAttackMode(1);
                BossPlayer.Attacker.BeginAttack(BossPlayer.Attacker.LightAttack);

                foreach(var ply in PlayerManager.GetAllPlayers())
                {
                    // Set on every player for each attempt; players cannot walk during this drill,
                    // and ResetTutorialStats after the loop clears both flags again.
                    ply.Health.NoDeath = true;
                    ply.Move.PreventWalk = true;
                }

                // Every hit counts and marks the attempt as failed, and with the default amount of
                // 0 the first hit on any player ends the wait. Otherwise the wait ends when the
                // Guardian's CurrentAttack becomes null, that is the attack finished with nobody
                // hit.
                yield return WaitForPlayersDamaged(PlayerManager.GetAllPlayers().ToList(), shouldBreak: () =>
                {
                    if (BossPlayer.Attacker.CurrentAttack == null)
                        return true;

                    return wasPlayerHurt;
                }, doesDamageCount: (dmg) =>
                {
                    wasPlayerHurt = true;
                    return true;
                });

                yield return new WaitForSeconds(2f);
                
                yield return OverlayController.Fade(1f, Color.black);

                RestorePositions();

                // Only after a clean dodge is the Guardian moved to the origin; after a failed one
                // it stays where its attack left it for the retry.
                if(!wasPlayerHurt)
                {
                    BossPlayer.transform.position = Vector2.zero;
                }

                yield return ShowDialogueUI();

                yield return OverlayController.Fade(1f, 0f);
            }

            // Restores health and clears NoDeath and PreventWalk, both left set by the last dash
            // attempt.
            ResetTutorialStats(BossPlayer);

            yield return ShowText("Good job!  Keep in mind that dodging makes you temporarily invincible.  Very useful if you're in a tight spot!");

            yield return ShowText("Your first weapon is the sword.");

            yield return ShowText("Press the <b>Right Trigger</b> to attack with the sword.");

            yield return ShowText("Try attacking the Shadow Guardian with the sword.");

            SavePositions();

            yield return HideDialogueUI();

            yield return ShowOverlayText("<b>Right Trigger</b> for Sword\nAttack the Guardian");

            foreach(var ply in PlayerManager.GetAllPlayers())
            {
                ply.AllowLightAttack = false;
            }

            // A player counts once its ammo equals MaxAmmo, so every player must fill the staff
            // charges to the maximum.
            yield return TutorialBlockForeachPlayer(HasDone, (ply) => ply.PlayerAssignment.AmmoCount == ply.PlayerAssignment.MaxAmmo);

            yield return new WaitForSeconds(2f);

            yield return OverlayController.Fade(1f, Color.black);

            // The Guardian goes back to its spawn point at (0, 20) before the staff exercise.
            BossPlayer.transform.position = new Vector3(0f, 20f);

            RestorePositions();

            yield return ShowDialogueUI();

            yield return OverlayController.Fade(1f, 0f);

            ResetTutorialStats(BossPlayer);

            yield return ShowText("Your second weapon is the staff.  Each attack with the sword adds a charge to the staff.");

            yield return ShowText("Press the <b>Right Bumper</b> to cast an elemental fireball.  Aim with the <b>Left Stick</b> or <b>Right Stick</b>.");

            yield return ShowText("Your available charges are visible at the top of the screen.");

            yield return ShowText("Try using up all of your cast charges on the Shadow Guardian.");

            SavePositions();

            yield return HideDialogueUI();

            yield return ShowOverlayText("<b>Right Bumper + Left Stick/Right Stick</b> to <b>Cast Projectile</b>\nFire all of your projectiles at the Guardian");

            foreach(var ply in PlayerManager.GetAllPlayers())
            {
                // The attack flags swap for the staff exercise: light attacks are allowed again
                // and heavy attacks are turned off until the element lessons.
                ply.AllowLightAttack = true;
                ply.AllowHeavyAttack = false;
            }

            // The reverse of the sword exercise: a player counts once its ammo reaches 0, that is
            // every charge has been spent.
            yield return TutorialBlockForeachPlayer(HasDone, (ply) => ply.PlayerAssignment.AmmoCount == 0);

            yield return new WaitForSeconds(2f);

            yield return OverlayController.Fade(1f, Color.black);

            RestorePositions();

            yield return ShowDialogueUI();

            yield return OverlayController.Fade(1f, 0f);

            ResetTutorialStats(BossPlayer);

            yield return ShowText("You can attune to different elements that affect your stats in different ways.  Your active element is visible at the top of the screen.");

            foreach(var ply in PlayerManager.GetAllPlayers())
            {
                // Heavy attacks and element switching come back here; the element is set to water
                // so the fire check below is not already met by the fire set when the tutorial
                // began.
                ply.AllowHeavyAttack = true;
                ply.PlayerAssignment.DisallowElementSwitch = false;
                ply.PlayerAssignment.SetMagicType(DamageType.Water, false);
            }

            yield return ShowText("First is fire.");

            yield return ShowText("Press <b>X</b> to attune to fire.");

            // Walking is locked only while players pick the element and is unlocked once the
            // dialogue is showing again.
            foreach(var ply in PlayerManager.GetAllPlayers())
                ply.Move.PreventWalk = true;

            yield return HideDialogueUI();

            yield return ShowOverlayText("<b>X</b> for Fire");

            // Counts each player as soon as its selected element is fire.
            yield return TutorialBlockForeachPlayer(HasDone, (ply) => ply.PlayerAssignment.SelectedMagicType == DamageType.Fire);

            yield return new WaitForSeconds(1f);

            yield return ShowDialogueUI();

            foreach(var ply in PlayerManager.GetAllPlayers())
                ply.Move.PreventWalk = false;

            yield return ShowText("Fire increases your damage output.  However, be wary.  Your defense will also be lowered.");

            yield return ShowText("Attune to fire when you plan to deal high damage.  Try taking the Shadow Guardian's health down to zero.");

            SavePositions();

            yield return HideDialogueUI();

            yield return ShowOverlayText("Fire increases <b>damage</b>,  decreases <b>defense</b>\nAttack the Guardian until he is out of health");

            // Waits for the Guardian's counted damage to reach its base health, read once when the
            // wait starts; with a base health of 100, hits of 40, 40 and 30 end it on the third
            // hit, since 110 ≥ 100.
            yield return WaitForPlayerDamaged(BossPlayer, BossPlayer.Health.BaseHealth);

            yield return new WaitForSeconds(2f);

            yield return OverlayController.Fade(1f, Color.black);

            RestorePositions();

            yield return ShowDialogueUI();

            yield return OverlayController.Fade(1f, 0f);

            ResetTutorialStats(BossPlayer);

            yield return ShowText("Nice!  Next is water.");

            yield return ShowText("Press <b>Y</b> to attune to water.");

            foreach(var ply in PlayerManager.GetAllPlayers())
                ply.Move.PreventWalk = true;

            yield return HideDialogueUI();

            yield return ShowOverlayText("<b>Y</b> for Water");

            // Fire is still selected from the last exercise, so this check only passes once a
            // player actually switches to water.
            yield return TutorialBlockForeachPlayer(HasDone, (ply) => ply.PlayerAssignment.SelectedMagicType == DamageType.Water);

            yield return new WaitForSeconds(1f);

            yield return ShowDialogueUI();

            foreach(var ply in PlayerManager.GetAllPlayers())
                ply.Move.PreventWalk = false;

            // Both loop flags are reused, so they are reset to the same starting values as the
            // dash loop.
            ranOnce = false;
            wasPlayerHurt = true;

            while(wasPlayerHurt)
            {
                wasPlayerHurt = false;

                if(!ranOnce)
                {
                    yield return ShowText("Water increases your movement speed.  However, you will deal less damage.");

                    yield return ShowText("Attune to water when you plan to evade fast attacks from the Guardians.  Evade this next attack from the Shadow Guardian!");

                    ranOnce = true;
                }
                else
                {
                    yield return ShowText((PlayerManager.PlayerCount > 1 ? "One of you" : "You") + " didn't successfully evade!  Try again!");

                    yield return ShowText("Attune to water and utilize your speed to avoid the Shadow Guardian's attack.");
                }

                SavePositions();

                yield return HideDialogueUI();

                yield return ShowOverlayText("Water increases <b>speed</b>,  decreases <b>attack</b>\nAvoid the Guardian's attack");

                BossPlayer.SetAttackMode(3);
                BossPlayer.Attacker.BeginAttack(BossPlayer.Attacker.LightAttack);

                foreach(var ply in PlayerManager.GetAllPlayers())
                {
                    // Only NoDeath is set for this attempt; walking stays allowed, since players
                    // must run from the attack.
                    ply.Health.NoDeath = true;
                }

                yield return WaitForPlayersDamaged(PlayerManager.GetAllPlayers().ToList(), shouldBreak: () =>
                {
                    if (BossPlayer.Attacker.CurrentAttack == null)
                        return true;

                    return wasPlayerHurt;
                }, doesDamageCount: (dmg) =>
                {
                    wasPlayerHurt = true;
                    return true;
                });

                yield return new WaitForSeconds(2f);

                yield return OverlayController.Fade(1f, Color.black);

                RestorePositions();

                // The Guardian is returned to (0, 20) after every attempt, whether it hit or not.
                inst.transform.position = new Vector3(0f, 20f);
                
                yield return ShowDialogueUI();

                yield return OverlayController.Fade(1f, 0f);
            }

            ResetTutorialStats(BossPlayer);

            yield return ShowText("Good!  Last but not least is earth.");

            ranOnce = false;
            wasPlayerHurt = true;

            while(wasPlayerHurt)
            {
                wasPlayerHurt = false;

                if(!ranOnce)
                {
                    yield return ShowText("Press <b>B</b> to attune to earth.");

                    yield return ShowText("Earth increases your defense and allows you to use your stamina as a shield,  but your movement will be slow.");

                    yield return ShowText("Quick!  Attune to earth to block this powerful attack from the Shadow Guardian!");
                    
                    ranOnce = true;
                }
                else
                {
                    // Runs only on retries, to restore the health lost in the failed block before
                    // the next attempt; it also clears NoDeath, which is set again below before
                    // the attack.
                    ResetTutorialStats(BossPlayer);

                    yield return ShowText((PlayerManager.PlayerCount > 1 ? "One of you" : "You") + " didn't successfully block!  Try again!");

                    yield return ShowText("Press <b>B</b> to attune to earth and block this powerful attack from the Shadow Guardian!");
                }

                SavePositions();

                yield return HideDialogueUI();

                yield return ShowOverlayText("<b>B</b> for Earth\nEarth increases <b>defense</b>, decreases <b>speed</b>\nSwitch to Earth to absorb the Guardian's damage");

                BossPlayer.SetAttackMode(6);
                BossPlayer.Attacker.BeginAttack(BossPlayer.Attacker.LightAttack);

                foreach(var ply in PlayerManager.GetAllPlayers())
                {
                    ply.Health.NoDeath = true;
                }

                yield return WaitForPlayersDamaged(PlayerManager.GetAllPlayers().ToList(), shouldBreak: () =>
                {
                    if (BossPlayer.Attacker.CurrentAttack == null)
                        return true;

                    return wasPlayerHurt;
                }, doesDamageCount: (dmg) =>
                {
                    // Zero-damage hits still count toward the total, so with the default amount of
                    // 0 a fully absorbed hit ends the wait as a success; only a hit with positive
                    // damage marks the attempt as failed.
                    if(dmg.Amount > 0f)
                        wasPlayerHurt = true;

                    return true;
                });

                yield return new WaitForSeconds(2f);
                

                yield return OverlayController.Fade(1f, Color.black);

                RestorePositions();

                // After a successful block, every other player is moved onto the first player's
                // position so all of them stand on one spot for the attack that follows.
                if(!wasPlayerHurt)
                {
                    Transform first = null;

                    foreach(var ply in PlayerManager.GetAllPlayers())
                    {
                        if(!first)
                        {
                            first = ply.transform;
                        }
                        else
                        {
                            ply.transform.position = first.position;
                        }
                    }
                }

                inst.transform.position = new Vector3(0f, 20f);

                yield return ShowDialogueUI();

                yield return OverlayController.Fade(1f, 0f);
            }

            foreach(var ply in PlayerManager.GetAllPlayers())
                ply.PlayerAssignment.SetMagicType(DamageType.Holy, false);

            yield return ShowText("Phew!  That was a close one!  Wait...  What is the Shadow Guardian doing?");

            // Endurance is set to a tenth of its base value, for example 100 becomes 10.
            foreach(var ply in PlayerManager.GetAllPlayers())
                ply.Endurance = ply.EnduranceComponent.BaseEndurance / 10f;

            SavePositions();

            HideUIContent();

            // Repeats the Guardian's attack until some player's health reads below its base.
            // Health is checked just after each attack starts, so damage from one attack is
            // noticed at the start of the next one, and that attack still plays out before the
            // loop ends.
            bool playerTakeDamage = false;

            while(!playerTakeDamage)
            {
                BossPlayer.SetAttackMode(0);
                BossPlayer.Attacker.BeginAttack(BossPlayer.Attacker.LightAttack);

                foreach(var ply in PlayerManager.GetAllPlayers())
                {
                    if (ply.Health.CurrentHealth < ply.Health.BaseHealth)
                        playerTakeDamage = true;
                }

                // Polls once per frame until the current attack ends, so a new attack never starts
                // while one is still running.
                while(BossPlayer.Attacker.CurrentAttack != null)
                    yield return null;
            }

            yield return OverlayController.Fade(1f, Color.black);

            RestorePositions();
            BossPlayer.GetComponent<CameraTrackTarget>().enabled = false;
            inst.transform.position = new Vector3(0f, 20f);
            TutorialAssetComponent.Instance.SetTutorialCamera(false);

            yield return OverlayController.Fade(1f, 0f);

            yield return ShowText("Yikes.  That was rough.  Are you alright?");

            yield return ShowText("You've got to be careful!  You can still take damage if you run out of stamina.");

            yield return ShowText("Your stamina will not recharge while in earth. Swap to fire or water to recharge!");

            foreach(var ply in PlayerManager.GetAllPlayers())
                ply.Move.PreventWalk = true;

            yield return HideDialogueUI();

            yield return ShowOverlayText("<b>Fully recharge your stamina in <b>Fire</b> or <b>Water</b>\nAttune <b>Fire</b> or <b>Water</b>");

            // A player counts only on a frame where its current endurance exactly equals its base
            // endurance.
            yield return TutorialBlockForeachPlayer(HasDone, (ply) => ply.EnduranceComponent.CurrentEndurance == ply.EnduranceComponent.BaseEndurance);

            yield return new WaitForSeconds(1f);

            yield return ShowDialogueUI();

            // Also clears NoDeath, left on from the earth exercise through the staged attack, so
            // players can die again once the tutorial is over.
            foreach(var ply in PlayerManager.GetAllPlayers())
            {
                ply.Move.PreventWalk = false;
                ply.Health.NoDeath = false;
            }
            
            yield return OverlayController.Fade(1f, Color.black);

            // Destroys the spawned copy, not the Boss template, so the next tutorial run can
            // instantiate a fresh Guardian.
            UnityEngine.Object.Destroy(inst);

            // Cleared before the closing lines so that rerunning the dialogue no longer routes
            // into the tutorial.
            QuestManager.SetQuestStage("TUTORIAL_ACTIVE", 0);

            // Undoes the move and the disabling done at the start of the tutorial, in the same
            // terms.
            Floaty.transform.position -= new Vector3(100f, 0f, 0f);
            Floaty.GetComponent<CameraTrackTarget>().enabled = true;
            Floaty.enabled = true;

            yield return OverlayController.Fade(1f, 0f);

            UnityEngine.Object.Destroy(OverlayTextManager.Instance.gameObject);

            yield return ShowText("You can pause the game at any time by pressing the <b>Start Button</b>.");
        }

        private IEnumerator RunIntroDialogue()
        {
            // The overlay is made black before the first lines, and the later two-second fade to 0
            // reveals the scene after them.
            OverlayController.SetOverlayColor(Color.black);

            yield return ShowText(PlayerManager.PlayerCount > 1 ? "Hmm...  More of them..." : "Hmm...  Another one...");

            yield return ShowText("Perhaps there is a chance after all...");

            DialogueUIManager.Instance.ResetWindows();

            yield return OverlayController.Fade(2f, 0f);

            yield return new WaitForSeconds(1f);

            yield return ShowText("Finally awake, I see.");

            // A single response whose callback does nothing; it only waits for the player to
            // confirm before the conversation goes on.
            yield return ShowResponses(new DialogueManager.DialogueResponse()
            {
                Text = PlayerManager.PlayerCount > 1 ? "What are you talking about?  Where are we?" : "What are you talking about?  Where am I?",
                Selected = () => { },
            });

            yield return ShowText("Ehm...  Right, I suppose you'll want answers...");

            yield return ShowText("You, like me, are trapped in the Underworld.  It is unfortunate, but unavoidable, given, well...  The state of things...");

            yield return ShowResponses(new DialogueManager.DialogueResponse()
            {
                Text = "What is that supposed to mean?",
                Selected = () => { },
            });

            yield return ShowText("Never mind that for now.  The important thing is that we're trapped, and there's almost nothing we can do about it.");

            yield return ShowResponses(new DialogueManager.DialogueResponse()
            {
                Text = "Almost?",
                Selected = () => { },
            });

            yield return ShowText("Well, yes, there is a way out...  But it won't be easy.");

            yield return ShowText("The only way out is through a locked gate, guarded by three legendary Guardians.");

            yield return ShowText("If the Guardians are defeated, the gate unlocks and we go free.");

            // The choice adds 10 to either PL_ADVENTUROUS or PL_COWARDLY; the follow-up talks read
            // these stages to pick their remarks.
            yield return ShowResponses(new DialogueManager.DialogueResponse()
            {
                Text = "Guardians, eh?  They don't sound too tough.",
                Selected = () => QuestManager.IncrementQuestStage("PL_ADVENTUROUS", 10),
            }, new DialogueManager.DialogueResponse()
            {
                Text = "That sounds a bit dangerous...  Can't you defeat them?",
                Selected = () => QuestManager.IncrementQuestStage("PL_COWARDLY", 10),
            });

            // PL_ADVENTUROUS only rises above 0 when the first choice above was picked, so picking
            // the cautious reply leads to the else branch.
            if(QuestManager.GetQuestStage("PL_ADVENTUROUS") > 0)
            {
                QuestManager.SetQuestStage("FLOATY_HASMENTIONEDCENTURIES", 1);
                yield return ShowText("Ha!  A bit cocky, are we?");

                yield return ShowText("Many who have come before you shared a similar mindset.  Yet the guardians stand...");

                yield return ShowText("I, myself, have tried countless times over the course of several centuries to best those beasts.");
            }
            else
            {
                QuestManager.SetQuestStage("FLOATY_HASMENTIONEDCENTURIES", 1);
                yield return ShowText("Believe me, I have tried countless times over the course of several centuries to best those beasts.");

                yield return ShowText("I am far too weak now to stand a chance against them.  But you...  I see something special within you.");
            }

            yield return ShowResponses(new DialogueManager.DialogueResponse()
            {
                Text = "Centuries?  How long have you been here?",
                Selected = () => { },
            });

            yield return ShowText("Too long...");

            // Inserts the player count in words only with more than one player, for example
            // NumberToWords(3); with one player an empty string is inserted.
            yield return ShowText("If we are to be free of this place, you " + (PlayerManager.PlayerCount > 1 ? BaseDialogue.NumberToWords(PlayerManager.PlayerCount) : string.Empty) + " must defeat the Guardians in sequence.");

            yield return ShowText("I see you have weapons with you...  Do you know how to use them?");
            // Stays -1 unless a response callback sets it; only 0 plays the tutorial, so both 1
            // and an unset -1 take the skip path.
            int selected = -1;

            yield return ShowResponses(new DialogueManager.DialogueResponse() { Text = "Yes, I already know how to use them [Skip Tutorial]", Selected = () => selected = 1 }, new DialogueManager.DialogueResponse() { Text = "No, could you show me?", Selected = () => selected = 0 });

            if(selected == 0)
            {
                yield return Tutorial();
            }
            else
            {
                yield return ShowText("Good.  The Guardians are powerful - you must be attentive, skilled, and patient if you wish to defeat them.");
            }
            
            yield return ShowText("The first Guardian is through the door to the north west.  Go - defeat him!");

            yield return ShowText("If you need any help, you can come back and talk to me again at any time.");

            yield return ShowResponses(new DialogueManager.DialogueResponse()
            {
                Text = "Okay, I'll go there now.",
                Selected = () => { },
            });

            // Stage 10 is at least 0, so every later run of RunDialogue goes to RunSecondConvo.
            QuestManager.SetQuestStage("MQ_GAMESTART", 10);
        }

        private IEnumerator RunSecondConvo()
        {
            // The branches follow the first boss without a recorded victory, checked in order 0,
            // 1, 2, with -1 meaning no victory; when all three are recorded the final branch runs.
            if(QuestManager.GetQuestStage("BOSS0_VICTORY") == -1)
            {
                // A recorded defeat of the first boss gets the consolation text; otherwise the
                // player is only nudged back to the fight.
                if(QuestManager.GetQuestStage("BOSS0_DEFEAT") != -1)
                {
                    yield return ShowText("Oof...  That was pretty brutal...  I'm amazed you made it out in one piece.");
                
                    // The totem hint is only given when a timeout on the first boss was recorded.
                    if(QuestManager.GetQuestStage("BOSS0_DIDTIMEOUT") != -1)
                    {
                        yield return ShowText("One thing that might help you out - that totem seems to be generating the Guardian's shield.");
                    
                        yield return ShowText("Perhaps you should take out that totem before attacking the Guardian.");
                    }
                
                    yield return ShowText("Is there anything you need before you try again?");
                    int selected = -1;

                    yield return ShowResponses(new DialogueManager.DialogueResponse()
                    {
                        Text = "No. Let " + (PlayerManager.PlayerCount > 1 ? "us" : "me") + " give it another shot.",
                        Selected = () => { },
                    }, new DialogueManager.DialogueResponse()
                    {
                        Text = "Could you show me how to use my weapons again? [Repeat Tutorial]",
                        Selected = () => selected = 0
                    });

                    // Only the repeat response sets selected, so this is true only when the
                    // tutorial was asked for.
                    if(selected != -1)
                    {
                	    bool makesSense = false;
                	
                	    // Plays the tutorial again until the player answers that it made sense;
                	    // the other answer leaves makesSense false and loops.
                	    while(!makesSense)
                	    {
                            yield return Tutorial();

                            yield return ShowText("Got it?");
                		    yield return ShowResponses(new DialogueManager.DialogueResponse()
                		    {
                			    Text = "Yeah, I've got it.",
                			    Selected = () => makesSense = true,
                		    }, new DialogueManager.DialogueResponse()
                		    {
                			    Text = "No, could you explain it again?",
                			    Selected = () => { }
                		    });
                	    }
                    }
                }
                else
                {
                    yield return ShowText("Shouldn't you be fighting the first guardian?");

                    // Loops until the player picks the first response; response is reset to -1 on
                    // every pass, so an earlier repeat choice does not carry over.
                    while(true)
                    {
                        int response = -1;

                        yield return ShowResponses(new DialogueManager.DialogueResponse()
                        {
                            Text = "Yes, I'll go do that now.",
                            Selected = () => { },
                        }, new DialogueManager.DialogueResponse()
                        {
                            Text = "Could you show me how to use my weapons again? [Repeat Tutorial]",
                            Selected = () => response = 0
                        });

                        if(response == 0)
                        {
                            yield return Tutorial();

                            yield return ShowText("Now go defeat the first guardian!");
                        }
                        else
                            break;
                    }
                }
            }
            else if(QuestManager.GetQuestStage("BOSS1_VICTORY") == -1)
            {
                // The victory speech plays once; the flag set at its end keeps it from repeating
                // on later visits.
                if(QuestManager.GetQuestStage("FLOATY_GIVEN_BOSS0_VICTORY_SPEECH") == -1)
                {
                    yield return ShowText("You have beaten the first Guardian! That wasn't so bad, was it?");

                    // Any stage above -1 counts as adventurous here, and the attempt remarks
                    // depend on whether a defeat was ever recorded.
                    if(QuestManager.GetQuestStage("PL_ADVENTUROUS") > -1)
                    {
                        if(QuestManager.GetQuestStage("BOSS0_DEFEAT") == -1)
                        {
                            yield return ShowText("It seems that your cockiness from our first conversation was deserved - you defeated the first Guardian on your first attempt!");
                        }
                        else
                        {
                            // Attempts are the recorded defeat stage plus 1, for example a stage
                            // of 2 gives NumberToWords(3) attempts.
                            yield return ShowText("It seems that your cockiness from our first conversation was ill deserved - it took you " + BaseDialogue.NumberToWords(QuestManager.GetQuestStage("BOSS0_DEFEAT") + 1) + " attempts to defeat the first Guardian!");
                        }
                    }
                    else
                    {
                        if(QuestManager.GetQuestStage("BOSS0_DEFEAT") == -1)
                        {
                            yield return ShowText("It seems that your reservedness from our first conversation was unwarranted - you defeated the first Guardian on your first attempt!");
                        }
                        else
                        {
                            yield return ShowText("It seems that your reservedness from our first conversation was smart - it took you " + BaseDialogue.NumberToWords(QuestManager.GetQuestStage("BOSS0_DEFEAT") + 1) + " attempts to defeat the first Guardian!");
                        }
                    }

                    yield return ShowText("The door to the second Guardian has been unlocked, but be careful. The second Guardian will be much tougher.");

                    QuestManager.SetQuestStage("FLOATY_GIVEN_BOSS0_VICTORY_SPEECH", 1);
                }

                // Shown on every visit while a defeat against the second boss is recorded, even
                // after the victory speech has played.
                if(QuestManager.GetQuestStage("BOSS1_DEFEAT") != -1)
                {
                    yield return ShowText("Ouch! That looks like it hurt.");
                }

                yield return ShowText("Is there anything you need before you go?");

                int selected = -1;

                yield return ShowResponses(new DialogueManager.DialogueResponse()
                {
                    Text = "No. " + (PlayerManager.PlayerCount > 1 ? "We" : "I") + " won't let you down!",
                    Selected = () => { },
                }, new DialogueManager.DialogueResponse()
                {
                    Text = "Could you show me how to use my weapons again? [Repeat Tutorial]",
                    Selected = () => selected = 0
                });

                // selected is only set by the repeat response, so any other outcome goes straight
                // on without the tutorial.
                if (selected != -1)
                {
                    yield return Tutorial();

                    yield return ShowText("Now go defeat the second guardian!");
                }
            }
            else if(QuestManager.GetQuestStage("BOSS2_VICTORY") == -1)
            {
                // Same structure as the previous branch, moved one boss along: a one-time speech
                // for the second victory, then the remark and offer for the final boss.
                if(QuestManager.GetQuestStage("FLOATY_GIVEN_BOSS1_VICTORY_SPEECH") == -1)
                {
                    yield return ShowText("Wow, you have defeated the second guardian!  Very impressive...  We might have a chance of escape after all!");
                    
                    if(QuestManager.GetQuestStage("PL_ADVENTUROUS") > -1)
                    {
                        if(QuestManager.GetQuestStage("BOSS1_DEFEAT") == -1)
                        {
                            yield return ShowText("It seems that your cockiness from our first conversation was deserved - you defeated the second Guardian on your first attempt!");
                        }
                        else
                        {
                            yield return ShowText("It seems that your cockiness from our first conversation was ill deserved - it took you " + BaseDialogue.NumberToWords(QuestManager.GetQuestStage("BOSS1_DEFEAT") + 1) + " attempts to defeat the second Guardian!");
                        }
                    }
                    else
                    {
                        if(QuestManager.GetQuestStage("BOSS1_DEFEAT") == -1)
                        {
                            yield return ShowText("It seems that your reservedness from our first conversation was unwarranted - you defeated the second Guardian on your first attempt!");
                        }
                        else
                        {
                            yield return ShowText("It seems that your reservedness from our first conversation was smart - it took you " + BaseDialogue.NumberToWords(QuestManager.GetQuestStage("BOSS1_DEFEAT") + 1) + " attempts to defeat the second Guardian!");
                        }
                    }

                    yield return ShowText("The door to the final Guardian has been unlocked.  You have gotten this far - don't let him stop us from escaping.");

                    QuestManager.SetQuestStage("FLOATY_GIVEN_BOSS1_VICTORY_SPEECH", 1);
                }

                // Shown on every visit while a defeat against the final boss is recorded.
                if(QuestManager.GetQuestStage("BOSS2_DEFEAT") != -1)
                {
                    yield return ShowText("Ouch! That looks like it hurt.");
                }

                yield return ShowText("Is there anything you need before you go?");

                int selected = -1;

                yield return ShowResponses(new DialogueManager.DialogueResponse()
                {
                    Text = "No. " + (PlayerManager.PlayerCount > 1 ? "We" : "I") + " won't let you down!",
                    Selected = () => { },
                }, new DialogueManager.DialogueResponse()
                {
                    Text = "Could you show me how to use my weapons again? [Repeat Tutorial]",
                    Selected = () => selected = 0
                });

                if (selected != -1)
                {
                    yield return Tutorial();

                    yield return ShowText("Now go defeat the final guardian!");
                }
            }
            else
            {
                // Reached only when all three boss victories are recorded; the closing speech is
                // likewise given only once.
                if(QuestManager.GetQuestStage("FLOATY_GIVEN_BOSS2_VICTORY_SPEECH") == -1)
                {
                    yield return ShowText("Thanks for playing the demo!");

                    if(QuestManager.GetQuestStage("PL_ADVENTUROUS") > -1)
                    {
                        if(QuestManager.GetQuestStage("BOSS2_DEFEAT") == -1)
                        {
                            yield return ShowText("It seems that your cockiness from our first conversation was deserved - you defeated the final Guardian on your first attempt!");
                        }
                        else
                        {
                            yield return ShowText("It seems that your cockiness from our first conversation was ill deserved - it took you " + BaseDialogue.NumberToWords(QuestManager.GetQuestStage("BOSS2_DEFEAT") + 1) + " attempts to defeat the final Guardian!");
                        }
                    }
                    else
                    {
                        if(QuestManager.GetQuestStage("BOSS2_DEFEAT") == -1)
                        {
                            yield return ShowText("It seems that your reservedness from our first conversation was unwarranted - you defeated the final Guardian on your first attempt!");
                        }
                        else
                        {
                            yield return ShowText("It seems that your reservedness from our first conversation was smart - it took you " + BaseDialogue.NumberToWords(QuestManager.GetQuestStage("BOSS2_DEFEAT") + 1) + " attempts to defeat the final Guardian!");
                        }
                    }

                    // Marks the speech as given, so later visits skip straight to the
                    // continue-or-reset choice.
                    QuestManager.SetQuestStage("FLOATY_GIVEN_BOSS2_VICTORY_SPEECH", 1);
                }

                yield return ShowText("Would you like to continue exploring the game world, or reset the game?");

                int selected = -1;

                yield return ShowResponses(new DialogueManager.DialogueResponse()
                {
                    Text = "[CONTINUE EXPLORING]",
                    Selected = () => selected = 0
                }, new DialogueManager.DialogueResponse()
                {
                    Text = "[RESET GAME]",
                    Selected = () => selected = 1
                });

                // Only 0 keeps playing; 1, and a selected still at -1, both take the reset path.
                if(selected == 0)
                {
                    yield return ShowText("You have completed all of the content currently in the game.  If you would like to repeat a boss fight, enter their arena and walk into the green box that says \"Reset Boss\"");

                    yield return ShowText("Talk to me if you would like to reset, or just use the pause menu.  Or just walk away from the computer.  You have so many options!");
                }
                else
                {
                    yield return ShowText("Thanks for playing!  Hope to see you for the next playtest!");

                    // Loads the main menu level, leaving the current game.
                    LoadSystem.Load(GameLevels.MainMenu);
                }
            }
        }
    }
}
