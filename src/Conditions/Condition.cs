using System;
using System.Collections.Generic;
using Scripting;

namespace Conditions
{
    /// <summary>
    /// A test on game state: a number compared with Value by Op; for QuestStage, the stage of Key;
    /// for Lua, what the Lua expression Key returns.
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
            double value;
            if (c.Type == ConditionType.QuestStage)
                value = QuestManager.GetQuestStage(c.Key);
            else if (c.Type == ConditionType.Lua)
                value = ScriptLoader.Instance.LuaEnvironment.DoString("return " + c.Key).CastToNumber()
                    ?? throw new ArgumentException($"Lua condition {c.Key} returned no number");
            else
                throw new NotSupportedException($"{c.Type} conditions are not supported");
            switch (c.Op)
            {
                case ConditionOp.Equal: return value == c.Value;
                case ConditionOp.NotEqual: return value != c.Value;
                case ConditionOp.Greater: return value > c.Value;
                case ConditionOp.Less: return value < c.Value;
                case ConditionOp.GreaterEqual: return value >= c.Value;
                case ConditionOp.LessEqual: return value <= c.Value;
            }
            throw new ArgumentException($"Bad condition op {c.Op}");
        }
    }
}
