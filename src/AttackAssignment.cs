/*
 * Base for components that register a character's attacks. Awake calls AssignAttacks, which runs
 * the subclass's InternalAttackAssign at most once per object, while Player and Attacker look up
 * sibling components and cache them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AttackAssignment : MonoBehaviour
{
	public List<Collider2D> LightAttackColliders;
	public List<Collider2D> HeavyAttackColliders;

	private PlayerController _controller;
	private AttackerComponent _atk;

	/// <summary>
	/// Serialized, so a flag saved as already assigned also stops a later assignment.
	/// </summary>
	[SerializeField][HideInInspector]
	private bool _hasAssigned;
	public PlayerController Player
	{
		get
		{
			if (!_controller)
			{
				_controller = GetComponent<PlayerController>();
			}
			return _controller;
		}
	}
	
	public AttackerComponent Attacker
	{
		get
		{
			if (!_atk)
			{
				_atk = GetComponent<AttackerComponent>();
			}
			return _atk;
		}
	}

	protected virtual void Awake()
	{
		AssignAttacks();
	}

	public bool HasAssigned => _hasAssigned;

	public void AssignAttacks()
	{
		if (!HasAssigned)
		{
			InternalAttackAssign();
			_hasAssigned = true;
		}
	}

	protected virtual void InternalAttackAssign()
	{
	}
}
