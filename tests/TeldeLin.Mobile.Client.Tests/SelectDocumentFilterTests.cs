using System;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using Xunit;

namespace TeldeLin.Mobile.Client.Tests
{
    public class SelectDocumentFilterTests
    {
        private static readonly DateTime Today = new DateTime(2026, 3, 15, 14, 30, 0);

        [Fact]
        public void TypicalRangesEndTodayAndCycleDayWeekMonth()
        {
            // Ranges drop the time of day and end one tick before the next midnight. Week starts
            // six days back and month starts one calendar month back plus a day, so both include
            // today.
            var day = new DateRange(DateRange.RangeType.Day, Today);
            Assert.Equal(new DateTime(2026, 3, 15), day.DateFrom);
            Assert.Equal(new DateTime(2026, 3, 16).AddTicks(-1), day.DateTo);

            var week = day.Next(Today);
            Assert.Equal(DateRange.RangeType.Week, week.Type);
            Assert.Equal(new DateTime(2026, 3, 9), week.DateFrom);

            var month = week.Next(Today);
            Assert.Equal(new DateTime(2026, 2, 16), month.DateFrom);
            Assert.Equal(DateRange.RangeType.Day, month.Next(Today).Type);

            // A custom start is cut to its date, and a null end means DateTime.MaxValue. Next from
            // a custom range restarts at Day.
            var custom = new DateRange(new DateTime(2026, 1, 10, 9, 0, 0), null);
            Assert.Equal(new DateTime(2026, 1, 10), custom.DateFrom);
            Assert.Equal(DateTime.MaxValue, custom.DateTo);
            Assert.Equal(DateRange.RangeType.Day, custom.Next(Today).Type);
        }
    }
}
