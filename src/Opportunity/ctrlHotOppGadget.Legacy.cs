/*
 * Dashboard gadget listing the logged-in user's open opportunities that expire within a chosen
 * period. The selector offers periods from one day to one month, and GetItemList receives the
 * period as a string. It converts that string to a TimeSpan and asks the server for opportunities
 * owned by the user whose status is neither completed-won nor completed-lost. Each item is titled
 * with its name and, when a real date is set, its local expiry date. Clicking an item opens it for
 * editing in the opportunity editor module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.ServerCluster.Opportunity;
using PELDEBEX.ServerCluster.Calendar;
using PELDEBEX.Client.Framework.Generic;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Global;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Dashboard.Gadget.Opportunity
{
    [Module("Task.ListPanel.Modules.HotOppGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetTitle = "Hot Opportunities", GadgetDescription = "This gadget will show you a list of the opportunities to be closed in the following days.", GadgetImage = "PELDEBEX.Client.Icon.Icons.opportunity.ico")]
    public partial class ctrlHotOppGadget : ctrlListGadget<PELDEBEX.ServerCluster.Opportunity.Opportunity, string>
    {
        private System.ComponentModel.IContainer components = null;
        public ctrlHotOppGadget()
        {
            InitializeComponent();
        }
        protected override void InitSelector()
        {
            // Each entry uses the same text for display and value, and the value is later
            // lowercased and passed to ReminderUtils.StringToTimeSpan, so a new entry needs text
            // that method accepts.
            m_cboShow.Properties.Items.AddRange(new object[] { new ShowRecent<string>("1 Day", "1 Day"), new ShowRecent<string>("3 Days", "3 Days"), new ShowRecent<string>("1 Week", "1 Week"), new ShowRecent<string>("2 Weeks", "2 Weeks"), new ShowRecent<string>("1 Month", "1 Month") });
            // Index 0 makes "1 Day" the default period.
            m_cboShow.SelectedIndex = 0;
            m_lblShow.Text = "Show opportunities expiring in the next: ";
        }
        const string TITLE = "HotOpp.Gadget.Title";
        public override string Title
        {
            get
            {
                return Language.LanguageService.GetString(TITLE);
            }
        }
        const string OPPORTUNITIES = "Common.Entity.OpportunityPlural";
        protected override string ItemPluralName
        {
            get
            {
                return Language.LanguageService.GetString(OPPORTUNITIES);
            }
        }
        const string ITEMTITLE = "{0} (Expires on: {1})";
        protected override string GetItemTitle(PELDEBEX.ServerCluster.Opportunity.Opportunity item)
        {
            // Dates at or below Constants.SqlMinimumDateTime count as unset, and then only the
            // name is shown.
            if (item.ExpiryDate.ToLocalTime() > Constants.SqlMinimumDateTime)
                return string.Format(ITEMTITLE, item.Name, item.ExpiryDate.ToLocalTime().ToShortDateString());
            else
                return item.Name;
        }

        protected override void ClickItem(PELDEBEX.ServerCluster.Opportunity.Opportunity item)
        {
            // Reuses the editor's primary module if one exists; otherwise it creates one.
            IModule module = ModuleInfoCollection.InstanceOf()["Opportunity.Editor.Modules.OpportunityEditor"].PrimaryModule ?? ModuleInfoCollection.InstanceOf()["Opportunity.Editor.Modules.OpportunityEditor"].CreateModule(true);
            NewEventArgs<PELDEBEX.ServerCluster.Opportunity.Opportunity> args = new NewEventArgs<PELDEBEX.ServerCluster.Opportunity.Opportunity>(item, Global.Global.LoginUserId, true);
            module.PerformAction<PELDEBEX.ServerCluster.Opportunity.Opportunity, StandardKeys>(StandardKeys.Edit, this, args);
        }
        protected override IList<PELDEBEX.ServerCluster.Opportunity.Opportunity> GetItemList(string value)
        {
            // For example, "1 Week" becomes "1 week" before conversion.
            TimeSpan span = ReminderUtils.StringToTimeSpan(value.ToLower());
            List<Guid> owners = new List<Guid>();
            owners.Add(Global.Global.LoginUserId);
            IEnumerable<Guid> statusIds = new List<Guid>();
            // Open statuses are Status-type properties marked neither completed-lost nor
            // completed-won; the query is deferred and runs when the Guid list is built for
            // ReadAll.
            var openStatuses = ServerProvider.Server.OpportunityPropertyDB.LoadAll().Values.Where(x => x.PropertyType == OpportunityPropertyType.Status && x.IsCompletedLost == false && x.IsCompletedWon == false);
            if (openStatuses != null)
                statusIds = openStatuses.Select(x => x.Id);
            
            // Filters passed are the open status Ids, the single-owner list and the span; the
            // first argument is null and the second list is empty.
            IList<PELDEBEX.ServerCluster.Opportunity.Opportunity> list = ServerProvider.Server.OpportunityDB.ReadAll(null, new List<Guid>(), new List<Guid>(statusIds), owners, span);
            List<PELDEBEX.ServerCluster.Opportunity.Opportunity> result = new List<PELDEBEX.ServerCluster.Opportunity.Opportunity>(list);

            return result;
        }
    }
}
