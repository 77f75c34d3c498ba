using System;
using System.Linq;
using AI;
using AI.Boss3;
using Attacks.Boss3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The final room through Play's builder: GAMEEND both ways, Floaty's phases and attacks,
    /// FLOATY_DEATH.
    /// </summary>
    public class FinalBossTests : GameTest
    {
        private static PlayerController Floaty => FinalCutsceneReferences.Instance.Floaty;
        private static Boss3AttackAssignment Assignment => Floaty.GetComponent<Boss3AttackAssignment>();
        private static PlayerController Player => PlayerManager.GetAllPlayers().First();
        private static BossAIState State => ((BossInputController)Floaty.Input).Machine.Current;

        /// <summary>
        /// Presses Return every 10 frames until the condition holds.
        /// </summary>
        private static void Advance(Func<bool> until, int presses = 60)
        {
            for (int i = 0; i < presses && !until(); i++)
            {
                Hold(1, KeyCode.Return);
                Step(9);
            }
            Assert.True(until());
        }

        /// <summary>
        /// Talks GAMEEND through to its last choice, then picks refuse (the first) or allow.
        /// </summary>
        private void Talk(bool allow)
        {
            Load(GameLevels.FinalBossRoom);
            Step();
            Advance(() => Log.Any(l => l.StartsWith("[Dialogue] 2) Okay")));
            if (allow)
                Hold(1, KeyCode.S);
            Hold(1, KeyCode.Return);
        }

        /// <summary>
        /// Ends GAMEEND at once, leaving Floaty idle, for driving one attack by hand.
        /// </summary>
        private static void Quiet()
        {
            Load(GameLevels.FinalBossRoom);
            Step();
            DialogueManager.Instance.FinishDialogue();
            Step();
        }

        private static void Begin(Boss3AttackAssignment.AttackIndex index)
        {
            Floaty.SetAttackMode((int)index);
            Floaty.Attacker.BeginAttack(Floaty.Attacker.LightAttack);
        }

        private static BaseAttack StepWhile(Func<bool> cond, int max)
        {
            for (int i = 0; i < max && cond(); i++)
                Step();
            return Floaty ? Floaty.Attacker.CurrentAttack : null;
        }

        [Fact]
        public void WhirlpoolHomesOnTheNearestPlayerAndPullsHim()
        {
            Quiet();
            Player.transform.position = new Vector3(6, -2);
            Begin(Boss3AttackAssignment.AttackIndex.Whirlpool);
            StepWhile(() => Floaty.Attacker.CurrentAttack, 200);
            var pool = Assignment.CurrWhirlpool;
            Assert.True(pool);
            // It steers away from its owner, so it only sets off once he has moved.
            Floaty.transform.position = new Vector3(-3, 2);
            var start = pool.transform.position;
            var before = Player.transform.position;
            Step(30);
            Assert.True(Vector3.Distance(pool.transform.position, before) < Vector3.Distance(start, before));
            Assert.True(Vector3.Distance(Player.transform.position, start) < Vector3.Distance(before, start));
        }
    }
}
