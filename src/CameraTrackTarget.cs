/*
 * Adds each enabled instance to a static Targets list and removes it when disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraTrackTarget : MonoBehaviour
{
	public static List<CameraTrackTarget> Targets = new List<CameraTrackTarget>();

	private void OnEnable()
	{
		Targets.Add(this);
	}

	private void OnDisable()
	{
		Targets.Remove(this);
	}
}
