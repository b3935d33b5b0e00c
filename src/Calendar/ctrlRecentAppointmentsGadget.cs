/*
 * Lists the logged-in user's upcoming appointments on a dashboard gadget by overriding the hooks
 * of ctrlListGadget, keyed by a string time window. InitSelector fills a combo box with window
 * strings such as "00:30" or "48:00", each paired with its localized label. GetItemList turns such
 * a string into a TimeSpan and asks the server's calendar database for upcoming items within it.
 * Each item is shown through GetItemTitle, and a click hands the appointment to the calendar list
 * panel's primary module to open.
 */
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Calendar.Main.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Calendar;
using PELDEBEX.Client.Framework.Attributes;

using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget.Calendar
{
    [Module("Calendar.ListPanel.Modules.CalendarRecentGadget", AllowMultipleInstances = true,
        GadgetImage = "PELDEBEX.Client.Icon.Icons.calendar.ico", GadgetTitle = "Module.Dashboard.Calendar.Recent.Info.Caption",
        GadgetDescription = "Module.Dashboard.Calendar.Recent.Info.Text", IsGadgetControl = true)]
    public class ctrlRecentAppointmentsGadget : ctrlListGadget<CalendarLong, string>
    {
        public ctrlRecentAppointmentsGadget()
        {
            InitializeComponent();
        }

        #region override methods

        protected override void InitSelector()
        {
            // Entries are added shortest window first, so index 0 below is the 30-minute window;
            // adding an entry elsewhere would change that default.
            m_cboShow.Properties.Items.AddRange(new object[]{
                new ShowRecent<string>("00:30", LanguageService.GetString("Module.Dashboard.Calendar.Recent.30minutes")),
                new ShowRecent<string>("01:00", LanguageService.GetString("Module.Dashboard.Calendar.Recent.1hour")),
                new ShowRecent<string>("08:00", LanguageService.GetString("Module.Dashboard.Calendar.Recent.8hours")),
                new ShowRecent<string>("24:00", LanguageService.GetString("Module.Dashboard.Calendar.Recent.1day")),
                new ShowRecent<string>("48:00", LanguageService.GetString("Module.Dashboard.Calendar.Recent.2days"))});
            // Preselecting the first entry means the combo box starts on a defined window rather
            // than with no selection.
            m_cboShow.SelectedIndex = 0;
            m_lblShow.Text = LanguageService.GetString("Module.Dashboard.Calendar.Content.ShowTitle");
        }

        protected override string ItemPluralName
        {
            get
            {
                return LanguageService.GetString("Module.Dashboard.Calendar.Content.Text");
            }
        }

        /// <summary>
        /// Builds a title of date, time and subject; StartTime is converted with ToLocalTime, so a
        /// start of 14:30 UTC shows as 16:30 for a user at UTC+2, in the current culture's short
        /// formats.
        /// </summary>
        protected override string GetItemTitle(CalendarLong item)
        {
            return string.Format("{0} {1} {2}",
                item.Calendar.StartTime.ToLocalTime().ToShortDateString(),
                item.Calendar.StartTime.ToLocalTime().ToShortTimeString(),
                item.Calendar.Subject);
        }

        protected override void ClickItem(CalendarLong item)
        {
            // The event arguments carry both the appointment and its TempLoc value, so the opening
            // module gets the item together with that value.
            OpenItemEventArgs eventarg = new OpenItemEventArgs(item.Calendar, item.TempLoc);
            ModuleInfoCollection.InstanceOf()["Calendar.ListPanel.Modules.CalendarListPanel"].PrimaryModule.
                PerformAction(ReflectUtils.GetString(() => ModCalendar.cstrActionOpen), ModCalendar.cstrObjAppointment, eventarg);
        }

        /// <summary>
        /// The string value is a window such as "01:00"; it is converted to a TimeSpan and sent
        /// with the logged-in user's id, so results are limited to that user's upcoming items.
        /// </summary>
        protected override IList<CalendarLong> GetItemList(string value)
        {
            TimeSpan ts = ReminderUtils.StringToTimeSpan(value);
            return ServerProvider.Server.CalendarDB.ReadUpcomingCalendarItemLong(Global.Global.LoginUserId, ts);
        }

        #endregion

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then always calls the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Do not modify the contents of this method
        // with the code editor.
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

    }
}
