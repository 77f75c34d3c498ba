/*
 * Base asset for a conversation, with three empty hooks that a subclass overrides: start, end and
 * a per-tick update. It also holds a static helper that spells integers as lower-case English
 * words. The helper works recursively: numbers under twenty come straight from a table, and larger
 * ones are split into a quotient and a remainder at each scale. Each scale's word is placed
 * between the two spelled parts.
 */
using UnityEngine;

namespace Dialogue
{
    /// <summary>
    /// A conversation that DialogueManager starts, ticks and finishes.
    /// </summary>
    public abstract class BaseDialogue : ScriptableObject
    {
        public virtual void OnDialogueStart()
        {
        }

        public virtual void OnDialogueEnd()
        {
        }

        public virtual void DialogueUpdate()
        {
        }

        private static readonly string[] Small =
        {
            "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
            "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen"
        };

        private static readonly string[] Tens =
            { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

        /// <summary>
        /// The number in lower-case English words, e.g. 42 gives "forty-two".
        /// </summary>
        public static string NumberToWords(int n)
        {
            // Negative numbers are spelled as their magnitude with a "minus " prefix.
            if (n < 0)
                return "minus " + NumberToWords(-n);
            if (n < 20)
                return Small[n];
            // Tens index 0 and 1 are empty because values below 20 return earlier; 42 gives
            // Tens[4] "forty" + "-" + Small[2].
            if (n < 100)
                return Tens[n / 10] + (n % 10 > 0 ? "-" + Small[n % 10] : "");
            // 315 gives "three hundred and fifteen"; 300 gives "three hundred" with no tail.
            if (n < 1000)
                return Small[n / 100] + " hundred" + (n % 100 > 0 ? " and " + NumberToWords(n % 100) : "");
            // An "and" is used when the remainder is under 100, so 1005 gives "one thousand and
            // five" but 1234 gives "one thousand two hundred and thirty-four".
            if (n < 1000000)
                return NumberToWords(n / 1000) + " thousand" + (n % 1000 > 0 ? (n % 1000 < 100 ? " and " : " ") + NumberToWords(n % 1000) : "");
            // Everything from a million up is split on millions, so the leading part can itself
            // contain thousands.
            return NumberToWords(n / 1000000) + " million" + (n % 1000000 > 0 ? " " + NumberToWords(n % 1000000) : "");
        }
    }
}
