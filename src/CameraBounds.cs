/*
 * Keeps a static list of enabled bounds volumes. IntersectBounds narrows a reference box by each
 * volume that applies, or returns the first applying Override box at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraBounds : MonoBehaviour
{
	public bool OnlyOnIntersect;
	public bool Override;
	public Bounds Bounds;
	
	public static List<CameraBounds> BoundsList => _bounds;
	private static List<CameraBounds> _bounds = new List<CameraBounds>();

	private void OnEnable()
	{
		BoundsList.Add(this);
	}

	private void OnDisable()
	{
		if (BoundsList.Contains(this))
		{
			BoundsList.Remove(this);
		}
	}

	public Bounds GetBounds()
	{
		return Bounds;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(Bounds.center, Bounds.size);
	}

	public static Bounds IntersectBounds(Bounds reference)
	{
		if (BoundsList.Count == 0) return reference;
		
		Bounds ret = reference;
		foreach (CameraBounds bounds in BoundsList)
		{
			Bounds other = bounds.GetBounds();
			// An OnlyOnIntersect volume applies only if it touches the box as narrowed so far. For
			// example, an x range of 0..10 against 2..12 becomes 2..10.
			if (!bounds.OnlyOnIntersect || ret.Intersects(other))
			{
				if (bounds.Override)
				{
					return other;
				}
				
				Vector3 min = Vector3.Max(ret.min, other.min);
				Vector3 max = Vector3.Min(ret.max, other.max);
				// z is handled apart from x and y, taking the smaller value for both ends.
				min.z = Mathf.Min(ret.min.z, other.min.z);
				max.z = Mathf.Min(ret.max.z, other.max.z);

				ret.min = min;
				ret.max = max;
			}
		}

		return ret;
	}
}
