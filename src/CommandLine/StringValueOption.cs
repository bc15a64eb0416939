/*
 * Finds a named switch in an argument list and hands the word that follows it to a callback, also
 * keeping that word in Value. The first matching switch that has a word after it is used, and the
 * search stops there.
 */
using System;

namespace Utils.CommandLine
{
    /// <summary>
    /// A *String value* option accepts a single word (i.e. a string) as an argument.
    /// </summary>
    public class StringValueOption : Option
    {
        public StringValueOption(string name, string description, Action<string> onOptionMatch) :
            base(name, description)
        {
            OnOptionMatch = onOptionMatch;
        }

        public Action<string> OnOptionMatch { get; }

        public string Value { get; private set; }


        public override bool IsMatch(string[] commandLineArguments)
        {
            for(var i = 0; i < commandLineArguments.Length; i++)
            {
                var arg = commandLineArguments[i];
                // A switch in the last position has nothing after it, so it is passed over rather
                // than read past the array end. For example, with Name "o", the arguments {"-o"}
                // give false.
                if (IsOptionString(arg) && i != commandLineArguments.Length - 1)
                {
                    var next = commandLineArguments[i+1];
                    OnOptionMatch(next);
                    // Value is set only after the callback returns, so the callback still sees the
                    // value from the previous match.
                    Value = next;
                    return true;
                }
            }
            return false;
        }
    }
}
