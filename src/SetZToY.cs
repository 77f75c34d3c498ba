/*
 * Every LateUpdate, copies world Y plus Offset into world Z.
 */
using UnityEngine;

public class SetZToY : MonoBehaviour
{
	public float Offset = 0;

	void LateUpdate()
	{
		Vector3 pos = transform.position;
		pos.z = pos.y + Offset;
		transform.position = pos;
	}
}
