using Conditions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelEndUI : MonoBehaviour
{
	private LevelEnd _levelEnd;
	
	/// <summary>
	/// The singleton LevelEnd object for this scene
	/// </summary>
	public LevelEnd LevelEnd
	{
		get
		{
			// Not cached, get one
			if (!_levelEnd)
			{
				// Searched once and then cached. A LevelEnd must exist when OnEnable subscribes.
				_levelEnd = FindObjectOfType<LevelEnd>();
			}
			return _levelEnd;
		}
	}
	
	/// <summary>
	/// List of conditions required to be met before displaying victory graphics, if used in a level with victory conditions
	/// </summary>
	public List<Condition> VictoryConditions;

	/// <summary>
	/// List of conditions required to be met before displaying defeat graphics, if used in a level with defeat conditions
	/// 
	/// Note that by default, a time limit is a defeat condition
	/// </summary>
	public List<Condition> DefeatConditions;

	/// <summary>
	/// Graphics to fade in on victory
	/// </summary>
	public List<Graphic> VictoryGraphics;

	/// <summary>
	/// Graphics to fade in on defeat
	/// </summary>
	public List<Graphic> DefeatGraphics;

	/// <summary>
	/// Coroutine to fade a graphic in and out
	/// </summary>
	IEnumerator FadeGraphic(Graphic graphic, float time, float hangtime = 3f)
	{
		Debug.Log($"Enabling graphic {graphic}", graphic);
		graphic.gameObject.SetActive(true);
		Color tgcol = graphic.color;
		// Starts fully transparent, while tgcol keeps the authored colour as the fade-in target.
		graphic.color = graphic.color.WithAlpha(0f);
		Color col = graphic.color;
		// Uses scaled level time, so a timeScale of 0 stalls the fade. The WaitForSeconds below is
		// scaled too.
		float start = Time.timeSinceLevelLoad;
		float end = Time.timeSinceLevelLoad + time;
		while (Time.timeSinceLevelLoad < end)
		{
			var invLerp = Mathf.InverseLerp(start, end, Time.timeSinceLevelLoad);
			graphic.color = Color.Lerp(col, tgcol, invLerp);
			yield return null;
		}
		graphic.color = tgcol;
		
		// With time 1 and the default hangtime, a graphic spends about 1 s fading in, 3 s fully
		// shown and 1 s fading out.
		yield return new WaitForSeconds(hangtime);
		
		start = Time.timeSinceLevelLoad;
		end = Time.timeSinceLevelLoad + time;
		while (Time.timeSinceLevelLoad < end)
		{
			var invLerp = Mathf.InverseLerp(start, end, Time.timeSinceLevelLoad);
			graphic.color = Color.Lerp(tgcol, col, invLerp);
			yield return null;
		}

		// Ends transparent with the object still active.
		graphic.color = col;
	}

	private void LevelEnd_OnLevelEnd()
	{
		if (LevelEnd.HasVictory)
		{
			// If the conditions fail, nothing is shown. Defeat graphics are never used instead.
			if (!ConditionEvaluation.Evaluate(VictoryConditions))
			{
				return;
			}

			foreach (var graphic in VictoryGraphics)
			{
				StartCoroutine(FadeGraphic(graphic, 1f));
			}
		}
		else
		{
			if (!ConditionEvaluation.Evaluate(DefeatConditions))
			{
				return;
			}

			foreach (var graphic in DefeatGraphics)
			{
				StartCoroutine(FadeGraphic(graphic, 1f));
			}
		}
	}

	private void OnEnable()
	{
		foreach (var graphic in VictoryGraphics)
		{
			// Hidden until the level ends; FadeGraphic reactivates them.
			graphic.gameObject.SetActive(false);
		}

		foreach (var graphic in DefeatGraphics)
		{
			graphic.gameObject.SetActive(false);
		}

		LevelEnd.OnLevelEnd += LevelEnd_OnLevelEnd;
	}

	private void OnDisable()
	{
		// LevelEnd may already be destroyed during teardown, so unsubscribe only if it still
		// exists.
		if (LevelEnd)
		{
			LevelEnd.OnLevelEnd -= LevelEnd_OnLevelEnd;
		}
	}
}
