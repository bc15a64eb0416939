// Stand-in for the maker's typed CIM date-time values: parses an absolute time
// "Y-M-DTh:m:s[.ffffff]Z" and an interval "PnYnMnDTnHnMnS" into their fields.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Intel.Manageability.Cim.Typed
{
    public abstract class CimDateTime
    {
        protected CimDateTime(string text, Regex pattern)
        {
            Match m = pattern.Match(text ?? string.Empty);
            if (!m.Success)
            {
                throw new FormatException(string.Format("'{0}' is not a CIM {1}", text, GetType().Name));
            }
            Years = Field(m, "y");
            Months = Field(m, "mo");
            Days = Field(m, "d");
            Hours = Field(m, "h");
            Minutes = Field(m, "mi");
            Seconds = Field(m, "s");
            string fraction = m.Groups["f"].Value;
            Microseconds = fraction.Length == 0 ? 0 : int.Parse(fraction.PadRight(6, '0').Substring(0, 6), CultureInfo.InvariantCulture);
        }

        public int Years { get; }
        public int Months { get; }
        public int Days { get; }
        public int Hours { get; }
        public int Minutes { get; }
        public int Seconds { get; }
        public int Microseconds { get; }

        private static int Field(Match m, string name)
        {
            return int.Parse(m.Groups[name].Value, CultureInfo.InvariantCulture);
        }
    }

    public class CIMDateTimeAbsolute : CimDateTime
    {
        private static readonly Regex Pattern = new Regex(@"^(?<y>\d+)-(?<mo>\d+)-(?<d>\d+)T(?<h>\d+):(?<mi>\d+):(?<s>\d+)(\.(?<f>\d+))?Z$");

        public CIMDateTimeAbsolute(string text) : base(text, Pattern)
        {
        }
    }

    public class CimDateTimeInterval : CimDateTime
    {
        private static readonly Regex Pattern = new Regex(@"^P(?<y>\d+)Y(?<mo>\d+)M(?<d>\d+)DT(?<h>\d+)H(?<mi>\d+)M(?<s>\d+)(\.(?<f>\d+))?S$");

        public CimDateTimeInterval(string text) : base(text, Pattern)
        {
        }
    }
}
