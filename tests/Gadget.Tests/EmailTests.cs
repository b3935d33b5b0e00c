/*
 * Tests the e-mail gadgets against a fresh store from Harness.NewStore(). The gadgets covered are
 * the lists of recent e-mails from known and from unknown senders, the bulk e-mail status pie
 * chart with its mailing filter, and DownloadWorker. Helpers add EmailItemNew and BulkEmailItem
 * records to the store and build the expected link texts and chart lines. The list tests compare
 * link texts newest first and click one link. The chart tests wait with PumpUntil for the expected
 * lines, across filter changes, timer reloads and store edits, including a null store. The worker
 * test blocks on RunAsync and checks the written file and each progress step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.Client.Dashboard.Gadget.Email;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Object;
using Xunit;

namespace Gadget.Tests
{
    public class EmailTests
    {
        /// <summary>
        /// Fixed once for the class, so every SentOn lies a whole number of hours before the same
        /// instant and their order follows hoursAgo exactly.
        /// </summary>
        private static readonly DateTime Now = DateTime.UtcNow;

        private static EmailItemNew AddEmail(CrmStore store, int hoursAgo, bool known, ItemDirection direction = ItemDirection.Incoming, string content = null)
        {
            var email = new EmailItemNew { Id = Guid.NewGuid(), Subject = "S" + hoursAgo, SentOn = Now.AddHours(-hoursAgo), ItemNewDirection = direction, ItemNewIsKnown = known, Content = content };
            store.Emails.Add(email);
            return email;
        }

        /// <summary>
        /// The expected link text: the local short date, the short time and the subject, separated
        /// by spaces, in the current culture's formats.
        /// </summary>
        private static string Title(EmailItemNew e) => e.SentOn.ToLocalTime().ToShortDateString() + " " + e.SentOn.ToLocalTime().ToShortTimeString() + " " + e.Subject;

        [Fact]
        public void RecentKnownEmailsListTheSavedCountNewestFirstAndOpenTheClickedOne()
        {
            var store = Harness.NewStore();
            // Seventeen distinct ages from 0 to 16 hours, shuffled so that the store's order
            // differs from the newest-first order the list must show.
            var hours = new[] { 7, 2, 16, 11, 0, 5, 13, 9, 1, 15, 3, 12, 8, 14, 4, 10, 6 };
            foreach (var hoursAgo in hours)
                AddEmail(store, hoursAgo, true);
            // An unknown incoming e-mail and a known outgoing one, both as new as the newest,
            // which the known list must leave out.
            AddEmail(store, 0, false);
            AddEmail(store, 0, true, ItemDirection.Outgoing);
            // The saved Value of 15 limits the list to 15 rows out of the 17 that qualify.
            var config = "<ConfigObjOfNewEmailEventArgsInt32Int32><Value>15</Value></ConfigObjOfNewEmailEventArgsInt32Int32>";

            using (var shown = Harness.Show(new ctrlEmailRecentKnownGadget(), config))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                // The known e-mails were added first, in the array's order, so Array.IndexOf gives
                // each one's store position: h = 0 sits at index 4, so expected[0] is
                // store.Emails[4].
                var expected = Enumerable.Range(0, 15).Select(h => store.Emails[Array.IndexOf(hours, h)]).ToList();
                Assert.Equal(expected.Select(Title), Harness.LinkTexts(shown.Gadget));
                Assert.Contains("<Value>15</Value>", shown.Configs[0]);
                // The second link is the e-mail sent one hour ago.
                var output = Harness.Click(Harness.Links(shown.Gadget)[1]);
                Assert.Contains("Client.Email.Editor.Loader Display.email.view " + expected[1].Id, output);
            }
        }

        [Fact]
        public void RecentUnknownEmailsListOnlyIncomingFromUnknownSendersAndOpenTheClickedOne()
        {
            var store = Harness.NewStore();
            // Unknown incoming e-mails at 1 and 3 hours ago are the only ones to list. The known
            // one at 0 hours and the outgoing one at 2 hours must not show.
            var unknown = new[] { AddEmail(store, 1, false), AddEmail(store, 3, false) };
            AddEmail(store, 0, true);
            AddEmail(store, 2, false, ItemDirection.Outgoing);

            using (var shown = Harness.Show(new ctrlEmailRecentUnknownGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                Assert.Equal(unknown.Select(Title), Harness.LinkTexts(shown.Gadget));
                Assert.Contains("Display.email.view " + unknown[1].Id, Harness.Click(Harness.Links(shown.Gadget)[1]));
            }
        }

        private static BulkEmailItem Mailing(CrmStore store, string label, params string[] statuses)
        {
            // One recipient per status given, all with the same address.
            var mailing = new BulkEmailItem { Id = Guid.NewGuid(), Label = label, Recipients = statuses.Select(s => new BulkEmailRecipient { Address = "r@x", Status = s }).ToList() };
            store.BulkEmails.Add(mailing);
            return mailing;
        }

        /// <summary>
        /// Expected chart lines are "Not specified" followed by each point indented by two spaces;
        /// with no points only that first line is left.
        /// </summary>
        private static string[] Pie(params string[] points) => new[] { "Not specified" }.Concat(points.Select(p => "  " + p)).ToArray();

        [Fact]
        public void BulkEmailStatusCountsRecipientsPerStatusForAllOrTheChosenMailing()
        {
            var store = Harness.NewStore();
            // Over both mailings this gives Sent 2, Opened 1 + 2 = 3, Bounced 1 and Unsubscribed
            // 1, in the order each status first appears.
            Mailing(store, "Newsletter", "Sent", "Opened", "Sent", "Bounced");
            Mailing(store, "Invitation", "Opened", "Unsubscribed", "Opened");

            using (var shown = Harness.Show(new ctrlBulkEmailStatusGadget()))
            {
                var chart = Harness.Field<ChartControl>(shown.Gadget, "m_cht");
                var filter = Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboFilter");
                shown.PumpUntil(() => chart.GetLines().SequenceEqual(Pie("Sent: 2", "Opened: 3", "Bounced: 1", "Unsubscribed: 1")));
                // "All bulk e-mails" comes first, then each mailing in store order, so index 2 is
                // Invitation.
                Assert.Equal(new[] { "All bulk e-mails", "Newsletter", "Invitation" }, filter.Properties.Items.Cast<object>().Select(i => i.ToString()));
                shown.Pump(); // the first show loads twice (the filter's first selection reloads); a user picks after that

                filter.SelectedIndex = 2;
                shown.PumpUntil(() => chart.GetLines().SequenceEqual(Pie("Opened: 2", "Unsubscribed: 1")));
            }
        }

        [Fact]
        public void BulkEmailFilterFollowsTheChosenMailingAcrossReloadsAndFallsBackToAllWhenItIsGone()
        {
            var store = Harness.NewStore();
            Mailing(store, "Newsletter", "Sent", "Opened");
            var chosen = Mailing(store, "Invitation", "Opened", "Bounced", "Bounced");

            using (var shown = Harness.Show(new ctrlBulkEmailStatusGadget()))
            {
                var chart = Harness.Field<ChartControl>(shown.Gadget, "m_cht");
                var filter = Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboFilter");
                // Over both mailings: Sent 1, Opened 1 + 1 = 2, Bounced 2.
                shown.PumpUntil(() => chart.GetLines().SequenceEqual(Pie("Sent: 1", "Opened: 2", "Bounced: 2")));
                shown.Pump();
                filter.SelectedIndex = 2;
                shown.PumpUntil(() => chart.GetLines().SequenceEqual(Pie("Opened: 1", "Bounced: 2")));

                // A new mailing listed first moves the chosen one down; the next load keeps it.
                store.BulkEmails.Insert(0, new BulkEmailItem { Id = Guid.NewGuid(), Label = "Offer", Recipients = { new BulkEmailRecipient { Status = "Clicked" } } });
                // A 100 ms refresh timer makes the gadget reload from the store while the waits
                // below pump.
                Harness.Field<Timer>(shown.Gadget, "tmrRefresh").Interval = 100;
                // The list is now All, Offer, Newsletter, Invitation, so Invitation moves to index
                // 3 and stays chosen with the same counts.
                shown.PumpUntil(() => filter.Properties.Items.Count == 4 && filter.SelectedIndex == 3 && chart.GetLines().SequenceEqual(Pie("Opened: 1", "Bounced: 2")));

                store.BulkEmails.Remove(chosen);
                // With the chosen mailing gone, the filter falls back to All. Offer was inserted
                // first, so its Clicked leads, followed by Newsletter's Sent and Opened.
                shown.PumpUntil(() => filter.SelectedIndex == 0 && chart.GetLines().SequenceEqual(Pie("Clicked: 1", "Sent: 1", "Opened: 1")));

                // A load whose server call fails leaves the list to be rebuilt by the next one.
                CrmStore.Current = null;
                // With no store, the expected chart has only its first line left.
                shown.PumpUntil(() => chart.GetLines().SequenceEqual(Pie()));
                CrmStore.Current = store;
                Mailing(store, "Renewal", "Sent");
                // The rebuilt list has four items again (All, Offer, Newsletter, Renewal), and
                // Sent rises to 2.
                shown.PumpUntil(() => filter.Properties.Items.Count == 4 && chart.GetLines().SequenceEqual(Pie("Clicked: 1", "Sent: 2", "Opened: 1")));
            }
        }

        /// <summary>The bulk e-mail gadget whose first load answers last.</summary>
        private class BulkEmailStatusWithSlowFirstLoad : ctrlBulkEmailStatusGadget
        {
            public readonly SlowFirstLoad Gate = new SlowFirstLoad();

            protected override IDictionary<string, double> GetData() => Gate.Hold(base.GetData());
        }

        [Fact]
        public void AnOlderLoadThatEndsLastDoesNotRedrawTheBulkEmailStatus()
        {
            var store = Harness.NewStore();
            Mailing(store, "Newsletter", "Sent");
            Mailing(store, "Invitation", "Opened");
            using (var shown = Harness.Show(new BulkEmailStatusWithSlowFirstLoad()))
            {
                var chart = Harness.Field<ChartControl>(shown.Gadget, "m_cht");
                shown.Pump();
                Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboFilter").SelectedIndex = 2;
                shown.PumpUntil(() => chart.GetLines().SequenceEqual(Pie("Opened: 1")));

                // The released first load is now older than the one the filter change started, and
                // the chart must keep the newer result after pumping.
                shown.Gadget.Gate.Release.Set();
                shown.Pump();
                Assert.Equal(Pie("Opened: 1"), chart.GetLines());
            }
        }

        [Fact]
        public void DownloadWorkerWritesTheEmailToAFileAndReportsProgress()
        {
            var store = Harness.NewStore();
            // A thousand lines of 7, 8 or 9 characters: 10 * 7 + 90 * 8 + 900 * 9 = 8890
            // characters in all.
            var content = string.Concat(Enumerable.Range(0, 1000).Select(i => "line " + i + "\n"));
            var email = AddEmail(store, 1, true, content: content);
            var progress = new List<(long done, long total)>();

            var worker = new DownloadWorker();
            worker.WorkerProgress += (done, total, message) => progress.Add((done, total));
            // Not an async test: after an await xunit may run the next tests on another thread, and
            // Mono's WinForms then no longer pumps the forms they show.
#pragma warning disable xUnit1031
            var path = worker.RunAsync(email.Id).Result;
#pragma warning restore xUnit1031

            Assert.Equal(content, File.ReadAllText(path));
            // Progress comes in 4096-character steps and then the full length: 4096, 8192 and
            // finally 8890, the last step carrying the remaining 698.
            Assert.Equal(new long[] { 4096, 8192, content.Length }, progress.Select(p => p.done));
            Assert.All(progress, p => Assert.Equal(content.Length, p.total));
            // Removes the file whose path RunAsync returned.
            File.Delete(path);
        }
    }
}
