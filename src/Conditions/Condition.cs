using System;
using System.Collections.Generic;

namespace Conditions
{
    /// <summary>
    /// A test on game state; for QuestStage, the stage of Key compared with Value by Op.
    /// </summary>
    [Serializable]
    public class Condition
    {
        public ConditionType Type;
        public ConditionOp Op;
        public string Key;
        public int Value;
    }

    public static class ConditionEvaluation
    {
        /// <summary>
        /// True when every condition holds; an empty list holds.
        /// </summary>
        public static bool Evaluate(List<Condition> conditions)
        {
            foreach (var c in conditions)
            {
                if (!Evaluate(c))
                    return false;
            }
            return true;
        }

        public static bool Evaluate(Condition c)
        {
            if (c.Type != ConditionType.QuestStage)
                throw new NotSupportedException($"{c.Type} conditions are not supported");
            int stage = QuestManager.GetQuestStage(c.Key);
            switch (c.Op)
            {
                case ConditionOp.Equal: return stage == c.Value;
                case ConditionOp.NotEqual: return stage != c.Value;
                case ConditionOp.Greater: return stage > c.Value;
                case ConditionOp.Less: return stage < c.Value;
                case ConditionOp.GreaterEqual: return stage >= c.Value;
                case ConditionOp.LessEqual: return stage <= c.Value;
            }
            throw new ArgumentException($"Bad condition op {c.Op}");
        }
    }
}
