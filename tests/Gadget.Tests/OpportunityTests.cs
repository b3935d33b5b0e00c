using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.Client.Dashboard.Gadget.Opportunity;
using PELDEBEX.Client.Dashboard.Gadget.Task;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Opportunity;
using Xunit;

namespace Gadget.Tests
{
    /// <summary>
    /// Every figure below is checked against the opportunities Seed adds, so changing an amount,
    /// owner, status or expiry there shifts the expected sums in several tests.
    /// </summary>
    public class OpportunityTests
    {
        /// <summary>
        /// June 1 sits mid-year, so these opportunities stay inside "Last year" whatever the local
        /// time zone or the current date.
        /// </summary>
        private static readonly DateTime LastYear = new DateTime(DateTime.Now.Year - 1, 6, 1);
        /// <summary>
        /// Reassigned by every Seed call, so read it only after Seed has run in the same test.
        /// </summary>
        private static Guid s_other;

        /// <summary>
        /// The login user and one other enabled user (a disabled one too), statuses Open/Won/Lost,
        /// types Licence/Service, USD and the default EUR, and opportunities in and out of the windows.
        /// </summary>
        private static CrmStore Seed(bool administrator)
        {
            var store = Harness.NewStore(administrator);
            var login = store.LoginUserId;
            s_other = Guid.NewGuid();
            store.Users.Add(new UserItem(s_other) { Name = "Other", IsEnabled = true });
            store.Users.Add(new UserItem(Guid.NewGuid()) { Name = "Gone", IsEnabled = false });
            Guid Property(string name, OpportunityPropertyType type, bool won = false, bool lost = false)
            {
                var property = new OpportunityProperty { Id = Guid.NewGuid(), Name = name, PropertyType = type, IsCompletedWon = won, IsCompletedLost = lost };
                store.OpportunityProperties.Add(property);
                return property.Id;
            }
            Guid open = Property("Open", OpportunityPropertyType.Status), won = Property("Won", OpportunityPropertyType.Status, won: true),
                lost = Property("Lost", OpportunityPropertyType.Status, lost: true), licence = Property("Licence", OpportunityPropertyType.Type),
                service = Property("Service", OpportunityPropertyType.Type);
            store.Currencies.Add(new Currency { Code = "USD" });
            store.Currencies.Add(new Currency { Code = "EUR", IsDefault = true });
            void Add(string name, Guid owner, Guid status, Guid type, decimal amount, DateTime expiry) =>
                store.Opportunities.Add(new Opportunity { Id = Guid.NewGuid(), Name = name, OwnerId = owner, StatusId = status, TypeId = type, Amount = amount, ExpiryDate = expiry });
            // Totals the tests rely on. All Open is 100+200+3200=3500. All Won is
            // 400+6400+50+1600=8450. All Lost is 800. Last year's Won is 50+1600=1650.
            Add("Soon", login, open, licence, 100, DateTime.Now.AddHours(12));
            Add("Later", login, open, service, 200, DateTime.Now.AddDays(2));
            Add("Past", login, won, licence, 400, DateTime.Now.AddHours(-1));
            Add("WonSoon", login, won, licence, 6400, DateTime.Now.AddHours(6));
            Add("LostOld", login, lost, service, 800, LastYear);
            Add("WonOld", login, won, service, 50, LastYear);
            Add("OtherOld", s_other, won, service, 1600, LastYear);
            Add("OtherSoon", s_other, open, licence, 3200, DateTime.Now.AddHours(12));
            return store;
        }

        /// <summary>
        /// Each chart renders as a series name followed by its points, indented two spaces.
        /// </summary>
        private static IList<string> Lines(Control gadget, string field = "m_cht") => Harness.Field<ChartControl>(gadget, field).GetLines();

        /// <summary>
        /// The single series is named "Not specified", so an empty points list still yields that
        /// one line.
        /// </summary>
        private static string[] Pie(params string[] points) => new[] { "Not specified" }.Concat(points.Select(p => "  " + p)).ToArray();

        /// <summary>A saved config as the gadget's base class serializes it.</summary>
        private static string Config(Type gadgetType, string users, string span)
        {
            // The root element follows the generic arguments of the config type, so the funnel's
            // name differs from the by-type gadgets' name.
            var root = gadgetType == typeof(ctrlOppFunnelGadget) ? "ConfigObjOfGuidInt32String" : "ConfigObjOfOpportunityTypeInt32String";
            return "<" + root + "><UsersValue>" + users + "</UsersValue><SpanValue>" + span + "</SpanValue></" + root + ">";
        }

        [Fact]
        public void HotOpportunitiesListTheLoginUsersOpenOnesInTheSavedWindowAndOpenTheClickedOne()
        {
            var store = Seed(true);
            using (var shown = Harness.Show(new CtrlHotOppGadget(), "<ConfigObjOfOpportunityListViewStringString><Value>3 Days</Value></ConfigObjOfOpportunityListViewStringString>"))
            {
                // The first config save marks the end of the initial load.
                shown.PumpUntil(() => shown.Configs.Count == 1);

                Assert.Contains("<Value>3 Days</Value>", shown.Configs[0]);
                // Only the login user's Open ones inside three days qualify. Past has expired,
                // WonSoon is won and OtherSoon belongs to another user.
                Assert.Equal(new[] { "Soon", "Later" }.Select(n => n + ":expected closing date " + store.Opportunities.First(o => o.Name == n).ExpiryDate.Date.ToShortDateString() + "."),
                    Harness.LinkTexts(shown.Gadget));
                // The second link is Later, which is the second opportunity Seed adds.
                Assert.Contains("OpportunityDetailEntityPanel EntityDetail.LoadForm " + store.Opportunities[1].Id, Harness.Click(Harness.Links(shown.Gadget)[1]));
            }
        }

        [Fact]
        public void OldHotOpportunitiesListTheLoginUsersOpenOnesInTheSavedWindowAndEditTheClickedOne()
        {
            var store = Seed(true);
            using (var shown = Harness.Show(new ctrlHotOppGadget(), "<ConfigObjOfOpportunityStringString><Value>1 Day</Value></ConfigObjOfOpportunityStringString>"))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                // With a one-day window, Later (two days out) drops and only Soon remains.
                Assert.Equal(new[] { "Soon (Expires on: " + store.Opportunities[0].ExpiryDate.ToShortDateString() + ")" }, Harness.LinkTexts(shown.Gadget));
                Assert.Contains("OpportunityEditor Edit " + store.Opportunities[0].Id, Harness.Click(Harness.Links(shown.Gadget)[0]));
            }
        }

        [Fact]
        public void PipelineFunnelSumsEveryUsersValuePerStatusInTheDefaultCurrency()
        {
            Seed(true);
            using (var shown = Harness.Show(new ctrlOppFunnelGadget()))
            {
                // With no saved config, every user and every expiry counts. That gives Open 3500,
                // Won 8450 and Lost 800.
                var expected = Pie("Open: 3500", "Won: 8450", "Lost: 800");
                shown.PumpUntil(() => Lines(shown.Gadget).SequenceEqual(expected));

                // The label carries the store's default currency, EUR, not USD.
                Assert.Equal("{A}: {V:N0} EUR", Harness.Field<ChartControl>(shown.Gadget, "m_cht").Series[0].Label.TextPattern);
            }
        }

        /// <summary>The funnel whose first load answers last.</summary>
        private class FunnelWithSlowFirstLoad : ctrlOppFunnelGadget
        {
            public readonly SlowFirstLoad Gate = new SlowFirstLoad();

            /// <summary>
            /// Only the first GetData is held back, so the load started later finishes first.
            /// </summary>
            protected override IDictionary<string, decimal> GetData() => Gate.Hold(base.GetData());
        }

        [Fact]
        public void AnOlderLoadThatEndsLastDoesNotRedrawTheFunnel()
        {
            Seed(true);
            using (var shown = Harness.Show(new FunnelWithSlowFirstLoad()))
            {
                shown.Pump();
                var span = Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboXAxis");
                // Switching the span starts a second load while the first is still held.
                span.SelectedIndex = Enumerable.Range(0, span.Properties.Items.Count).First(i => span.Properties.Items[i].ToString() == "Last year");
                // Last year's funnel is Won 50+1600=1650 and Lost 800.
                var expected = Pie("Won: 1650", "Lost: 800");
                shown.PumpUntil(() => shown.Configs.Count == 1 && Lines(shown.Gadget).SequenceEqual(expected));

                // Letting the stale first load finish now must leave the last-year figures in
                // place.
                shown.Gadget.Gate.Release.Set();
                shown.Pump();
                Assert.Equal(expected, Lines(shown.Gadget));
            }
        }

        /// <summary>
        /// Won only: Licence is 400+6400=6800 and Service is 50+1600=1650. All statuses: Licence is
        /// 100+400+6400+3200=10100 and Service is 200+800+50+1600=2650.
        /// </summary>
        [Theory]
        [InlineData(typeof(ctrlSalesByTypeGadget), new[] { "Licence: 6800", "Service: 1650" })]
        [InlineData(typeof(ctrlOpportunityByTypeGadget), new[] { "Licence: 10100", "Service: 2650" })]
        public void ByTypePiesSumWonSalesOrAllOpportunitiesPerType(Type gadgetType, string[] points)
        {
            Seed(true);
            using (var shown = Harness.Show((Control)Activator.CreateInstance(gadgetType)))
                shown.PumpUntil(() => Lines(shown.Gadget).SequenceEqual(Pie(points)));
        }

        [Fact]
        public void TaskStatusCountsTheChosenUsersTasksAndRestoresTheChoice()
        {
            var store = Seed(true);
            // The login user has Open twice and Done once, and the other user has one Open.
            foreach (var (owner, status) in new[] { (store.LoginUserId, "Open"), (store.LoginUserId, "Done"), (store.LoginUserId, "Open"), (s_other, "Open") })
                store.Tasks.Add(new TaskListView { Id = Guid.NewGuid(), OwnerId = owner, Status = status });
            string saved;
            using (var shown = Harness.Show(new ctrlTaskStatusGadget()))
            {
                shown.PumpUntil(() => Lines(shown.Gadget, "m_chartPie").SequenceEqual(Pie("Open: 2", "Done: 1")));

                Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboShow").SelectedIndex = 0; // "Other" sorts first
                shown.PumpUntil(() => shown.Configs.Count == 1);
                Assert.Equal(Pie("Open: 1"), Lines(shown.Gadget, "m_chartPie"));
                saved = shown.Configs[0];
            }
            // Reopening with the saved config must show the other user's single Open task again.
            using (var shown = Harness.Show(new ctrlTaskStatusGadget(), saved))
                shown.PumpUntil(() => Lines(shown.Gadget, "m_chartPie").SequenceEqual(Pie("Open: 1")));
        }

        /// <summary>An administrator gets the saved users back; another user's saved users are ignored, only their own figures show.</summary>
        [Theory]
        [InlineData(typeof(ctrlOppFunnelGadget), true, new[] { "Won: 1600" })]
        [InlineData(typeof(ctrlSalesByTypeGadget), true, new[] { "Service: 1600" })]
        [InlineData(typeof(ctrlOppFunnelGadget), false, new[] { "Won: 50", "Lost: 800" })]
        [InlineData(typeof(ctrlSalesByTypeGadget), false, new[] { "Service: 50" })]
        public void SavedSpanAndUsersAreRestored(Type gadgetType, bool administrator, string[] points)
        {
            var store = Seed(administrator);
            // The second id matches no user, so it must be dropped on restore.
            using (var shown = Harness.Show((Control)Activator.CreateInstance(gadgetType), Config(gadgetType, s_other + ", " + Guid.NewGuid(), "Last year")))
            {
                shown.PumpUntil(() => Lines(shown.Gadget).SequenceEqual(Pie(points)));

                var users = Harness.Field<CheckedComboBoxEdit>(shown.Gadget, "m_chbSeries");
                // Only s_other survives for an administrator; anyone else is pinned to themselves.
                Assert.Equal((administrator ? s_other : store.LoginUserId).ToString(), users.EditValue);
                Assert.Equal(administrator, users.Visible);
            }
        }

        /// <summary>A span chosen before any user is toggled is saved with the users, so the next start restores it.</summary>
        [Theory]
        [InlineData(typeof(ctrlOppFunnelGadget), new[] { "Won: 1650", "Lost: 800" })]
        [InlineData(typeof(ctrlOpportunityByTypeGadget), new[] { "Service: 2450" })]
        public void SpanChosenFirstIsRestoredOnTheNextStart(Type gadgetType, string[] points)
        {
            Seed(true);
            string saved;
            using (var shown = Harness.Show((Control)Activator.CreateInstance(gadgetType)))
            {
                shown.Pump();
                var span = Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboXAxis");
                span.SelectedIndex = Enumerable.Range(0, span.Properties.Items.Count).First(i => span.Properties.Items[i].ToString() == "Last year");
                shown.PumpUntil(() => shown.Configs.Count == 1);
                saved = shown.Configs[0];
            }
            // Last year by status is Won 1650 and Lost 800; by type it is Service
            // 800+50+1600=2450, all of it Service.
            using (var shown = Harness.Show((Control)Activator.CreateInstance(gadgetType), saved))
                shown.PumpUntil(() => Lines(shown.Gadget).SequenceEqual(Pie(points)));
        }

        [Theory]
        [InlineData(typeof(ctrlOppFunnelGadget))]
        [InlineData(typeof(ctrlOpportunityByTypeGadget))]
        public void NoUserTickedGivesAnEmptyChart(Type gadgetType)
        {
            Seed(true);
            using (var shown = Harness.Show((Control)Activator.CreateInstance(gadgetType)))
            {
                // Wait for at least one point before toggling, so the initial load cannot redraw
                // over the unticked state.
                shown.PumpUntil(() => Lines(shown.Gadget).Count > 1);
                shown.Pump();
                var users = Harness.Field<CheckedComboBoxEdit>(shown.Gadget, "m_chbSeries");
                for (var i = 0; i < users.Properties.Items.Count; i++)
                {
                    users.ToggleItem(i);
                    // Each untick saves exactly once, so the count tracks the loop index.
                    shown.PumpUntil(() => shown.Configs.Count == i + 1);
                }

                Assert.Equal(Pie(), Lines(shown.Gadget));
                // Unticking everyone is saved as an empty users element.
                Assert.Contains("<UsersValue />", shown.Configs.Last());
            }
        }
    }
}
