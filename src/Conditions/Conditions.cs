/*
 * Declares two enums listing condition kinds and comparison operators.
 */
using UnityEngine;

namespace Conditions
{
    public enum ConditionType
    {
        QuestStage,
        Lua
    }

    public enum ConditionOp
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        GreaterEqual,
        LessEqual,
        /// <summary>
        /// Members are numbered implicitly, so Count equals six, the number of members before it.
        /// </summary>
        Count
    }
}
