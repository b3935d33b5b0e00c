using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.Client.Dashboard.Gadget;
using PELDEBEX.Client.Dashboard.Gadget.Opportunity;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Opportunity;
using Xunit;

namespace Gadget.Tests
{
    /// <summary>
    /// Ranges are computed from today, so expected labels are built from Year rather than fixed.
    /// </summary>
    public class SalesChartTests
    {
        /// <summary>
        /// Captured once; a run that crosses New Year would compare against the old year.
        /// </summary>
        private static readonly int Year = DateTime.Today.Year;

        private static UserItem AddUser(CrmStore store, string name)
        {
            var user = new UserItem(Guid.NewGuid()) { Name = name, IsEnabled = true };
            store.Users.Add(user);
            return user;
        }

        /// <summary>Adds a won (or lost) opportunity of the owner expiring at the given time.</summary>
        private static void Sale(CrmStore store, Guid owner, decimal amount, DateTime expiry, bool won = true)
        {
            // Reuses the first status with a matching won flag, so all won sales share one status
            // and all lost ones another.
            var status = store.OpportunityProperties.FirstOrDefault(p => p.IsCompletedWon == won);
            if (status == null)
                store.OpportunityProperties.Add(status = new OpportunityProperty { Id = Guid.NewGuid(), Name = won ? "Won" : "Lost", IsCompletedWon = won, IsCompletedLost = !won });
            store.Opportunities.Add(new Opportunity { Id = Guid.NewGuid(), OwnerId = owner, Amount = amount, ExpiryDate = expiry, StatusId = status.Id });
        }

        /// <summary>
        /// Built through the gadget's own config type, so the XML matches what it saves.
        /// </summary>
        private static string Config(string users, string span) =>
            new ctrlBarChartGadget<Guid, int, string>.ConfigObj { UsersValue = users, SpanValue = span }.ToXml();

        private static IList<string> Lines(object gadget) => Harness.Field<ChartControl>(gadget, "m_cht").GetLines();

        /// <summary>
        /// Yields the four quarter labels of a year in order, with the format taking the year and
        /// then the quarter.
        /// </summary>
        private static IEnumerable<string> Quarters(int year, string format) => Enumerable.Range(1, 4).Select(q => string.Format(format, year, q));

        [Fact]
        public void TotalSalesChartsEachUsersSalesAndRestoresSpanAndUsers()
        {
            var store = Harness.NewStore();
            var other = AddUser(store, "Other");
            Sale(store, store.LoginUserId, 8500, DateTime.Today);
            Sale(store, other.Id, 1000, DateTime.Today);

            string config;
            using (var shown = Harness.Show(new ctrlTotalSalesGadget()))
            {
                shown.PumpUntil(() => Lines(shown.Gadget).Count > 0);
                // The default span is this week, with one series per enabled user.
                Assert.Equal(new[] { "Test User", "  This week: 8500", "Other", "  This week: 1000", "Y axis: Currency" }, Lines(shown.Gadget));

                // Index 4 is "This year", labelled by the year number.
                Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboXAxis").SelectedIndex = 4;
                shown.PumpUntil(() => shown.Configs.Count == 1);
                // Unticking the second user removes Other's series and saves a second config.
                Harness.Field<CheckedComboBoxEdit>(shown.Gadget, "m_chbSeries").ToggleItem(1);
                shown.PumpUntil(() => shown.Configs.Count == 2);
                Assert.Equal(new[] { "Test User", "  " + Year + ": 8500", "Y axis: Currency" }, Lines(shown.Gadget));
                config = shown.Configs[1];
            }

            using (var shown = Harness.Show(new ctrlTotalSalesGadget(), config))
            {
                shown.PumpUntil(() => Lines(shown.Gadget).Count > 0);
                shown.Pump();
                Assert.Equal(new[] { "Test User", "  " + Year + ": 8500", "Y axis: Currency" }, Lines(shown.Gadget));
                Assert.Equal("This year", Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboXAxis").Text);
                // Restoring the saved span and users must not save again.
                Assert.Empty(shown.Configs);
            }
        }

        /// <summary>The total sales gadget whose first load answers last.</summary>
        private class TotalSalesWithSlowFirstLoad : ctrlTotalSalesGadget
        {
            public readonly SlowFirstLoad Gate = new SlowFirstLoad();

            /// <summary>
            /// Only the first per-user load is held, so the span change overtakes it.
            /// </summary>
            protected override IDictionary<string, decimal> GetData(Guid userId) => Gate.Hold(base.GetData(userId));
        }

        [Fact]
        public void AnOlderLoadThatEndsLastDoesNotRedrawTheSales()
        {
            var store = Harness.NewStore();
            Sale(store, store.LoginUserId, 8500, DateTime.Today);
            using (var shown = Harness.Show(new TotalSalesWithSlowFirstLoad()))
            {
                shown.Pump();
                Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboXAxis").SelectedIndex = 4;
                var expected = new[] { "Test User", "  " + Year + ": 8500", "Y axis: Currency" };
                shown.PumpUntil(() => shown.Configs.Count == 1 && Lines(shown.Gadget).SequenceEqual(expected));

                // Releasing the stale load afterwards must not bring back the "This week" figures.
                shown.Gadget.Gate.Release.Set();
                shown.Pump();
                Assert.Equal(expected, Lines(shown.Gadget));
            }
        }

        [Fact]
        public void QuarterlySalesShowsAUserOnlyTheirOwnQuartersOfTheSavedSpan()
        {
            var store = Harness.NewStore(administrator: false);
            var other = AddUser(store, "Other");
            Sale(store, store.LoginUserId, 700, new DateTime(Year - 1, 5, 5));
            Sale(store, other.Id, 900, new DateTime(Year - 1, 5, 5));
            // A non-administrator's saved list is ignored apart from themselves.
            var config = Config(other.Id + ", " + store.LoginUserId, "Last year");

            using (var shown = Harness.Show(new ctrlTotalSalesByQuarterGadget(), config))
            {
                shown.PumpUntil(() => Lines(shown.Gadget).Count > 0);
                // The May sale lands in the second quarter; the other quarters show 0.
                var expected = new[] { "Test User" }.Concat(Quarters(Year - 1, "  {0} Q{1}: ").Select((q, i) => q + (i == 1 ? "700" : "0")));
                Assert.Equal(expected, Lines(shown.Gadget));
                // Non-administrators get no user picker.
                Assert.False(Harness.Field<CheckedComboBoxEdit>(shown.Gadget, "m_chbSeries").Visible);
            }
        }

        [Fact]
        public void OldQuarterlySalesChartsThisYearsQuartersPerUserAndSavesTheSpan()
        {
            var store = Harness.NewStore();
            var other = AddUser(store, "Other");
            Sale(store, other.Id, 300, new DateTime(Year, 8, 1));

            using (var shown = Harness.Show(new ctrlTotalSalesByQuaterGadget()))
            {
                shown.PumpUntil(() => Lines(shown.Gadget).Count > 0);
                // Index 3 is "This Year", saved with a capital Y unlike the newer gadget.
                Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboXAxis").SelectedIndex = 3;
                shown.PumpUntil(() => shown.Configs.Count == 1);

                var expected = new[] { "Test User" }.Concat(Quarters(Year, "  {0} - Q{1}: 0"))
                    .Concat(new[] { "Other" }).Concat(Quarters(Year, "  {0} - Q{1}: ").Select((q, i) => q + (i == 2 ? "300" : "0")));
                Assert.Equal(expected, Lines(shown.Gadget));
                Assert.Contains("<SpanValue>This Year</SpanValue>", shown.Configs[0]);
                // Users are saved in list order, the login user first.
                Assert.Contains(store.LoginUserId + ", " + other.Id, shown.Configs[0]);
            }
        }

        [Fact]
        public void QuarterAndYearRangesAreLabelledByYearAndQuarterOldestFirst()
        {
            var service = new DateRangeCreateService();
            var today = DateTime.Today;
            // Rounds the month down to its quarter's first month. August gives (8-1)/3*3+1=7, so
            // the quarter starts July 1.
            var quarterStart = new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
            // For a July start, (7-1)/3+1 gives the label "Q3".
            string Label(DateTime start) => start.Year + " Q" + ((start.Month - 1) / 3 + 1);

            var twoYears = service.GetDataRange(DateTimeInformation.LastTwoYearQuarter);
            Assert.Equal(Quarters(Year - 2, "{0} Q{1}").Concat(Quarters(Year - 1, "{0} Q{1}")), twoYears.Select(r => r.Label));
            // The ranges are contiguous: each one starts where the previous ends.
            Assert.All(twoYears.Skip(1).Zip(twoYears, (next, previous) => next.Start == previous.End), Assert.True);
            // The two full quarters before the current one, oldest first.
            Assert.Equal(new[] { Label(quarterStart.AddMonths(-6)), Label(quarterStart.AddMonths(-3)) },
                service.GetDataRange(DateTimeInformation.LastTwoQuarter).Select(r => r.Label));
            var thisQuarter = service.GetDataRange(DateTimeInformation.ThisQuarter).Single();
            Assert.Equal(Label(quarterStart), thisQuarter.Label);
            // The current quarter ends at the start of tomorrow in UTC, so today is inside an
            // end-exclusive range.
            Assert.Equal(today.AddDays(1).ToUniversalTime(), thisQuarter.End);
            Assert.Equal(new[] { (Year - 2).ToString(), (Year - 1).ToString() }, service.GetDataRange(DateTimeInformation.LastTwoYears).Select(r => r.Label));

            // The older gadget builds its own ranges: the current quarter and those before it, and
            // whole years of quarters, oldest first.
            Harness.NewStore();
            var spans = Harness.Field<IDictionary>(new ctrlTotalSalesByQuaterGadget(), "m_XAxisDates");
            IEnumerable<string> Labels(string span) => spans.Keys.Cast<object>().Where(k => k.ToString() == span)
                .SelectMany(k => (IList<DateRange>)spans[k]).Select(r => r.Label.Replace(" - ", " "));
            // The current quarter and the two before it.
            Assert.Equal(new[] { -6, -3, 0 }.Select(m => Label(quarterStart.AddMonths(m))), Labels("Last 3 Quarters"));
            // Last year's and this year's quarters, eight in all.
            Assert.Equal(Quarters(Year - 1, "{0} Q{1}").Concat(Quarters(Year, "{0} Q{1}")), Labels("Last 2 Years"));
        }

        [Fact]
        public void SalesPerQuarterSumTheOwnersWonOpportunitiesWithTheEndExclusive()
        {
            var store = Harness.NewStore();
            var other = AddUser(store, "Other");
            // Q1 is 100+20=120, because March 31 at 23:00 is still Q1. April 1 starts Q2 with 3.
            Sale(store, store.LoginUserId, 100, new DateTime(Year - 1, 1, 1));
            Sale(store, store.LoginUserId, 20, new DateTime(Year - 1, 3, 31, 23, 0, 0));
            Sale(store, store.LoginUserId, 3, new DateTime(Year - 1, 4, 1));
            // The lost sale and the sale from the current year fall outside the won, last-year
            // sums.
            Sale(store, store.LoginUserId, 4000, new DateTime(Year - 1, 11, 1), won: false);
            Sale(store, store.LoginUserId, 50000, new DateTime(Year, 1, 1));
            Sale(store, other.Id, 600000, new DateTime(Year - 1, 12, 31));
            // Users separated without a space must parse too.
            var config = Config(store.LoginUserId + "," + other.Id, "Last year");

            using (var shown = Harness.Show(new ctrlTotalSalesByQuarterGadget(), config))
            {
                shown.PumpUntil(() => Lines(shown.Gadget).Count > 0);
                // The login user's four quarters come first, then Other's four, with 600000 in
                // Other's Q4.
                var amounts = new[] { "120", "3", "0", "0", "0", "0", "0", "600000" };
                var points = Quarters(Year - 1, "  {0} Q{1}: ").Concat(Quarters(Year - 1, "  {0} Q{1}: ")).Select((q, i) => q + amounts[i]).ToList();
                var expected = new[] { "Test User" }.Concat(points.Take(4)).Concat(new[] { "Other" }).Concat(points.Skip(4));
                Assert.Equal(expected, Lines(shown.Gadget));
            }
        }
    }
}
