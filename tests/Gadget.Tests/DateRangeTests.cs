/*
 * Checks the spans that DateRangeCreateService gives for the DateTimeInformation choices and how
 * Combine joins a list of them. Expected bounds are local midnights built from DateTime.Today, so
 * the tests hold on whatever day they run. Because End is exclusive, a span that includes today
 * ends at the start of tomorrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Dashboard.Gadget;
using PELDEBEX.ServerCluster.Module;
using Xunit;

namespace Gadget.Tests
{
    public class DateRangeTests
    {
        private readonly DateRangeCreateService m_service = new DateRangeCreateService();
        private static readonly DateTime Today = DateTime.Today;
        /// <summary>
        /// DayOfWeek numbers Sunday as 0, so (day + 6) % 7 counts the days since Monday: Wednesday
        /// (3) gives 2 and Sunday (0) gives 6.
        /// </summary>
        private static readonly DateTime Monday = Today.AddDays(-(((int)Today.DayOfWeek + 6) % 7));

        /// <summary>
        /// Both bounds go through ToLocalTime before they are compared with the local midnights
        /// above.
        /// </summary>
        private static (DateTime, DateTime) Local(DateRange range) => (range.Start.ToLocalTime(), range.End.ToLocalTime());

        [Fact]
        public void WeeksStartOnMonday()
        {
            Assert.Equal((Monday, Today.AddDays(1)), Local(m_service.GetDataRange(DateTimeInformation.ThisWeek).Single()));
            // Two whole weeks before this one, oldest first, each ending where the next one
            // starts.
            Assert.Equal(new[] { (Monday.AddDays(-14), Monday.AddDays(-7)), (Monday.AddDays(-7), Monday) },
                m_service.GetDataRange(DateTimeInformation.LastTwoWeeks).Select(Local));
            Assert.Equal(DayOfWeek.Monday, Monday.DayOfWeek);
        }

        [Fact]
        public void MonthAndQuarterSpansRunOldestFirstAndStopAtTomorrow()
        {
            var month = new DateTime(Today.Year, Today.Month, 1);
            Assert.Equal((month, Today.AddDays(1)), Local(m_service.GetDataRange(DateTimeInformation.ThisMonth).Single()));
            // Three whole calendar months before the current one, oldest first; in May these would
            // be February, March and April.
            Assert.Equal(new[] { (month.AddMonths(-3), month.AddMonths(-2)), (month.AddMonths(-2), month.AddMonths(-1)), (month.AddMonths(-1), month) },
                m_service.GetDataRange(DateTimeInformation.LastThreeMonths).Select(Local));

            // Integer division finds the quarter's first month: in August, (8 - 1) / 3 * 3 + 1
            // gives 2 * 3 + 1 = 7, which is July.
            var quarter = new DateTime(Today.Year, (Today.Month - 1) / 3 * 3 + 1, 1);
            Assert.Equal((quarter, Today.AddDays(1)), Local(m_service.GetDataRange(DateTimeInformation.ThisQuarter).Single()));
            Assert.Equal((new DateTime(Today.Year, 1, 1), Today.AddDays(1)), Local(m_service.GetDataRange(DateTimeInformation.ThisYear).Single()));
        }

        [Fact]
        public void CombineSpansFromTheFirstStartToTheLastEnd()
        {
            // A null list and an empty list both give null rather than a span.
            Assert.Null(m_service.Combine(null));
            Assert.Null(m_service.Combine(new List<DateRange>()));

            var one = m_service.GetDataRange(DateTimeInformation.ThisWeek);
            Assert.Equal((one[0].Start, one[0].End), (m_service.Combine(one).Start, m_service.Combine(one).End));

            var many = m_service.GetDataRange(DateTimeInformation.LastSixMonths);
            var combined = m_service.Combine(many);
            // Combine takes the first range's Start and the last range's End, and its label is an
            // empty string rather than null.
            Assert.Equal((many[0].Start, many[5].End, string.Empty), (combined.Start, combined.End, combined.Label));
        }
    }
}
