/*
 * One clock's id, name, usage and minimum and maximum frequency, parsed from the tool's
 * clock-range listing.
 */
namespace Utils.ICC
{
    public class ClockRange
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string clock_usage { get; set; }
        public double frequency_min { get; set; }
        public double frequency_max { get; set; }

    }
}
