/*
 * Plays the credits as a series of index-paired text cards and images, fading each one in, holding
 * it and fading it out. RollCredits waits on a counter that each fade's callback decrements, so it
 * moves on once both graphics finish. Pressing Space, Return or a gamepad's Start button skips
 * ahead, except during the last step. The main menu loads after the last step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MonoBehaviour {
    public TextMeshProUGUI TitleCard;
    public Image TitleImage;
    public List<string> Cards;
    public List<Sprite> Images;

    /// <summary>
    /// Fades from transparent white to opaque white over time, holds for hangtime seconds, then
    /// fades back. Timing uses timeSinceLevelLoad. With time 1 and hang 3, one pass lasts about 5
    /// seconds.
    /// </summary>
    IEnumerator FadeGraphic(Graphic graphic, float time, float hangtime = 3, Action callback = null) {
        Debug.Log($"Enabling graphic {graphic}", graphic);
        graphic.gameObject.SetActive(true);
        var tgcol = Color.white;
        graphic.color = tgcol.WithAlpha(0);
        var col = graphic.color;
        float start = Time.timeSinceLevelLoad, end = Time.timeSinceLevelLoad + time;
        while (Time.timeSinceLevelLoad < end) {
            var invLerp = Mathf.InverseLerp(start, end, Time.timeSinceLevelLoad);
            graphic.color = Color.Lerp(col, tgcol, invLerp);
            yield return null;
        }
        graphic.color = tgcol;
        yield return new WaitForSeconds(hangtime);
        start = Time.timeSinceLevelLoad; end = Time.timeSinceLevelLoad + time;
        while (Time.timeSinceLevelLoad < end) {
            var invLerp = Mathf.InverseLerp(start, end, Time.timeSinceLevelLoad);
            graphic.color = Color.Lerp(tgcol, col, invLerp);
            yield return null;
        }
        graphic.color = col;
        callback?.Invoke();
    }

    IEnumerator RollCredits() {
        // The list lengths may differ. An index with no card or image hides that graphic for the
        // step.
        var max = Mathf.Max(Cards.Count, Images.Count);
        for (int i = 0; i < max; i++) {
            int running = 0;
            Coroutine cardco = null, imageco = null;
            if (i < Cards.Count && Cards[i] != null) {
                // Turns the literal two characters backslash and n into real line breaks.
                TitleCard.text = Cards[i].Replace("\\n", "\n");
                TitleCard.enabled = true;
                running++;
                cardco = StartCoroutine(FadeGraphic(TitleCard, 1f, 3, () => running--));
            } else {
                TitleCard.enabled = false;
            }
            if (i < Images.Count && Images[i] != null) {
                TitleImage.sprite = Images[i];
                TitleImage.enabled = true;
                running++;
                imageco = StartCoroutine(FadeGraphic(TitleImage, 1f, 3, () => running--));
            } else {
                TitleImage.enabled = false;
            }
            // The skip check runs after each yield. Breaking out leaves the fades unfinished, and
            // both are stopped below.
            while (running > 0) {
                yield return null;
                if (ShouldProgress && i + 1 < max) break;
            }
            // A stopped fade leaves its graphic at its current alpha. The next FadeGraphic call
            // resets the alpha to 0.
            if (cardco != null) StopCoroutine(cardco);
            if (imageco != null) StopCoroutine(imageco);
        }

        LoadSystem.LoadWithoutScreen(GameLevels.MainMenu);
    }

    void Start() {
        StartCoroutine(RollCredits());
    }

    bool ShouldProgress {
        get {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
                return true;
            // Polls every connected gamepad for a Start press.
            for (int i = 0; i < InputSystem.XboxGamepad.GamepadHelper.GamepadCount; i++) {
                if (InputSystem.XboxGamepad.GamepadHelper.GetGamepadButtonPressed(i, InputSystem.XboxGamepad.XboxButton.Start)) return true;
            }
            return false;
        }
    }

    void Update() {
        
    }
}
