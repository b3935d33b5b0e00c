/*
 * Shows the login user's opportunities as a dashboard list gadget. InitSelector fills the
 * time-window selector with five day ranges and picks the first. GetItemList turns a window string
 * into a TimeSpan and loads the matching opportunity list views from the server. GetItemTitle
 * builds each row's text from the name and expected closing date, and ClickItem opens the
 * opportunity's detail form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Windows.Forms;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget.Opportunity
{
    /// <summary>
    /// The CtrlHotOppGadget.
    /// </summary>
    [Module("Task.ListPanel.Modules.HotOppGadget", AllowMultipleInstances = true,
		IsGadgetControl=true,GadgetImage="PELDEBEX.Client.Icon.Icons.opportunity.ico",
		GadgetTitle="Module.Dashboard.Opportunity.Hot.Info.Caption",
		GadgetDescription="Module.Dashboard.Opportunity.Hot.Info.Text",
		ItemType=ItemType.Opportunity
		)]
    public class CtrlHotOppGadget : ctrlListGadget<OpportunityListView, string>
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;

        #region Constructors
        /// <summary>
        /// Constructs a CtrlHotOppGadget object.
        /// </summary>
        public CtrlHotOppGadget()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        protected override void InitSelector()
        {
            // Each entry pairs an untranslated value string, in the same day-count form that
            // GetItemList passes to ReminderUtils.StringToTimeSpan, with the localized text shown
            // to the user.
            m_cboShow.Properties.Items.AddRange(new object[]{
			    new ShowRecent<string>("1 Day",LanguageService.GetString("OneDayBefore")),
			    new ShowRecent<string>("3 Days",LanguageService.GetString("ThreeDaysBefore")),
			    new ShowRecent<string>("5 Days",LanguageService.GetString("FiveDaysBefore")),
			    new ShowRecent<string>("10 Days",LanguageService.GetString("TenDaysBefore")),
			    new ShowRecent<string>("15 Days",LanguageService.GetString("FifteenDaysBefore"))
			});
            // The first entry, one day, is the default.
            m_cboShow.SelectedIndex = 0;
            // The lowercased plural name is passed as the format argument of the localized label
            // text.
            m_lblShow.Text = LanguageService.GetString("ItemDueDateIn", ItemPluralName.ToLower());
        }

        /// <summary>
        /// Gets the opportunity plural name.
        /// </summary>
        protected override string ItemPluralName
        {
            get
            {
                return ItemName.OpportunityPlural;
            }
        }
        #endregion

        #region Protected Methods
        
        /// <summary>
        /// Gets the item title by the given entity list view.
        /// </summary>
        /// <param name="item">The entity list view.</param>
        protected override string GetItemTitle(OpportunityListView item)
        {
            // ExpiryDate is nullable, so time is null when no expiry date is set.
            var time = item.ExpiryDate?.Date.ToLocalTime();
            // This is a lifted comparison, so a null time gives false, as does any date not later
            // than SqlDateTime's minimum; in both cases only the name is shown.
            if (time > SqlDateTime.MinValue.Value)
            {
                // The result is the name, a colon with no space, the localized label, a space, the
                // local short date and a closing period.
                return item.Name + ":" + LanguageService.GetString("ExpectedClosingDate") + " " + item.ExpiryDate?.Date.ToLocalTime().ToShortDateString() + ".";
            }
            return item.Name;
        }

        /// <summary>
        /// Clicks the by the given entity list view item.
        /// </summary>
        /// <param name="item">The entity list view.</param>
        protected override void ClickItem(OpportunityListView item)
        {
            // The opportunity module's primary module receives LoadForm with the item's id, which
            // opens that opportunity's form.
            ModuleInfoCollection.InstanceOf()[IDGenerator.OpportunityModuleID].PrimaryModule.PerformAction(PELDEBEX.Client.Consts.EntityDetail.FormCommandNames.LoadForm, this, new IdEventArgs(item.Id));
        }

        /// <summary>
        /// Gets the item list by the given value.
        /// </summary>
        /// <param name="value">Data provided by the selector.</param>
        protected override IList<OpportunityListView> GetItemList(string value)
        {
            // The selector value, such as "3 Days", becomes a TimeSpan.
            var timeSpan = ReminderUtils.StringToTimeSpan(value);
            // The server query is scoped to the logged-in user and the chosen span.
            return ServerProvider.Server.OpportunityDB.LoadAllListViews(Global.Global.LoginUserId, timeSpan);
        }

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit dispose, and base.Dispose runs either
            // way.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
