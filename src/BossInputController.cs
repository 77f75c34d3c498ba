/*
 * Input component that drives a boss from its AI state machine instead of from a device. It
 * presses no buttons, answers only the Move vector by asking the machine, and ticks the machine on
 * each Update and FixedUpdate while the boss is alive.
 */
using UnityEngine;
using InputSystem.Keybinds;
using System;
using AI;

public class BossInputController : InputSystem.Components.InputComponent
{
	[NonSerialized]
	private bool _hasInitialized = false;
	[SerializeField]
	private BossAIStateMachine _machine;
	/// <summary>
	/// If no machine is assigned, one is created and bound to this controller on first read.
	/// </summary>
	public BossAIStateMachine Machine
	{
		get
		{
			if (!_machine)
			{
				_hasInitialized = true;
				_machine = ScriptableObject.CreateInstance<BossAIStateMachine>();
				_machine.Initialize(this);
			}
			return _machine;
		}
	}

	/// <summary>
	/// Also binds the given machine to this controller, so its states reach this boss's player.
	/// </summary>
	public void ReplaceMachine(BossAIStateMachine machine)
	{
		this._machine = machine;
		machine.Initialize(this);
	}

    public override bool IsConnected => false;
	private PlayerController _player;
	public PlayerController Player
	{
		get
		{
			if (!_player)
			{
				_player = GetComponent<PlayerController>();
			}
			return _player;
		}
	}
	public bool Attacking => Player.Anim.Attacking;

    public override bool GetButtonPressed(Keybind bind)
    {
		return false;
	}

	public override Vector2 GetVector(Keybind bind)
	{
		// Compared by reference to the Move binding object, not by value.
		if (ReferenceEquals(bind, Keybinds.Move.Bind))
		{
			// While stunned, the boss gets no movement; this is how the demo boss phase stuns
			// freeze it.
			if (Player.Anim && Player.Anim.Stunned)
			{
				return Vector2.zero;
			}
			return Machine.GetMoveVector();
		}
		return Vector2.zero;
	}

	private void Update()
	{
		// Update waits until a PlayerManager exists, while FixedUpdate only checks that the boss
		// is alive.
		if (!PlayerManager.InstanceExists)
		{
			return;
		}
		if (!Player.Health.IsAlive)
		{
			return;
		}
        Machine.Update();
    }

	private void FixedUpdate()
	{
		if (!Player.Health.IsAlive)
		{
			return;
		}
		Machine.FixedUpdate();
	}
}
