/*
 * Holds a boss's AI states as a list of ScriptableObjects and tracks the active one by its index
 * in that list. Switching calls Exit on the old state and Enter on the new one. A stack of saved
 * indices lets PushState and PopState return to an earlier state. Update, FixedUpdate and
 * GetMoveVector forward to the active state and do nothing when there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AI;

namespace AI
{
	public class BossAIStateMachine : ScriptableObject
	{
		[SerializeField]
		private BossInputController _inp;
		public BossInputController Input
		{
			get => _inp;
			internal set => _inp = value;
		}
		public PlayerController Player => Input.Player;
		[SerializeField]
		private List<BossAIState> _states = new List<BossAIState>();

		[SerializeField]
		private List<int> StateStack;
		
		[SerializeField]
		private int _currentIndex;
		/// <summary>
		/// Any index outside the list, such as -1, reads as no state. Assigning null sets -1, and
		/// assigning a state not yet in the list appends it and selects it.
		/// </summary>
		public BossAIState Current
		{
			get => (_currentIndex >= 0 && _currentIndex < _states.Count) ? _states[_currentIndex] : null;
			set
			{
				if (!value)
				{
					_currentIndex = -1;
					return;
				}
				int idx = _states.IndexOf(value);
				if (idx >= 0)
				{
					_currentIndex = idx;
					return;
				}
				_states.Add(value);
				_currentIndex = _states.Count - 1;
			}
		}

		public void Initialize(BossInputController input)
		{
			this.Input = input;
		}

		/// <summary>
		/// Returns the existing index for a state already in the list instead of adding it twice.
		/// Unlike AddState&lt;T&gt;, it does not call Initialize on the state.
		/// </summary>
		public int AddState(BossAIState state)
		{
			int idx = _states.IndexOf(state);
			if (idx >= 0)
			{
				return idx;
			}
			int nidx = _states.Count;
			_states.Add(state);
			return nidx;
		}
		public T AddState<T>() where T : BossAIState
		{
			// Matching uses the exact runtime type, so a subclass of T is not treated as T, here
			// or in FindState.
			for (int i = 0; i < _states.Count; i++)
			{
				if (_states[i].GetType() == typeof(T))
				{
					return (T)_states[i];
				}
			}
			T state = CreateInstance<T>();
			state.Initialize(this);
			_states.Add(state);
			return state;
		}

		public BossAIState FindState<T>() where T : BossAIState
		{
			foreach (var state in _states)
			{
				if (state.GetType() == typeof(T))
				{
					return state;
				}
			}
			return null;
		}

		/// <summary>
		/// Exit runs on the outgoing state before the new one is selected and entered. Passing null
		/// leaves no active state.
		/// </summary>
		public void SetState(BossAIState state)
		{
			if (Current)
			{
				Current.Exit();
			}
			Current = state;
			if (Current)
			{
				Current.Enter();
			}
		}

		public void SetState<T>() where T : BossAIState
		{
			BossAIState state = FindState<T>();
			if (state == null)
			{
				state = AddState<T>();
			}
			SetState(state);
		}
		/// <summary>
		/// The index is not range-checked: one outside the list leaves Current null, so no Enter is
		/// called.
		/// </summary>
		public void SetState(int index)
		{
			if (Current)
			{
				Current.Exit();
			}
			this._currentIndex = index;
			if (Current)
			{
				Current.Enter();
			}
		}

		/// <summary>
		/// The previous index is saved only when a state is active, so pushing from an empty
		/// machine gives PopState nothing to return to.
		/// </summary>
		public void PushState<T>() where T : BossAIState
		{
			if (Current)
			{
				StateStack.Add(_currentIndex);
			}
			SetState<T>();
		}

		/// <summary>
		/// Restores the most recently pushed index through SetState, so both Exit and Enter run. An
		/// empty stack does nothing.
		/// </summary>
		public void PopState()
		{
			if (StateStack.Count > 0)
			{
				var state = StateStack[StateStack.Count - 1];
				StateStack.RemoveAt(StateStack.Count - 1);
				SetState(state);
			}
		}

		/// <summary>
		/// Exits the active state while it is still in the list, then drops every state.
		/// </summary>
		public void Reset()
		{
			SetState(null);
			_states.Clear();
		}

		public Vector2 GetMoveVector()
		{
			if (Current && Player)
			{
				return Current.GetMoveVector();
			}
			return Vector2.zero;
		}

		public void Update()
		{
			if (Current)
			{
				Current.Update();
			}
		}

		public void FixedUpdate()
		{
			if (Current)
			{
				Current.FixedUpdate();
			}
		}

	}
}
