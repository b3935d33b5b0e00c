/*
 * A dashboard pie-chart gadget that shows total opportunity sales grouped by opportunity type,
 * filtered by a chosen date span and a set of users. InitSelector fills the user checklist and the
 * span combo, and records in m_XAxisDates which range kind each combo entry stands for. The Load
 * handler then restores the saved span and users from m_config, or checks every user for a new
 * gadget, and awaits Populate before calling RefreshView. GetData reads the current selections,
 * turns the span into one date range and asks the server for the totals. Load only matches against
 * items already in the controls, so InitSelector must have filled them first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.Client.Dashboard.Gadget.Opportunity
{
    #region Module Settings

    // Registers the control as an opportunity gadget. The image is a resource path, the title and
    // description are language keys, and several instances may be placed at once.
    [Module("Task.ListPanel.Modules.TotalSalesByTypeGadget", ItemType = ItemType.Opportunity, GadgetImage = "PELDEBEX.Client.Icon.Icons.sales.ico",
       GadgetTitle = "Module.Dashboard.Sales.ByType.Info.Caption", GadgetDescription = "Module.Dashboard.Sales.ByType.Info.Text",
       AllowMultipleInstances = true, IsGadgetControl = true)]

    #endregion Module Settings

    public class ctrlSalesByTypeGadget : ctrlPieChartAdvancedGadget<OpportunityType, int, string>
    {
        /// <summary>
        /// Turns a DateTimeInformation value into date ranges and merges them. It is created in the
        /// constructor, so it exists before any data load.
        /// </summary>
        private readonly IDateRangeCreateService m_dateRangeCreateService;

        /// <summary>
        /// Maps each span combo entry to the range kind it stands for. GetData looks up the
        /// selected combo item here, so the combo must hold these exact key objects.
        /// </summary>
        protected IDictionary<ShowXAxis<int, string>, DateTimeInformation> m_XAxisDates;
        /// <summary>
        /// User id to display name for every user added to the checklist; it is rebuilt on each
        /// InitSelector call.
        /// </summary>
        protected IDictionary<Guid, string> m_users;

        private IContainer components;

        public ctrlSalesByTypeGadget()
            : base()
        {
            m_dateRangeCreateService = new DateRangeCreateService();
            InitializeComponent();
            AttachEventHandlers();
        }

        private void AttachEventHandlers()
        {
            this.Load += new EventHandler(ctrlSalesByTypeGadget_Load);
        }

        #region Event Handlers

        /// <summary>
        /// An async void handler, so the UI thread stays free while Populate runs and the view is
        /// drawn once the data arrives.
        /// </summary>
        private async void ctrlSalesByTypeGadget_Load(object sender, EventArgs e)
        {
            // A saved config with a user list means an existing gadget whose selections are
            // restored; otherwise it is treated as new.
            if (m_config != null && m_config.UsersValue != null)
            {
                foreach (ShowXAxis<int, string> i in m_cboXAxis.Properties.Items)
                {
                    // The span is matched by its label against the saved text. If no label
                    // matches, the default index 0 from InitSelector stays.
                    if (i.Label.Equals(m_config.SpanValue))
                    {
                        m_cboXAxis.SelectedItem = i;
                        break;
                    }
                }

                // Without run-as permission the checklist holds only the logged-in user, already
                // checked, so the saved list is ignored.
                if (PermissionDB.AllowRunAs())
                {
                    // UsersValue is comma-separated, for example "a, b", which gives "a" and " b".
                    // Each part is trimmed and compared with the string form of an item's Guid
                    // value; parts with no match are skipped and unlisted users stay unchecked.
                    var selectedUList = m_config.UsersValue.Split(',');
                    foreach (var item in selectedUList)
                    {
                        for (int index = 0; index < m_chbSeries.Properties.Items.Count; index++)
                        {
                            if (m_chbSeries.Properties.Items[index].Value.ToString().Equals(item.Trim()))
                            {
                                m_chbSeries.Properties.Items[index].CheckState = CheckState.Checked;
                            }
                        }
                    }
                }
            }
            else //new
            {
                // A new gadget starts with every listed user checked.
                for (int index = 0; index < m_chbSeries.Properties.Items.Count; index++)
                {
                    m_chbSeries.Properties.Items[index].CheckState = CheckState.Checked;
                }
            }

            IDictionary<string, decimal> data = await Populate();
            RefreshView(data);
        }

        #endregion Event Handlers

        #region Helper Methods

        protected override void InitSelector()
        {
            m_users = new Dictionary<Guid, string>();
            if (PermissionDB.AllowRunAs())
            {
                // Only enabled users are offered.
                var users = from u in UserDB.ReadAll() where u.IsEnabled == true select u;
                foreach (var user in users)
                {
                    string name = user.Name;
                    // Items start unchecked; the Load handler decides which ones to check.
                    m_chbSeries.Properties.Items.Add(user.Id, name, CheckState.Unchecked, true);
                    m_users.Add(user.Id, name);
                }
                m_chbSeries.Properties.SelectAllItemVisible = true;
                m_chbSeries.Properties.SelectAllItemCaption = LanguageService.GetString(LanguageID.MODULE_LABEL_DASHBOARD_SELECTALL);
                m_chbSeries.Visible = true;
                m_lblUsers.Visible = true;
            }
            else
            {
                // The only item is the logged-in user, pre-checked and hidden along with its
                // label, so GetData always filters by that user.
                m_chbSeries.Properties.Items.Add(Global.Global.LoginUserId, Global.Global.LoginUserName, CheckState.Checked, true);
                m_users.Add(Global.Global.LoginUserId, Global.Global.LoginUserName);
                m_chbSeries.Properties.SelectAllItemVisible = false;
                m_chbSeries.Visible = false;
                m_lblUsers.Visible = false;
            }

            m_XAxisDates = new Dictionary<ShowXAxis<int, string>, DateTimeInformation>();
            // The first entry, all dates, becomes the default through SelectedIndex = 0 below.
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString(LanguageID.GENERIC_LABEL_ALLDATES), LanguageService.GetString(LanguageID.GENERIC_DATERANGE_ALL)), DateTimeInformation.AllDates);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_WEEK2), LanguageService.GetString(LanguageID.GENERIC_LABEL_THISWEEK)), DateTimeInformation.ThisWeek);
            m_XAxisDates.Add(new ShowXAxis<int, string>(2, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_WEEK2), LanguageService.GetString(LanguageID.GENERIC_LABEL_LASTWEEK)), DateTimeInformation.LastTwoWeeks);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_MONTH1), LanguageService.GetString(LanguageID.GENERIC_LABEL_THISMONTH)), DateTimeInformation.ThisMonth);
            m_XAxisDates.Add(new ShowXAxis<int, string>(3, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_MONTH1), LanguageService.GetString(LanguageID.GENERIC_LABEL_LAST3MONTH)), DateTimeInformation.LastThreeMonths);
            m_XAxisDates.Add(new ShowXAxis<int, string>(6, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_MONTH1), LanguageService.GetString(LanguageID.GENERIC_LABEL_LAST6MONTH)), DateTimeInformation.LastSixMonths);
            m_XAxisDates.Add(new ShowXAxis<int, string>(9, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_MONTH1), LanguageService.GetString(LanguageID.GENERIC_LABEL_LAST9MONTH)), DateTimeInformation.LastNineMonths);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_YEAR1), LanguageService.GetString(LanguageID.GENERIC_LABEL_THISYEAR)), DateTimeInformation.ThisYear);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_YEAR1), LanguageService.GetString(LanguageID.GENERIC_LABEL_LASTYEAR)), DateTimeInformation.LastYear);
            m_XAxisDates.Add(new ShowXAxis<int, string>(2, LanguageService.GetString(LanguageID.GENERIC_DATERANGE_YEAR1), LanguageService.GetString(LanguageID.GENERIC_LABEL_LAST2YEAR)), DateTimeInformation.LastTwoYears);
           
            // The combo receives the same key objects as the dictionary, which lets GetData find
            // the range kind from SelectedItem.
            var count = m_XAxisDates.Keys.Count;
            var keys = m_XAxisDates.Keys.ToList();
            for (int index = 0; index < count; index++)
            {
                var value = keys[index];
                m_cboXAxis.Properties.Items.Add(value);
            }

            m_cboXAxis.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns an empty result when no span is selected or the date range cannot be built.
        /// Otherwise it sends the Guid values of the checked users, which may be an empty list, to
        /// the server.
        /// </summary>
        protected override IDictionary<string, decimal> GetData()
        {
            IDictionary<string, decimal> opportunityAmounts = new Dictionary<string, decimal>();
            ShowXAxis<int, string> selectedSpan = m_cboXAxis.SelectedItem as ShowXAxis<int, string>;
            if (selectedSpan == null)
            {
                return opportunityAmounts;
            }
            IList<Guid> uid = new List<Guid>();
            for (int index = 0; index < m_chbSeries.Properties.Items.Count; index++)
            {
                if (m_chbSeries.Properties.Items[index].CheckState == CheckState.Checked)
                {
                    uid.Add((Guid)m_chbSeries.Properties.Items[index].Value);
                }
            }
            // GetDataRange may yield several ranges for one span; Combine merges them into the
            // single range the server call takes, and a null result means there is nothing to
            // query.
            var dates = m_dateRangeCreateService.GetDataRange(m_XAxisDates[selectedSpan]);
            var dateRange = m_dateRangeCreateService.Combine(dates);
            if (dateRange == null)
            {
                return opportunityAmounts;
            }
            opportunityAmounts = ServerProvider.Server.OpportunityDB.LoadTotalSalesByType(uid, dateRange);
            return opportunityAmounts;
        }

        #endregion Helper Methods

        #region Properties

        /// <summary>
        /// Both axis captions are empty strings, so the chart shows no axis title text.
        /// </summary>
        protected override string XAxisLabel
        {
            get { return ""; }
        }

        protected override string YAxisLabel
        {
            get { return ""; }
        }

        #endregion Properties

        #region Component Designer generated code

        /// <summary>
        /// Releases the designer container before the base control's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the designer container and scales the layout with the font.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion Component Designer generated code
    }
}
