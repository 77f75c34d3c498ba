/*
 * Two end-game conversations with the companion boss, registered as FLOATY_DEATH and GAMEEND. Both
 * pull scene objects such as Floaty, the portal and the audio from the FinalCutsceneReferences
 * singleton into lazily cached properties. The death dialogue leaves Floaty's camera target as the
 * only enabled one, plays his farewell and removes him while leaving his animated body behind. It
 * then opens the portal and re-enables the other targets when the dialogue ends. The ending
 * dialogue charges a portal with growing screen shake, then lets the player fight Floaty, which
 * sets his AI to Boss3Phase1, or let him escape, which fades out and loads the end screen.
 */
using System.Collections;
using System.Collections.Generic;
using Dialogue;
using UnityEngine;
using UnityEngine.Audio;
using AI;
using AI.Boss3;
namespace Dialogue.Scripts.Floaty
{
    
    [RegisterDialogue("FLOATY_DEATH")]
    public class FloatyDeathDialogue : CoroutineDialogue
    {

        PlayerController _floaty;

        public FinalCutsceneReferences References => SingletonBehavior<FinalCutsceneReferences>.Instance;

        /// <summary>
        /// The reference is fetched from the singleton on first use, and again whenever the cached
        /// object has been destroyed, since a destroyed Unity object compares false.
        /// </summary>
        public PlayerController Floaty
        {
            get
            {
                if (!_floaty)
                {
                    _floaty = SingletonBehavior<FinalCutsceneReferences>.Instance.Floaty;
                }

                return _floaty;
            }
        }

        ParticleSystem _portal;
        public ParticleSystem Portal
        {
            get
            {
                if (!_portal)
                {
                    _portal = SingletonBehavior<FinalCutsceneReferences>.Instance.Portal;
                }
                return _portal;
            }
        }

        CameraTrackTarget _portalTrack;

        public CameraTrackTarget PortalTrack
        {
            get
            {
                if (!_portalTrack)
                {
                    _portalTrack = Portal.GetComponent<CameraTrackTarget>();
                }

                return _portalTrack;
            }
        }

        /// <summary>
        /// Camera targets this dialogue turned off. Each start gets a fresh instance from the
        /// registry factory, so the list begins empty.
        /// </summary>
        [SerializeField]
        private List<CameraTrackTarget> DisabledTargets = new List<CameraTrackTarget>();

        CameraTrackTarget _floatyTrack;

        public CameraTrackTarget FloatyTrack
        {
            get
            {
                if (!_floatyTrack)
                {
                    _floatyTrack = Floaty.GetComponentInChildren<CameraTrackTarget>(true);
                }

                return _floatyTrack;
            }
        }

        
        public override void OnDialogueEnd()
        {
            foreach (var target in DisabledTargets)
            {
                // This check skips targets that were destroyed during the cutscene.
                if (target)
                {
                    target.enabled = true;
                }
            }
            
            base.OnDialogueEnd();
        }

        protected override IEnumerator RunDialogue()
        {
            {
                // Hides Floaty's attack effects if he has the attack component; the inner block
                // keeps attacks scoped to this step.
                var attacks = Floaty.GetComponent<Boss3AttackAssignment>();
                if (attacks)
                {
                    attacks.EffectsRoot.SetActive(false);
                }
            }
            // Every target in Targets except Floaty's is recorded and turned off, and
            // OnDialogueEnd turns the recorded ones back on.
            foreach (var target in CameraTrackTarget.Targets)
            {
                if (target != FloatyTrack)
                {
                    DisabledTargets.Add(target);
                }
            }

            foreach (var target in DisabledTargets)
            {
                target.enabled = false;
            }

            SetProfileImage("Sprites/Profiles/FloatyProfile");
            
            yield return RunStartDialogue();

            
        }

        IEnumerator RunStartDialogue()
        {
            // Making the body kinematic stops physics from moving him during the speech.
            Floaty.GetComponent<Rigidbody2D>().isKinematic = true;
            SingletonBehavior<DialogueUIManager>.Instance.ResetWindows();
            References.BossMusic.FadeOut(0.1f);
            // The first wait uses real time, so it still passes when the time scale is zero; the
            // second uses scaled time.
            yield return new WaitForSecondsRealtime(1);
            yield return new WaitForSeconds(0.1f);
            yield return ShowText("...");
            yield return ShowText("So this is how it gets me...");

            // With two players this reads "My first friends in ages, my enemies..."; with one, "My
            // first friend in ages, my enemy...".
            yield return ShowText($"My first friend{(PlayerManager.PlayerCount > 1 ? "s" : string.Empty)} in ages, my enem{(PlayerManager.PlayerCount > 1 ? "ies" : "y")}...");

            yield return ShowText("...");

            yield return ShowText("At least I fall knowing that your escape will be my legacy...");

            yield return ShowText($"Savor your freedom, friend{(PlayerManager.PlayerCount > 1 ? "s" : string.Empty)}.  I fear I shall never see mine...");

            yield return ShowText("Farewell...");
            SingletonBehavior<DialogueUIManager>.Instance.ResetWindows();
            // The windows are cleared and the dead animation flag is set before the sound starts,
            // so the death plays with no text on screen.
            Floaty.GetComponent<MinimalAnimationController>().UseDead = true;
            var deathSound = SoundManager.PlaySpatialSound(
                Floaty.transform.position, 
                "Sounds/Bosses/Boss3/Boss3_Death",
                null,
                MixerGroups.Master.Diagetic.Enemies.Mixer,
                0.6f,
                0.5f
                );
            deathSound.FadeOut(2);
            // The four-second wait outlasts the two-second sound fade before Floaty is removed.
            yield return new WaitForSeconds(4f);
            var anim = Floaty.GetComponentInChildren<Animator>();
            // The animator object is unparented before Floaty is destroyed, so the body stays in
            // the scene, and its collider is removed so it no longer takes part in collisions.
            anim.transform.parent = null;
            Destroy(anim.GetComponent<Collider2D>());
            Destroy(Floaty.gameObject);
            // The quest stage is set, then the portal effect, its audio and its camera target are
            // switched on.
            QuestManager.SetQuestStage("FLOATY_VICTORY", 1);
            Portal.Play();
            References.PortalAudio.FadeIn(0.3f);
            PortalTrack.enabled = true;
        }
    }

    [RegisterDialogue("GAMEEND")]
    public class GameEndFloatyDialogue : CoroutineDialogue
    {

        PlayerController _floaty;

        public FinalCutsceneReferences References => SingletonBehavior<FinalCutsceneReferences>.Instance;

        public PlayerController Floaty
        {
            get
            {
                if (!_floaty)
                {
                    _floaty = SingletonBehavior<FinalCutsceneReferences>.Instance.Floaty;
                }

                return _floaty;
            }
        }

        ParticleSystem _portal;
        public ParticleSystem Portal
        {
            get
            {
                if (!_portal)
                {
                    _portal = SingletonBehavior<FinalCutsceneReferences>.Instance.Portal;
                }
                return _portal;
            }
        }

        CameraTrackTarget _portalTrack;

        public CameraTrackTarget PortalTrack
        {
            get
            {
                if (!_portalTrack)
                {
                    _portalTrack = Portal.GetComponent<CameraTrackTarget>();
                }

                return _portalTrack;
            }
        }
        
        
        
        
        public override void OnDialogueEnd()
        {
            
            base.OnDialogueEnd();
        }

        protected override IEnumerator RunDialogue()
        {
            
            SetProfileImage("Sprites/Profiles/FloatyProfile");
            
            yield return RunStartDialogue();

            
        }

        IEnumerator RunStartDialogue()
        {
            
            SingletonBehavior<DialogueUIManager>.Instance.ResetWindows();
            yield return ShowText("Wow, you actually did it!  After all this time...");
            yield return ShowText("I don't know about you, but I'm ready to get out of here!");
            yield return ShowText("Your defeat of the Guardians has restored some of my previous power.  I should be able to open up a portal and get us to a better place.");
            yield return ShowText("Just give me one second to open up the portal...");
            
            // The dialogue content is hidden while the portal charges, and ShowDialogueUI brings
            // it back after the blast.
            HideUIContent();
            SoundManager.PlaySpatialSound(
                Portal.transform.position,
                "Sounds/Portal/Portal_ChargeAndExplode_1",
                null,
                MixerGroups.Master.Diagetic.Enemies.Mixer
            );
            Portal.Play();
            References.PortalAudio.FadeIn(0.3f);
            PortalTrack.enabled = true;
            // Shake is added every frame for three seconds of level time, and the second argument
            // is deltaTime * elapsed / 5 * 60, so it ramps up. At 60 fps, with deltaTime about
            // 0.0167, it is about 0.3 after 1.5 seconds and about 0.6 at 3 seconds. Scaling by
            // deltaTime keeps the per-second total similar at other frame rates.
            float start = Time.timeSinceLevelLoad;
            float end = start + 3;
            while (Time.timeSinceLevelLoad < end)
            {
                ScreenShake.AddScreenShake(4, 1f * Time.deltaTime * (Time.timeSinceLevelLoad - start) / 5f * 60, UnityEngine.Random.Range(5f, 8f));
                yield return null;
            }
            // A single larger shake marks the blast as the portal stops and its burst effect
            // plays.
            ScreenShake.AddScreenShake(3, 5, 4);
            Portal.Stop();
            References.PortalBoom.Play();
            References.PortalAudio.FadeOut(0.1f);
            References.HubMusic.FadeOut(0.1f);
            yield return new WaitForSeconds(0.3f);
            // The portal camera target is turned off 0.3 seconds after the blast.
            PortalTrack.enabled = false;

            yield return new WaitForSeconds(1);
            yield return ShowDialogueUI();
            yield return ShowText("Wait...  No...");
            yield return ShowText("This can't be...");
            // A single response with an empty callback only makes the player acknowledge the line
            // before the story goes on.
            yield return ShowResponses(new DialogueManager.DialogueResponse
            {
                Text = "What's wrong?",
                Selected = () => { }
            });
            yield return ShowText("I'm so sorry...  But I am only strong enough to open a portal for myself...");
            yield return ShowText("The only thing that could make a portal strong enough for you as well...");
            yield return ShowText("... <b>is my death</b>...");
            yield return ShowResponses(new DialogueManager.DialogueResponse
            {
                Text = "Are you saying that only one of us is going to leave here?",
                Selected = () => { }
            });
            yield return ShowText("...");
            yield return ShowText("...Yes...");
            // Wording switches on player count, for example "yourselves" with two players and
            // "yourself" with one.
            yield return ShowText($"Please...  You've proven {(PlayerManager.PlayerCount > 1 ? "yourselves" : "yourself")} strong enough to escape once.");
            yield return ShowText("I've been trapped here longer than you can possibly imagine.  If you care for me at all... let me go.");
            int selected = -1;
            yield return ShowResponses(new DialogueManager.DialogueResponse
                {
                    Text = $"No, {(PlayerManager.PlayerCount > 1 ? "we" : "I")} fought for {(PlayerManager.PlayerCount > 1 ? "our" : "my")} freedom. [Refuse To Let Him Go]",
                    Selected = () => selected = 0
                },
                new DialogueManager.DialogueResponse
                {
                    Text = $"Okay - {(PlayerManager.PlayerCount > 1 ? "we" : "I")} will stay here in your place. [Allow Him To Escape]",
                    Selected = () => selected = 1
                });
            
            // selected starts at -1, so only 0 leads to the fight; any other value, including no
            // recorded choice, leads to the escape ending.
            if (selected == 0)
            {
                yield return PreFight();
            }
            else
            {
                yield return AllowEscape();
            }
        }
        IEnumerator ResumeFight()
        {
            References.HubMusic.Stop();
            References.BossMusic.Play();
            Floaty.gameObject.AddComponent<CameraTrackTarget>();
            Floaty.GetComponent<BossInputController>().Machine.SetState<Boss3Phase1>();
            yield break;
        }

        /// <summary>
        /// The fight begins once the last line is shown, by giving Floaty a camera target and
        /// switching his boss state machine to Boss3Phase1.
        /// </summary>
        IEnumerator PreFight()
        {
            yield return ShowText("...");
            References.BossMusic.Play();
            yield return ShowText("After all I've done for you...");
            yield return ShowText("I'm sorry, but I have been here for long enough.");
            yield return ShowText("I refuse to be held captive any longer.");
            yield return ShowText("I'm sorry...  But it must be done.");
            Floaty.gameObject.AddComponent<CameraTrackTarget>();
            Floaty.GetComponent<BossInputController>().Machine.SetState<Boss3Phase1>();
        }

        /// <summary>
        /// Waits one frame, then sets the overlay alpha to zero; AllowEscape starts it right after
        /// requesting the end screen load.
        /// </summary>
        IEnumerator EndLogic()
        {
            yield return null;
            OverlayController.SetOverlayAlpha(0);
        }
        IEnumerator AllowEscape()
        {
            var portalAudio = References.PortalAudio;
            yield return ShowText("...");
            yield return ShowText($"I can't believe you would condemn yoursel{(PlayerManager.PlayerCount > 1 ? "ves" : "f")} to an eternity here for my sake...");
            yield return ShowText("I will never be able to repay you for what you are doing.  I hope that some day you, too, can escape.");
            yield return ShowText("...");
            yield return ShowText("Thank you.");
            SingletonBehavior<DialogueUIManager>.Instance.ResetWindows();
            References.PortalAudio.FadeIn(0.3f);
            Portal.Play();
            PortalTrack.enabled = true;
            // The screen fades to white before Floaty is destroyed and the portal stops, so both
            // happen behind the white overlay.
            yield return OverlayController.Fade(2, Color.white);
            SoundManager.PlaySpatialSound(
                Portal.transform.position,
                "Sounds/Portal/Portal_Entry_1",
                null,
                MixerGroups.Master.Diagetic.Enemies.Mixer
                );
            Destroy(Floaty.gameObject);
            Portal.Stop();
            PortalTrack.enabled = false;
            yield return new WaitForSeconds(0.3f);
            portalAudio.FadeOut(0.5f);
            yield return new WaitForSeconds(2);
            // The overlay goes from white to clear, holds for five seconds, then fades to black
            // and waits one second before the end screen loads.
            yield return OverlayController.Fade(0.5f, Color.clear);
            yield return new WaitForSeconds(5);
            yield return OverlayController.Fade(2, Color.black);
            yield return new WaitForSeconds(1);
            // EndLogic is started through CoroutineManager rather than yielded here, so it does
            // not depend on this dialogue's coroutine going on after the load call.
            LoadSystem.LoadWithoutScreen(GameLevels.EndgameScreen);
            CoroutineManager.Run(EndLogic());
        }
    }
}
