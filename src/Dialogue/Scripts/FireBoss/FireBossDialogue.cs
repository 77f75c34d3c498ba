/*
 * A scripted boss conversation registered under FIREBOSS. It sets the speaker portrait and reveals
 * the scene from a black overlay, then shows lines and offers two replies whose callbacks record
 * the choice. It plays a branch for that choice, then the shared lines, and finally sets quest
 * MQ_FIREBOSS_CONVO to stage 1. Some lines change wording when more than one player is present.
 */
using System.Collections;
using Dialogue;
using UnityEngine;

namespace Dialogue.Scripts.FireBoss
{
    [RegisterDialogue("FIREBOSS")]
    public class FireBossDialogue : CoroutineDialogue
    {
        

        public override void OnDialogueEnd()
        {
            
            base.OnDialogueEnd();
        }

        protected override IEnumerator RunDialogue()
        {
            SetProfileImage("Sprites/Profiles/Bosses/FireBossProfile");
            yield return Dialogue();
        }
        
        IEnumerator Dialogue()
        {
            // The windows are reset while the overlay is black, then Fade and a one-second wait
            // run before the first line appears.
            OverlayController.SetOverlayColor(Color.black);
            SingletonBehavior<DialogueUIManager>.Instance.ResetWindows();
            yield return OverlayController.Fade(2f, 0f);
            yield return new WaitForSeconds(1f);

            yield return ShowText("It's been awhile.  Must we really do this again...?");


            // -1 means no choice: if neither callback runs, the switch matches no case and goes
            // straight on to the shared lines.
            int selected = -1;
            yield return ShowResponses(
                new DialogueManager.DialogueResponse
                {
                    Text = "Again?  What are you talking about?",
                    Selected = () => selected = 0
                },
                new DialogueManager.DialogueResponse
                {
                    Text = "You...  You can speak?",
                    Selected = () => selected = 1
                }
            );

            switch (selected)
            {
                case 0: //again? LHS
                    // With two players this reads "...that at least one of you would remember...";
                    // with one it reads "...that you would remember...".
                    yield return ShowText($"Hmph.  Part of me hoped that {(PlayerManager.PlayerCount > 1 ? "at least one of " : string.Empty)}you would remember this time, or that perhaps that I " +
                                          $"would not see you again.");
                    yield return ShowText("But alas, you keep coming back...");
                    break;
                case 1: //you can speak? RHS
                    yield return ShowText("Ha!  Of course I can speak.  You forget that we are ultimately the same.");
                    yield return ShowText($"I hoped that {(PlayerManager.PlayerCount > 1 ? "at least one of " : string.Empty)}you would remember this time, but it seems his hold over you " +
                                          $"continues to grow...");
                    break;
            }

            yield return ShowText("I do pity you, you know.  I take no pleasure in what is to come.");

            yield return ShowText("If you were wise, you would leave.  But I know you can't do that.");

            yield return ShowText("It is in our nature to fight.  Me, by divine ordinance, and you...");

            yield return ShowText("... by his command...");

            yield return ShowText("...");

            yield return ShowText("I hope that someday you are free of him.");

            yield return ShowText("Of all of us, you are the least deserving of this wretched fate.");

            yield return ShowText("Please... let me rest for a moment before I am forced to strike you down once more.");

            // Reached only after every line above has been shown.
            QuestManager.SetQuestStage("MQ_FIREBOSS_CONVO", 1);
        }
    }
}
