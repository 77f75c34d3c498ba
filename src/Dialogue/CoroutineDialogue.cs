/*
 * Lets a subclass script a whole conversation as the single coroutine RunDialogue. On start it
 * runs a wrapper through DialogueManager, and the wrapper tells the manager to finish once the
 * script returns. The class also gives the script helpers that forward text and responses to
 * DialogueManager. It can show or hide the window, freezing or releasing every player's input as
 * it does so. It can also save player positions and restore them later, for example around an
 * exercise. _routine holds the running wrapper, so that ending the dialogue early can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dialogue
{
    /// <summary>
    /// A conversation written as one coroutine, RunDialogue; the dialogue finishes when it ends.
    /// </summary>
    public abstract class CoroutineDialogue : BaseDialogue
    {
        private Coroutine _routine;
        private readonly Dictionary<PlayerController, Vector3> _positions = new Dictionary<PlayerController, Vector3>();

        protected abstract IEnumerator RunDialogue();

        public override void OnDialogueStart()
        {
            // Runs Run() rather than RunDialogue() directly, so reaching the script's end always
            // triggers FinishDialogue.
            _routine = DialogueManager.RunCoroutine(Run());
        }

        private IEnumerator Run()
        {
            yield return RunDialogue();
            // Cleared before FinishDialogue so that, if ending the dialogue calls OnDialogueEnd,
            // it finds nothing to stop and does not cancel this coroutine while it is finishing.
            _routine = null;
            DialogueManager.Instance.FinishDialogue();
        }

        public override void OnDialogueEnd()
        {
            // Only non-null when the dialogue is ended before the script finished; then the
            // wrapper is stopped so it never calls FinishDialogue.
            if (_routine != null)
            {
                DialogueManager.EndCoroutine(_routine);
                _routine = null;
            }
        }

        protected void SetProfileImage(string resourcePath)
        {
            DialogueUIManager.Instance.SetPortrait(Resources.Load<Sprite>(resourcePath));
        }

        protected IEnumerator ShowText(string text)
        {
            return DialogueManager.Instance.ShowText(text);
        }

        protected IEnumerator ShowResponses(params DialogueManager.DialogueResponse[] responses)
        {
            return DialogueManager.Instance.ShowResponses(responses);
        }

        /// <summary>
        /// Shows the dialogue window again and freezes the players.
        /// </summary>
        protected IEnumerator ShowDialogueUI()
        {
            DialogueManager.Instance.DialogueUI.SetActive(true);
            SetPlayersFrozen(true);
            // Yields one frame so the reactivated window is in place before the script continues.
            yield return null;
        }

        /// <summary>
        /// Hides the dialogue window and lets the players move, for an exercise.
        /// </summary>
        protected IEnumerator HideDialogueUI()
        {
            // Clears the text and response windows before hiding the parent UI, so stale content
            // is not shown when it reopens.
            DialogueUIManager.Instance.ResetWindows();
            DialogueManager.Instance.DialogueUI.SetActive(false);
            SetPlayersFrozen(false);
            yield return null;
        }

        protected void HideUIContent()
        {
            DialogueUIManager.Instance.ResetWindows();
        }

        protected IEnumerator ShowOverlayText(string text)
        {
            OverlayTextManager.Show(text);
            yield return null;
        }

        protected void SavePositions()
        {
            // Clearing first means only the most recent save is restored.
            _positions.Clear();
            foreach (var player in PlayerManager.GetAllPlayers())
                _positions[player] = player.transform.position;
        }

        protected void RestorePositions()
        {
            foreach (var pair in _positions)
            {
                // Skips players destroyed since the save, which compare as false under Unity's
                // object check.
                if (pair.Key)
                    pair.Key.transform.position = pair.Value;
            }
        }

        private static void SetPlayersFrozen(bool frozen)
        {
            foreach (var player in PlayerManager.GetAllPlayers())
                player.Input.ShouldFreeze = frozen;
        }
    }
}
