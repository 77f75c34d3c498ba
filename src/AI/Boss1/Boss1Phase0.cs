/*
 * Holds the boss at the start of the fight. It faces right and has no attacks. On its first Update
 * it starts the dialogue, or it moves to Phase1 at once if the quest stage is not -1 or the
 * conversation is disabled in the config. Any damage taken also moves to Phase1.
 */
using System.Linq;
using UnityEngine;

namespace AI.Boss1
{
	public class Boss1Phase0 : Boss1BaseState
	{
		private bool _hasInit = false;
		private bool _EnableConvo = true;

		public bool EnableConvo
		{
			get
			{
				return Configuration.GlobalConfig.GetConfiguredOverride(_EnableConvo, "Boss1.Properties.EnableConversation");
			}
		}

		private void Health_OnDamageTaken(DamageInfo obj)
		{
			Transition();
		}

		protected override void Transition()
		{
			Machine.SetState<Boss1Phase1>();
			if (Assignment.Music)
			{
				Assignment.Music.Play();
			}
		}

		public override void Enter()
		{
			PhaseAssignment.Phase = -1;
			Assignment.SetupColliders();
			Player.Anim.CustomLookDirection = true;
			PotentialAtk.Clear();
			// Removed again in Exit, so damage only triggers a transition while this state is
			// active.
			Player.Health.OnDamageTaken += Health_OnDamageTaken;
		}

		public override void Update()
		{
			Player.Anim.LookDirection = Vector2.right;
			if (!_hasInit)
			{
				if (QuestManager.GetQuestStage("MQ_FIREBOSS_CONVO") == -1 && EnableConvo)
				{
					DialogueManager.StartDialogue("FIREBOSS", PlayerManager.GetAllPlayers().First());
				}
				else
				{
					Transition();
				}
				// Set after either branch, so the dialogue check runs only once per instance.
				_hasInit = true;
			}
		}

		public override void Exit()
		{
			Input.ShouldFreeze = false;
			Player.Health.OnDamageTaken -= Health_OnDamageTaken;
		}
	}
}
