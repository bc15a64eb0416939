/*
 * Converts between .NET DateTime/TimeSpan, Unix seconds and the CIM library's CimDateTime types,
 * and builds a local compact timestamp string. Conversions keep whole seconds or milliseconds
 * only, so sub-millisecond precision is lost.
 */
using System;
using Intel.Manageability.Cim.Typed;

namespace Utils
{
    public static class DateTimeUtils
    {
        public static DateTime UnixTimeToDateTime(uint secs)
        {
            // The result is the Unix epoch in UTC plus secs, so the Kind is Utc; for example, 90
            // gives one minute thirty past the epoch.
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dt.AddSeconds(secs);
        }

        public static uint DateTimeToUnixTime(DateTime dt)
        {
            //From UTC to Time_t
            DateTime dt1 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The subtraction ignores Kind, so callers should pass a UTC value. Fractions are
            // truncated: 90.9 seconds after the epoch returns 90.
            return (uint)(dt - dt1).TotalSeconds;
        }
        public static CimDateTime DateTimeToCimDateTime(DateTime dt)
        {
            // Only microseconds are padded; month 3, day 5 and 07:04:09.250 yield
            // "-3-5T7:4:9.250000Z" after the year.
            return new CIMDateTimeAbsolute(String.Format("{0}-{1}-{2}T{3}:{4}:{5}.{6:D6}Z", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, (dt.Millisecond * 1000)));
        }

        public static CimDateTime TimeSpanToCimDateTime(TimeSpan ts)
        {
            // Milliseconds are dropped: 1 day, 2:03:04.5 becomes "P0Y0M1DT2H3M4S".
            return new CimDateTimeInterval(String.Format("P0Y0M{0}DT{1}H{2}M{3}S", ts.Days, ts.Hours, ts.Minutes, ts.Seconds));
        }

        public static DateTime CimDateTimeToDateTime(CimDateTime cdt)
        {
            if (cdt == null) throw new ArgumentNullException("cdt");
            // Microseconds are integer-divided into milliseconds. DateTime throws
            // ArgumentOutOfRangeException for fields outside its ranges, such as a zero year.
            return  new DateTime(cdt.Years, cdt.Months, cdt.Days, cdt.Hours, cdt.Minutes, cdt.Seconds, cdt.Microseconds / 1000);
        }

        public static TimeSpan CimDateTimeToTimeSpan(CimDateTime cdt)
        {
            if (cdt == null) throw new ArgumentNullException("cdt");
            // Years and Months are not used; only days through milliseconds form the span.
            return new TimeSpan(cdt.Days, cdt.Hours, cdt.Minutes, cdt.Seconds, cdt.Microseconds / 1000);
        }

        public static string GetTimestamp()
        {
            DateTime timestamp = DateTime.Now;

            // Uses local time, giving yyyyMMdd_HHmmss with a 24-hour clock, so 14:05:09 ends in
            // "_140509".
            return String.Format("{0}{1}{2}_{3}{4}{5}", timestamp.Year.ToString("D4"), timestamp.Month.ToString("D2"), timestamp.Day.ToString("D2"), timestamp.Hour.ToString("D2"), timestamp.Minute.ToString("D2"), timestamp.Second.ToString("D2"));
        }
    }
}
