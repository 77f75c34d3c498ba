using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class AttackerComponent : MonoBehaviour
{
	/// <summary>
	/// Which moveset to use on attack input list.
	/// </summary>
	public int CurrentMoveset;

	private PlayerController _controller;
	private AttackAssignment _atk;

	public BaseAttack LightAttack;
	public BaseAttack HeavyAttack;
	public BaseAttack CurrentAttack;
	[SerializeField]
	private DamageType _override = DamageType.Count;
	
	// Used during delay action only instead of closures
	private Color _oldColor;

	public event Action<DamageInfo, DamageMultiplier> ScaleDamage;
	
	/// <summary>
	/// Player controller that's a sibling of this component.
	/// Used to handle attack triggers and deals damage.
	/// </summary>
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
	
	/// <summary>
	/// Attack configurator component's.
	/// </summary>
	public AttackAssignment AttackAssignment
	{
		get
		{
			if (!_atk)
			{
				_atk = GetComponent<AttackAssignment>();
			}
			return _atk;
		}
	}

	public bool HasActiveAttack => CurrentAttack != null;

	private DamageMultiplier _dm;

	public DamageMultiplier CurrentDamageMultiplier
	{
		get
		{
			if (_dm == null)
			{
				_dm = new DamageMultiplier();
			}

			return _dm;
		}
	}
	
	/// <summary>
	/// Attempts to begin an attack. If we already have one, it does nothing.
	/// </summary>
	/// <param name="attack"></param>
	public void BeginAttack(BaseAttack attack)
	{
		
		// Don't start an attack while having another one
		if(!!CurrentAttack || attack == null || attack.GetType() == typeof(BaseAttack))
			return;

		// An attack starts only when its endurance cost can be paid.
		if (Player.TrySpendEndurance(attack.EnduranceCost))
		{
			CurrentAttack = attack;
		}
		if (CurrentAttack)
			CurrentAttack.Initialize(this);
	}

	/// <summary>
	/// Called when input state wants to release the attack's inputs.
	/// </summary>
	public void LightAttackReleased()
	{
		if (CurrentAttack == LightAttack && LightAttack != null)
			CurrentAttack.AttackButtonReleased();
	}
	
	public void HeavyAttackReleased()
	{
		if (CurrentAttack == HeavyAttack && HeavyAttack != null)
			CurrentAttack.AttackButtonReleased();
	}

	public void Interrupt()
	{
		if(!!CurrentAttack)
			CurrentAttack.Interrupt();
	}

	public void DealDamage(DamageInfo dmg,HealthComponent victim)
	{
		// Set before the multiplier handlers run so they can read the inflictor.
		dmg.Inflictor = this;

		Debug.Assert(dmg != null,"DealDamages damage state must be of type Damage");
		// Multipliers are reset per hit; an override of base damage is applied before elemental
		// scaling.
		if (ScaleDamage != null)
		{
			CurrentDamageMultiplier.Reset();
			ScaleDamage(dmg, CurrentDamageMultiplier);
			if (CurrentDamageMultiplier.OverridingBaseDamage)
			{
				dmg.BaseAmount = CurrentDamageMultiplier.BaseDamage;
			}

			dmg.ScaleBaseDamage(CurrentDamageMultiplier.GetDamageMultiplier(dmg.Type));
		}

		victim.TakeDamage(dmg);
	}

	/// <summary>
	/// DamageType.Count means no enchantment; the sprite's original colour is saved only when none
	/// is active, so stacked enchants still restore the first colour.
	/// </summary>
	public void Enchant(DamageType damageType)
	{
		SpriteRenderer renderer = Player.Anim.Anim.GetComponent<SpriteRenderer>();
		if (renderer)
		{
			if (_override == DamageType.Count)
			{
				_oldColor = renderer.color;
			}

			switch (damageType)
			{
				case DamageType.Fire:
					renderer.color = Color.red;
					break;
				case DamageType.Holy:
					renderer.color = Color.yellow;
					break;
				case DamageType.Water:
					renderer.color = Color.blue;
					break;
			}
		}
		_override = damageType;
	}

	public DamageType PeekOverridenDamageType(DamageType baseDamageType)
	{
		if (_override != DamageType.Count)
			return _override;
		return baseDamageType;
	}

	/// <summary>
	/// Consumes the enchantment: returns it once, restores the sprite colour and clears the
	/// override.
	/// </summary>
	public DamageType PopOverriddenDamageType(DamageType baseDamageType)
	{
		DamageType ret = PeekOverridenDamageType(baseDamageType);

		if (_override != DamageType.Count)
		{
			SpriteRenderer renderer = Player.Anim.Anim.GetComponent<SpriteRenderer>();
			if (renderer)
			{
				renderer.color = _oldColor;
			}
		}
		_override = DamageType.Count;
		
		return ret;
	}
	
	/// <summary>
	/// Presumably to be called on update context.
	/// </summary>
	public void UpdateWeapons()
	{
		if (CurrentAttack)
			CurrentAttack.Update();
	}
	
	/// <summary>
	/// Presumably to be called on fixed update context.
	/// </summary>
	public void FixedUpdateWeapons()
	{
		if (CurrentAttack)
			CurrentAttack.FixedUpdate();
	}

	IEnumerator _RunDelayed(Action act, float delay, bool realtime = false)
	{
		if (realtime)
		{
			yield return new WaitForSecondsRealtime(delay);
		}
		else
		{
			yield return new WaitForSeconds(delay);
		}
		act();
	}

	public void RunDelayed(Action act, float delay, bool realtime = false)
	{
		// Delays below float.Epsilon run the action immediately in the same call.
		if (delay < float.Epsilon)
		{
			act();
		}
		else
		{
			StartCoroutine(_RunDelayed(act, delay, realtime));
		}
	}
	
	IEnumerator _WaitFrames(Action act, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		act();
	}
	
	/// <summary>
	/// Zero or negative frame counts run the action immediately; otherwise it waits that many
	/// frames.
	/// </summary>
	public void WaitFrames(Action act, int frames)
	{
		if (frames <= 0)
		{
			act();
		}
		else
		{
			StartCoroutine(_WaitFrames(act, frames));
		}
	}
	
	
	private void OnEnable()
	{
		// Finishes any attack left over from before the component was disabled.
		if(CurrentAttack)
			CurrentAttack.CompleteAttack();
		if (Player.Health.Death)
		{
			// Death interrupts the current attack; the handler is removed on disable to avoid
			// double subscription.
			Player.Health.Death.OnDeath += Interrupt;
		}
	}
	
	private void OnDisable()
	{
		if (Player.Health.Death)
		{
			Player.Health.Death.OnDeath -= Interrupt;
		}
	}
}
