using System;
using System.Linq;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.Client.Dashboard.Gadget.Calendar;
using PELDEBEX.Client.Dashboard.Gadget.Category;
using PELDEBEX.Client.Dashboard.Gadget.Company;
using PELDEBEX.Client.Dashboard.Gadget.Contact;
using PELDEBEX.Client.Dashboard.Gadget.Event;
using PELDEBEX.Client.Dashboard.Gadget.Phone;
using PELDEBEX.Client.Dashboard.Gadget.Project;
using PELDEBEX.Client.Dashboard.Gadget.Recording;
using PELDEBEX.Client.Dashboard.Gadget.Task;
using PELDEBEX.ServerCluster.Calendar;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Event.EventLog;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using Xunit;

namespace Gadget.Tests
{
    /// <summary>
    /// Each gadget's first config save marks its first completed load.
    /// </summary>
    public class RecentListTests
    {
        private static CrmStore StoreWithContacts(int count)
        {
            var store = Harness.NewStore();
            for (var i = 0; i < count; i++)
                store.Contacts.Add(new ContactItem { Id = Guid.NewGuid(), FirstName = "First" + i, LastName = "Last" + i, ModifiedOn = DateTime.UtcNow.AddHours(-i) });
            return store;
        }

        private static void Choose(Shown<ctrlRecentContactsGadget> shown, int index)
        {
            // Snapshot the count so the wait ends on the save caused by this choice, not an
            // earlier one.
            var configs = shown.Configs.Count;
            Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboShow").SelectedIndex = index;
            shown.PumpUntil(() => shown.Configs.Count > configs);
        }

        /// <summary>
        /// The gadget's height is 20 pixels per row plus this config panel.
        /// </summary>
        private static int PanelHeight(Shown<ctrlRecentContactsGadget> shown) => Harness.Field<PanelControl>(shown.Gadget, "m_pnlConfig").Height;

        [Fact]
        public void RecentContactsListsTheNewestAndOpensTheClickedOne()
        {
            var store = StoreWithContacts(12);

            using (var shown = Harness.Show(new ctrlRecentContactsGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                // The default choice lists 10 of the 12, newest first.
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "First" + i + " Last" + i), Harness.LinkTexts(shown.Gadget));
                var output = Harness.Click(Harness.Links(shown.Gadget)[2]);
                Assert.Contains("Client.Contact Display.contact.detail " + store.Contacts[2].Id, output);
            }
        }

        [Fact]
        public void RowsAreReusedWhenTheListGrowsAndDroppedWhenItShrinks()
        {
            StoreWithContacts(40);

            using (var shown = Harness.Show(new ctrlRecentContactsGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);
                var first = Harness.Links(shown.Gadget);

                // Option 3 lists 30 rows, which here is 30*20 pixels plus the panel.
                Choose(shown, 3); // 30
                var grown = Harness.Links(shown.Gadget);
                Assert.Equal(30, grown.Count);
                // Growing keeps the existing link controls as the first rows rather than creating
                // new ones.
                Assert.Equal(first, grown.Take(10));
                Assert.Equal(30 * 20 + PanelHeight(shown), shown.Heights.Last());

                Choose(shown, 1); // 15
                Assert.Equal(grown.Take(15), Harness.Links(shown.Gadget));
                // Shrinking must also drop the surplus row styles, otherwise the table keeps the
                // old height.
                Assert.Equal(15, Harness.Field<System.Windows.Forms.TableLayoutPanel>(shown.Gadget, "m_tableLayoutPanel").RowStyles.Count);
                Assert.Equal(15 * 20 + PanelHeight(shown), shown.Heights.Last());
                Assert.Contains("<Value>15</Value>", shown.Configs.Last());
            }
        }

        [Fact]
        public void TheSavedChoiceIsSelectedOnLoadAndListedOnce()
        {
            StoreWithContacts(25);
            var saved = "<ConfigObjOfContactItemInt32Int32><Value>20</Value></ConfigObjOfContactItemInt32Int32>";

            using (var shown = Harness.Show(new ctrlRecentContactsGadget(), saved))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);
                // The extra pump lets any second save or relayout surface before counting.
                shown.Pump();

                Assert.Equal(20, Harness.Links(shown.Gadget).Count);
                // Selecting the saved choice on load must not trigger a second save or height
                // change.
                Assert.Single(shown.Configs);
                Assert.Single(shown.Heights);
                Assert.Contains("<Value>20</Value>", shown.Configs[0]);
            }
        }

        [Fact]
        public void AFailedLoadEmptiesTheList()
        {
            var store = StoreWithContacts(12);

            using (var shown = Harness.Show(new ctrlRecentContactsGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);
                // With no contacts collection the next load fails.
                store.Contacts = null;
                Choose(shown, 1);

                Assert.Empty(Harness.Links(shown.Gadget));
                // After the failure no rows remain, so only the config panel's height is left.
                Assert.Equal(PanelHeight(shown), shown.Heights.Last());
            }
        }

        [Fact]
        public void RecentCompaniesOpenTheCompanyByItsId()
        {
            var store = Harness.NewStore();
            store.Companies.Add(new CompanyItem { CompanyId = Guid.NewGuid(), CompanyName = "Orion", ModifiedOn = DateTime.UtcNow });

            using (var shown = Harness.Show(new ctrlRecentCompaniesGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                Assert.Equal(new[] { "Orion" }, Harness.LinkTexts(shown.Gadget));
                Assert.Contains("Client.Company Display.company.detail " + store.Companies[0].CompanyId, Harness.Click(Harness.Links(shown.Gadget)[0]));
            }
        }

        [Fact]
        public void RecentTasksShowTheirDueDateAndOpenInTheTaskEditor()
        {
            var store = Harness.NewStore();
            var due = new DateTime(2026, 12, 24, 15, 0, 0, DateTimeKind.Utc);
            // A minimum end date counts as no due date, so "Old" shows without a suffix.
            store.Tasks.Add(new TaskListView { Id = Guid.NewGuid(), Subject = "Old", EndDate = DateTime.MinValue, ModifiedOn = DateTime.UtcNow.AddDays(-1) });
            store.Tasks.Add(new TaskListView { Id = Guid.NewGuid(), Subject = "Call", EndDate = due, ModifiedOn = DateTime.UtcNow });

            using (var shown = Harness.Show(new ctrlRecentTasksGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                var local = due.ToLocalTime();
                // Due times are stored in UTC and shown in local time. The newer task comes first.
                Assert.Equal(new[] { "Call due " + local.ToShortDateString() + " " + local.ToShortTimeString(), "Old" }, Harness.LinkTexts(shown.Gadget));
                Assert.Contains("Task.Editor.Modules.TaskEditor Task.Editor.SupportedKeys.Id " + store.Tasks[1].Id, Harness.Click(Harness.Links(shown.Gadget)[0]));
            }
        }

        [Fact]
        public void RecentProjectsListOnlyTheLoginUsersProjects()
        {
            var store = Harness.NewStore();
            store.Projects.Add(new ProjectShort { Id = Guid.NewGuid(), Name = "Mine", OwnerId = store.LoginUserId, ModifiedOn = DateTime.UtcNow });
            store.Projects.Add(new ProjectShort { Id = Guid.NewGuid(), Name = "Theirs", OwnerId = Guid.NewGuid(), ModifiedOn = DateTime.UtcNow });

            using (var shown = Harness.Show(new CtrlRecentProjectsGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                // The other owner's project is left out, and names carry a "P: " prefix.
                Assert.Equal(new[] { "P: Mine" }, Harness.LinkTexts(shown.Gadget));
                Assert.Contains("EntityDetail.LoadForm " + store.Projects[0].Id, Harness.Click(Harness.Links(shown.Gadget)[0]));
            }
        }

        [Fact]
        public void UpcomingAppointmentsFollowTheChosenWindowAndOpenInTheCalendar()
        {
            var store = Harness.NewStore();
            // Only the 0.25-hour appointment falls in the default window. The 48-hour window takes
            // all three.
            foreach (var hours in new[] { 5, 0.25, 30 })
                store.Appointments.Add(new CalendarLong { Calendar = new Appointment { Id = Guid.NewGuid(), Subject = "In " + hours, StartTime = DateTime.UtcNow.AddHours(hours), OwnerId = store.LoginUserId } });

            using (var shown = Harness.Show(new ctrlRecentAppointmentsGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);
                Assert.Single(Harness.Links(shown.Gadget));
                // The single link is the 0.25-hour appointment, which was added second.
                Assert.Contains("Calendar.ListPanel.Modules.CalendarListPanel Calendar.Action.Open " + store.Appointments[1].Calendar.Id, Harness.Click(Harness.Links(shown.Gadget)[0]));

                Harness.Field<ComboBoxEdit>(shown.Gadget, "m_cboShow").SelectedIndex = 4; // 48:00
                shown.PumpUntil(() => shown.Configs.Count == 2);
                // Link texts start with the start time, so compare from "In " on. The order is
                // soonest first.
                Assert.Equal(new[] { "In 0.25", "In 5", "In 30" }, Harness.LinkTexts(shown.Gadget).Select(t => t.Substring(t.IndexOf("In "))));
                Assert.Contains("<Value>48:00</Value>", shown.Configs[1]);
            }
        }

        [Fact]
        public void RecentEventsExpandTheirParametersIntoTheMessage()
        {
            var store = Harness.NewStore();
            var when = DateTime.UtcNow;
            // "Contact" is a known parameter and is translated; the raw name fills {1}.
            store.Events.Add(new EventLog { Id = Guid.NewGuid(), Timestamp = when, MessageKey = "Event.Message.ItemCreated", ParamData = "Contact;;Ivan", UserId = store.LoginUserId });
            // Another user's event must not be listed.
            store.Events.Add(new EventLog { Id = Guid.NewGuid(), Timestamp = when, MessageKey = "Event.Message.Login", ParamData = "Other", UserId = Guid.NewGuid() });

            using (var shown = Harness.Show(new ctrlRecentEventsGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                var local = when.ToLocalTime();
                Assert.Equal(new[] { local.ToShortDateString() + " " + local.ToShortTimeString() + " - Contact Ivan was created" }, Harness.LinkTexts(shown.Gadget));
                // An event link opens nothing.
                Assert.Equal("", Harness.Click(Harness.Links(shown.Gadget)[0]));
            }
        }

        [Fact]
        public void RecentCategoriesListEveryCategoryAndOpenItsDetail()
        {
            var store = Harness.NewStore();
            for (var i = 0; i < 12; i++)
                store.Categories.Add(new Category { Id = Guid.NewGuid(), Path = "Customers/" + i, ModifiedOn = new DateTime(2026, 12, 1, 9, 30, 0) });

            using (var shown = Harness.Show(new ctrlRecentCategoriesGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                Assert.Equal(12, Harness.Links(shown.Gadget).Count);
                var modified = new DateTime(2026, 12, 1, 9, 30, 0);
                // The label puts the time before the date.
                Assert.Equal("Customers/0 (" + modified.ToShortTimeString() + " " + modified.ToShortDateString() + ")", Harness.LinkTexts(shown.Gadget)[0]);
                Assert.Contains("Category.Entity.Modules.CategoryDetailEntityPanel Category.Action.LoadForm " + store.Categories[5].Id, Harness.Click(Harness.Links(shown.Gadget)[5]));
            }
        }

        [Fact]
        public void PhoneCallAndRecordingGadgetsOpenWithTheirEmptyLists()
        {
            Harness.NewStore();
            using (var calls = Harness.Show(new ctrlRecentPhoneCallsGadget()))
            using (var recordings = Harness.Show(new ctrlRecentRecordingsGadget()))
            {
                // Both gadgets must each save once even with nothing to list.
                calls.PumpUntil(() => calls.Configs.Count == 1 && recordings.Configs.Count == 1);

                Assert.Empty(Harness.Links(calls.Gadget));
                Assert.Empty(Harness.Links(recordings.Gadget));
                Assert.Equal("Most Recent Recordings", recordings.Gadget.Title);
            }
        }
    }
}
