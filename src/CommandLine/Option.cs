using System.Text.RegularExpressions;

namespace Utils.CommandLine
{
    /// <summary>
    /// Base for <see cref="SimpleOption"/> and <see cref="StringValueOption"/>.
    /// </summary>
    public abstract class Option
    {
        /// <summary>
        /// Matches a single "/" or "-" followed by exactly the name. With name "help", "-help"
        /// matches but "--help" and "-Help" do not.
        /// </summary>
        private const string OPTION_REGEX = "^[/-]{1}_$";

        /// <summary>
        /// Checks if the options in the argument list match the current instance.
        /// </summary>
        public abstract bool IsMatch(string[] commandLineArguments);

        protected Option(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }

        protected bool IsOptionString(string input)
        {
            // The name is inserted unescaped, so any regex characters in it act as pattern syntax.
            var regex = OPTION_REGEX.Replace("_", Name);
            return Regex.IsMatch(input, regex);
        }
    }
}
