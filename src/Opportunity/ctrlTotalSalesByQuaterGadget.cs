/*
 * Draws a bar chart of total sales per user, split into calendar quarters. InitSelector fills the
 * user checklist (every cached user for administrators, only the logged-in user otherwise) and the
 * span combo. For each span it also builds that span's list of quarter DateRanges with
 * CreateQuater. On Load, saved config selects the span and checks users; then Populate and
 * RefreshView use GetGroups for the checked user ids, GetLabel for their names and GetData for
 * each user's server totals over the chosen span's ranges. m_XAxisDates links the combo selection
 * to those ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Module;
using DevExpress.XtraEditors.Controls;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Access.Cache;

namespace PELDEBEX.Client.Dashboard.Gadget.Opportunity
{
    /// <summary>
    /// Shows the Total Sales in a chart by quarter for a time span specified by user. The sales are 
    /// filtered by a certain user if sepcified.
    /// </summary>
    [Module("Task.ListPanel.Modules.TotalSalesByQuaterGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetImage = "PELDEBEX.Client.Icon.Icons.sales.ico", GadgetTitle = "Quarterly Sales", GadgetDescription = "This gadget will show you quarterly sales data for chosen time span.")]
    public class ctrlTotalSalesByQuaterGadget : ctrlBarChartGadget<Guid, int, String>
    {
        /// <summary>
        /// Maps each span option in m_cboXAxis to its quarter ranges; the keys are the same
        /// instances added to the combo, so GetData's lookup by SelectedItem finds them.
        /// </summary>
        private IDictionary<ShowXAxis<int, String>, IList<DateRange>> m_XAxisDates;
        /// <summary>
        /// User id to display name for each entry added to the checklist in InitSelector.
        /// </summary>
        private IDictionary<Guid, String> m_users;

        public ctrlTotalSalesByQuaterGadget()
        {
            InitializeComponent();
            // Load is hooked here so that saved config is applied and the chart is drawn once the
            // control loads.
            InitEvents();
        }

        private void InitEvents()
        {
            this.Load += ctrlTotalSalesByQuaterGadget_Load;
        }

        /// <summary>
        /// Applies saved configuration to the selectors, then loads and draws the chart.
        /// </summary>
        private async void ctrlTotalSalesByQuaterGadget_Load(object sender, EventArgs e)
        {
            #region just for config
            // Config is applied only when it carries a user list; with no config or a null
            // UsersValue, every checklist entry is checked instead, so all listed users are
            // charted by default.
            if (m_config != null && m_config.UsersValue != null)
            {
                // Selects the span whose Label equals the saved SpanValue; if none matches, the
                // selection made in InitSelector stays.
                foreach (ShowXAxis<int, String> axis in m_cboXAxis.Properties.Items)
                {
                    if (axis.Label.Equals(m_config.SpanValue))
                    {
                        m_cboXAxis.SelectedItem = axis;
                        break;
                    }
                }

                // Saved user ids matter only for administrators, whose entries start unchecked; a
                // non-administrator's single entry was already added checked in InitSelector.
                if (Global.Global.IsAdministrator)
                {
                    // UsersValue is a comma-separated list of ids; each piece is trimmed and
                    // compared with each item's value as a string, so "a, b" checks both. Ids with
                    // no matching item are ignored, and unlisted users stay unchecked.
                    string[] usersId = m_config.UsersValue.Split(',');
                    foreach (string userid in usersId)
                    {
                        for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
                        {
                            CheckedListBoxItem item = m_chbSeries.Properties.Items[i];
                            if (item.Value.ToString().Equals(userid.Trim()))
                                m_chbSeries.Properties.Items[i].CheckState = System.Windows.Forms.CheckState.Checked;
                        }
                    }
                }
            }
            else
                for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
                {
                    m_chbSeries.Properties.Items[i].CheckState = System.Windows.Forms.CheckState.Checked;
                }

            #endregion
            // The groups and data that Populate returns go straight to RefreshView to draw the
            // chart.
            var (groups, data) = await Populate();
            RefreshView(groups, data);
        }

        /// <summary>
        /// Fills both selectors and builds the date ranges. Administrators get every cached user
        /// unchecked, plus an "All Users" select-all entry. Other users get only their own entry,
        /// checked and hidden along with its label, so GetGroups returns just them.
        /// </summary>
        protected override void InitSelector()
        {
            m_users = new Dictionary<Guid, string>();
            if (Global.Global.IsAdministrator)
            {
                IList<UserItem> users = Access.Cache.Shared.UserDB.ReadAll();
                foreach (UserItem user in users)
                {
                    String nameString = user.Name;
                    this.m_chbSeries.Properties.Items.Add(user.Id, nameString, CheckState.Unchecked, true);
                    m_users.Add(user.Id, nameString);
                }
                this.m_chbSeries.Properties.SelectAllItemVisible = true;
                this.m_chbSeries.Properties.SelectAllItemCaption = "All Users";
                this.m_chbSeries.Visible = true;
                this.m_lblUsers.Visible = true;
            }
            else
            {
                this.m_chbSeries.Properties.Items.Add(Global.Global.LoginUserId, Global.Global.LoginUserName, CheckState.Checked, true);
                m_users.Add(Global.Global.LoginUserId, Global.Global.LoginUserName);
                this.m_chbSeries.Properties.SelectAllItemVisible = false;
                this.m_chbSeries.Visible = false;
                this.m_lblUsers.Visible = false;
            }

            // Five span options: the current quarter, the last 2 and 3 quarters, the current year
            // and the last 2 years. Each starts with an empty list that the loop below replaces.
            m_XAxisDates = new Dictionary<ShowXAxis<int, String>, IList<DateRange>>();
            m_XAxisDates.Add(new ShowXAxis<int, String>(1, "Quarter", "This Quarter"), new List<DateRange>());
            m_XAxisDates.Add(new ShowXAxis<int, String>(2, "Quarter", "Last 2 Quarters"), new List<DateRange>());
            m_XAxisDates.Add(new ShowXAxis<int, String>(3, "Quarter", "Last 3 Quarters"), new List<DateRange>());
            m_XAxisDates.Add(new ShowXAxis<int, String>(1, "Year", "This Year"), new List<DateRange>());
            m_XAxisDates.Add(new ShowXAxis<int, String>(2, "Year", "Last 2 Years"), new List<DateRange>());

            int count = m_XAxisDates.Keys.Count;
            var axises = m_XAxisDates.Keys.ToList();
            // Each option is added to the combo, and its Unit decides whether its Value counts
            // quarters or years when its ranges are built.
            for (int i = 0; i < count; i++)
            {
                var axis = axises[i];
                m_cboXAxis.Properties.Items.Add(axis);

                if (axis.Unit == "Quarter")
                    m_XAxisDates[axis] = CreateQuaterlyRanges(axis.Value);
                else if (axis.Unit == "Year")
                    m_XAxisDates[axis] = CreateYearlyRanges(axis.Value);
            }

            // Defaults to the first option in the combo; Load may replace it with a saved span.
            m_cboXAxis.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns four quarter ranges per year, oldest year first, ending with the current year.
        /// For example, numberOfYears 2 in 2024 gives 2023 Q1 to Q4, then 2024 Q1 to Q4: eight
        /// ranges. Zero or a negative count gives an empty list.
        /// </summary>
        IList<DateRange> CreateYearlyRanges(int numberOfYears)
        {
            IList<DateRange> ranges = new List<DateRange>();
            for (int i = numberOfYears - 1; i >= 0; i--)
            {
                DateTime year = new DateTime(DateTime.Now.Year - i, 1, 1);
                for (int j = 1; j < 5; j++)
                {
                    DateRange dateRange = CreateQuater(year.Year,j);
                    ranges.Add(dateRange);
                }
            }
            return ranges;
        }

        /// <summary>
        /// A range runs from the first day of the quarter to the first day of the next one and is
        /// labelled "year - Qn". For example, (2024, 4) gives 1 Oct 2024 to 1 Jan 2025, labelled
        /// "2024 - Q4". Any other quarter number gets Q1's dates but keeps its own number in the
        /// label.
        /// </summary>
        DateRange CreateQuater(int year, int quater)
        {
            DateRange result;
            DateTime startDate, endDate;
            switch (quater)
            {
                case 1:
                    startDate = new DateTime(year, 1, 1);
                    endDate = new DateTime(year, 4, 1);
                    break;
                case 2:
                    startDate = new DateTime(year, 4, 1);
                    endDate = new DateTime(year, 7, 1);
                    break;
                case 3:
                    startDate = new DateTime(year, 7, 1);
                    endDate = new DateTime(year, 10, 1);
                    break;
                case 4:
                    startDate = new DateTime(year, 10, 1);
                    endDate = new DateTime(year + 1, 1, 1);
                    break;
                default:
                    startDate = new DateTime(year, 1, 1);
                    endDate = new DateTime(year, 4, 1);
                    break;
            }

            result = new DateRange(startDate, endDate, String.Format("{0} - Q{1}", year,quater));
            return result;
        }

        /// <summary>
        /// Maps months 1–3, 4–6, 7–9 and 10–12 to quarters 1–4; the final fallback is never
        /// reached, since a DateTime month is always 1–12.
        /// </summary>
        int GetQuater(DateTime date)
        {
            if ((date.Month >= 1) && (date.Month <= 3))
                return 1;
            else if ((date.Month >= 4) && (date.Month <= 6))
                return 2;
            else if ((date.Month >= 7) && (date.Month <= 9))
                return 3;
            else if ((date.Month >= 10) && (date.Month <= 12))
                return 4;
            else return 1;
        }

        /// <summary>
        /// Returns the current quarter plus the one or two before it, oldest first, found by
        /// stepping back 3 and 6 months so that year boundaries carry over. For example, on 15 Feb
        /// 2024 with 3: six months back is Aug 2023 (2023 Q3), three back is Nov 2023 (2023 Q4),
        /// then 2024 Q1. Counts other than 1, 2 or 3 give an empty list.
        /// </summary>
        IList<DateRange> CreateQuaterlyRanges(int numberOfQuaters)
        {
            IList<DateRange> ranges = new List<DateRange>();
            if (numberOfQuaters == 1)
            {
                DateRange dateRange = CreateQuater(DateTime.Today.Year, GetQuater(DateTime.Today));
                ranges.Add(dateRange);
            }
            else if (numberOfQuaters == 2)
            {
                // Year and quarter both come from the date three months back, so in January this
                // yields the previous year's Q4.
                DateRange dateRange = CreateQuater(DateTime.Today.AddMonths(-3).Year, GetQuater(new DateTime(DateTime.Today.AddMonths(-3).Year, DateTime.Today.AddMonths(-3).Month, 1)));
                ranges.Add(dateRange);
                dateRange = CreateQuater(DateTime.Today.Year, GetQuater(DateTime.Today));
                ranges.Add(dateRange);
            }
            else if (numberOfQuaters == 3)
            {
                DateRange dateRange = CreateQuater(DateTime.Today.AddMonths(-6).Year, GetQuater(new DateTime(DateTime.Today.AddMonths(-6).Year, DateTime.Today.AddMonths(-6).Month, 1)));
                ranges.Add(dateRange);
                dateRange = CreateQuater(DateTime.Today.AddMonths(-3).Year, GetQuater(new DateTime(DateTime.Today.AddMonths(-3).Year, DateTime.Today.AddMonths(-3).Month, 1)));
                ranges.Add(dateRange);
                dateRange = CreateQuater(DateTime.Today.Year, GetQuater(DateTime.Today));
                ranges.Add(dateRange);
            }
            return ranges;
        }

        /// <summary>
        /// Gets the labels for the groups that need to be
        /// displayed.
        /// </summary>
        /// <returns>The labels for the groups to be shown.</returns>
        protected override IEnumerable<Guid> GetGroups()
        {
            // Collects the Guid values of the checked items in checklist order; with nothing
            // checked, the chart gets no groups.
            IList<Guid> users = new List<Guid>();
            for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
            {
                if (m_chbSeries.Properties.Items[i].CheckState == CheckState.Checked)
                    users.Add((Guid)m_chbSeries.Properties.Items[i].Value);
            }
            return users;
        }

        /// <summary>
        /// Gets the string label for a group specified.
        /// </summary>
        /// <param name="userId">The group to get the label for.</param>
        /// <returns>The label for the specified group.</returns>
        protected override String GetLabel(Guid userId)
        {
            // Looks the display name up in the shared user cache by id.
            return Access.Cache.Shared.UserDB.UserFromUserId(userId).Name;
        }

        /// <summary>
        /// Gets the data to display grouped by X axis label for
        /// a certain group.
        /// </summary>
        /// <param name="userId">The group that the data is for.</param>
        /// <returns>A mapping for x values to data to display for
        /// the specified group.</returns>
        protected override IDictionary<string, decimal> GetData(Guid userId)
        {
            // Returns an empty map when no span is selected or its range list is null; otherwise
            // the server's totals for this user over the span's quarters.
            IDictionary<String, decimal> res = new Dictionary<String, decimal>();
            ShowXAxis<int, String> axis = m_cboXAxis.SelectedItem as ShowXAxis<int, String>;
            if (axis == null)
                return res;
            if (m_XAxisDates[axis] == null)
                return res;
            res = ServerProvider.Server.OpportunityDB.LoadTotalSales(userId, m_XAxisDates[axis]);
            return res;
        }

        /// <summary>
        /// The lable for the x axis.
        /// </summary>
        protected override string XAxisLabel
        {
            get
            {
                // Both axis titles are empty, so no axis captions are drawn.
                return "";
            }
        }

        /// <summary>
        /// The label for the y axis.
        /// </summary>
        protected override string YAxisLabel
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// The title of the gadget.
        /// </summary>
        public override string Title
        {
            get
            {
                // The title is looked up by key through LanguageService, so it follows the current
                // language.
                return LanguageService.GetString("QuaterlySales.Gadget.Title");
            }
        }

        /// <summary>
        /// Disposes the designer container's components before the base class disposes the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
