/*
 * Dashboard gadget listing the logged-in user's most recent event log entries, built on the
 * generic list gadget that asks it for items, titles and names. GetItemList passes the requested
 * count and an empty int list to the server's filtered recent-events query and copies the result
 * into a new list. Each entry is titled with its local date, local time and a localized message.
 * The message comes from the entry's language key, with its numbered placeholders filled from the
 * entry's parameters. Clicking an entry does nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Generic;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Global;
using PELDEBEX.ServerCluster.Event.EventLog;

namespace PELDEBEX.Client.Dashboard.Gadget.Event
{
    [Module("Event.ListPanel.Modules.EventRecentGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetTitle = "Most Recent Events", GadgetDescription = "This gadget will show you a list of the most recent events for a quick overview.", GadgetImage = "PELDEBEX.Client.Icon.Icons.event.ico")]
    public partial class ctrlRecentEventsGadget : ctrlListGadget<EventLog, int>
    {
        private System.ComponentModel.IContainer components = null;
        public ctrlRecentEventsGadget()
        {
            InitializeComponent();
        }

        const string TITLE = "Event.Gadget.Title";
        public override string Title
        {
            get
            {
                return LanguageService.GetString(TITLE);
            }
        }

        const string PLURALNAME = "Common.Events";
        protected override string ItemPluralName
        {
            get
            {
                return LanguageService.GetString(PLURALNAME);
            }
        }
        const string ITEMTITLE = "{0} {1} - {2}";
        protected override string GetItemTitle(EventLog item)
        {
            // Both parts are converted to local time, so an entry stamped 14:30 UTC shows as 16:30
            // for a user at UTC+2.
            return string.Format(ITEMTITLE, item.Timestamp.ToLocalTime().ToShortDateString(), item.Timestamp.ToLocalTime().ToShortTimeString(), GetMessage(item));
        }

        /// <summary>
        /// Left empty, so selecting an event opens nothing.
        /// </summary>
        protected override void ClickItem(EventLog item)
        {
        }

        protected override System.Collections.Generic.IList<EventLog> GetItemList(int number)
        {
            IList<EventLog> eventLogs = ServerProvider.Server.EventLogDB.ReadRecentFiltered(new List<int>(), Global.Global.LoginUserId, number);
            return new List<EventLog>(eventLogs);
        }

        /// <summary>
        /// ParamData holds parameters separated by ";;"; an empty segment keeps its place, so each
        /// parameter fills the placeholder of its own index.
        /// </summary>
        private string GetMessage(EventLog item)
        {
            string message = LanguageService.GetString(item.MessageKey);
            string[] args = item.ParamData.Split(new string[] { ";;" }, StringSplitOptions.None);
            int index;
            for (index = 0; index < args.Length; index++)
            {
                // Each parameter is first tried as the key "Event.Param.<value>"; when that lookup
                // gives null or empty text, the raw value is used.
                string replacing = LanguageService.GetString("Event.Param." + args[index]);
                if (string.IsNullOrEmpty(replacing))
                    replacing = args[index];
                // With message "{0} logged in from {1}" and ParamData "user1;;host1", {0} becomes
                // user1 and {1} host1; a placeholder with no matching parameter stays as written.
                message = message.Replace("{" + index.ToString() + "}", replacing);
            }
            return message;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
