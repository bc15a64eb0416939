using System;

namespace Utils.CommandLine
{
    /// <summary>
    /// A *simple* option accepts a single word (i.e. a flag) as an argument.
    /// </summary>
    public class SimpleOption : Option
    {
        public SimpleOption(string name, string description, Action onOptionMatch) :
            base(name, description)
        {
            OnOptionMatch = onOptionMatch;
        }

        public Action OnOptionMatch { get; }

        /// <summary>
        /// Scans arguments in order and invokes the callback only once, for the first match, before
        /// returning true.
        /// </summary>
        public override bool IsMatch(string[] commandLineArguments)
        {
            foreach (var arg in commandLineArguments)
            {
                if (IsOptionString(arg))
                {
                    OnOptionMatch();
                    return true;
                }
            }
            return false;
        }
    }
}
