using System;
using PetsPowerDataStructure;
using Xunit;

namespace Utils.Tests
{
    public class TextTests
    {
        [Fact]
        public void DateTimeAndIntervalRoundTripThroughCim()
        {
            // The 250 ms make the round trip keep fractions of a second.
            var when = new DateTime(2024, 3, 5, 9, 15, 42, 250);
            Assert.Equal(when, DateTimeUtils.CimDateTimeToDateTime(DateTimeUtils.DateTimeToCimDateTime(when)));
            var span = new TimeSpan(2, 3, 4, 30);
            Assert.Equal(span, DateTimeUtils.CimDateTimeToTimeSpan(DateTimeUtils.TimeSpanToCimDateTime(span)));
            // "P0Y0M0DT0H5M30.5S" is 5 min 30.5 s, so 0:05:30.500.
            Assert.Equal(new TimeSpan(0, 0, 5, 30, 500), DateTimeUtils.CimDateTimeToTimeSpan(new Intel.Manageability.Cim.Typed.CimDateTimeInterval("P0Y0M0DT0H5M30.5S")));
        }

        [Fact]
        public void EnumStringReadsTheFieldName()
        {
            Assert.Equal("1.5 MB", EnumString.GetName(typeof(PlatformSize).GetField(nameof(PlatformSize.Size1_5Mb))));
            // A field without a display name gives null.
            Assert.Null(EnumString.GetName(typeof(PlatformSize).GetField(nameof(PlatformSize.None))));
        }
    }
}
