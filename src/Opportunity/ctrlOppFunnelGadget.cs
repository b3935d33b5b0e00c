/*
 * Charts opportunity totals per sales stage as a funnel, for a chosen period and a chosen set of
 * users. InitSelector fills the user checklist, the period combo box and the m_dicUser and
 * m_XAxisDates maps. On Load, a saved configuration restores the period and the checked users,
 * then the awaited result of Populate goes to RefreshView. GetGroups and GetData both read the
 * checked users. GetData also turns the selected period into one date range for the server query,
 * and SetPointOptions builds the funnel label text with the default currency code.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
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
    [Module("Task.ListPanel.Modules.OppFunnelGadget",
        AllowMultipleInstances = true,
        IsGadgetControl = true,
        GadgetImage = "PELDEBEX.Client.Icon.Icons.opportunity.ico",
        GadgetTitle = "Module.Dashboard.Opportunity.Pipeline.Info.Caption",
        GadgetDescription = "Module.Dashboard.Opportunity.Pipeline.Info.Text",
        ItemType = ItemType.Opportunity
        )]
    public partial class ctrlOppFunnelGadget: ctrlFunnelChartGadget<Guid, int, string>
    {
        /// <summary>
        /// Khoi tao lich
        /// </summary>
        private readonly IDateRangeCreateService m_oDateRangeSvc;

        /// <summary>
        /// Khoang thoi gian theo lua chon truc X
        /// </summary>
        private IDictionary<ShowXAxis<int, string>, DateTimeInformation> m_XAxisDates;

        /// <summary>
        /// Thong tin ten user
        /// </summary>
        private IDictionary<Guid, string> m_dicUser;

        public ctrlOppFunnelGadget()
        {
            InitializeComponent();
            // The date range service is set in the constructor, so it exists before any later call
            // to GetData reads it.
            m_oDateRangeSvc = new DateRangeCreateService();
            // Only the Load handler is registered here; no data is read until the control loads.
            SubscribeEvent();
        }

        /// <summary>
        /// Subscribe event.
        /// </summary>
        private void SubscribeEvent()
        {
            Load += async (c, e) =>
            {
                // The check-state handler is detached while saved selections are restored, so
                // checking items one by one does not invoke m_chbUsers_EditValueChanged. It is
                // re-attached only after the first RefreshView.
                m_chbSeries.EditValueChanged -= m_chbUsers_EditValueChanged;

                // Saved settings apply only when both the config and its UsersValue exist. A
                // config with a null UsersValue falls to the else branch, which checks every user.
                if (m_config != null && m_config.UsersValue != null)
                {
                    // The saved period is matched by Label against SpanValue and the first match
                    // wins. If none matches, the first item selected by InitSelector stays
                    // selected.
                    foreach (ShowXAxis<int, string> item in m_cboXAxis.Properties.Items)
                    {
                        if (item.Label.Equals(m_config.SpanValue))
                        {
                            m_cboXAxis.SelectedItem = item;
                            break;
                        }
                    }

                    // Without run-as permission the list holds only the login user, already
                    // checked by InitSelector, so saved user ids are not applied.
                    if (PermissionDB.AllowRunAs())
                    {
                        // UsersValue is a comma-separated list of ids compared with each item's
                        // Value as a string after trimming. For example, "a, b" checks items whose
                        // values print as "a" and "b". Ids with no matching item change nothing,
                        // and users not listed stay Unchecked as InitSelector added them.
                        string[] arrUsers = m_config.UsersValue.Split(',');
                        foreach (string itemValue in arrUsers)
                        {
                            for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
                            {
                                if (m_chbSeries.Properties.Items[i].Value.ToString().Equals(itemValue.Trim()))
                                {
                                    m_chbSeries.Properties.Items[i].CheckState = CheckState.Checked;
                                }
                            }
                        }
                    }
                }
                else
                {
                        // With no saved users, every listed user is checked, so the first chart
                        // covers all of them.
                        for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
                        {
                            m_chbSeries.Properties.Items[i].CheckState = CheckState.Checked;
                        }
                }

                var data = await Populate();

                RefreshView(data);

                m_chbSeries.EditValueChanged += m_chbUsers_EditValueChanged;
            };
        }

        /// <summary>
        /// Tao phan tu cho cbo
        /// </summary>
        protected override void InitSelector()
        {
            // m_dicUser maps user id to display name for the same users placed in the checklist.
            // Dictionary.Add throws if one id appears twice.
            m_dicUser = new Dictionary<Guid, string>();

            if (PermissionDB.AllowRunAs())
            {
                // Only enabled users are listed, each added Unchecked; the Load handler decides
                // which of them become checked.
                IEnumerable<UserItem> UserItems = UserDB
                                                    .ReadAll()
                                                    .Where(e => e.IsEnabled);
                foreach (UserItem item in UserItems)
                {
                    string strUserName = item.Name;
                    m_chbSeries.Properties.Items.Add(item.Id, strUserName, CheckState.Unchecked);
                    m_dicUser.Add(item.Id, strUserName);
                }
                m_chbSeries.Properties.SelectAllItemVisible = true;
                m_chbSeries.Properties.SelectAllItemCaption = LanguageService.GetString("Gadget_SelectAll");
                m_chbSeries.Visible = true;
                m_lblUsers.Visible = true;
            }
            else
            {
                // The single entry is added Checked and the checklist and its label are hidden, so
                // GetGroups and GetData always see exactly this user.
                m_chbSeries.Properties.Items.Add(Global.Global.LoginUserId, Global.Global.LoginUserName, CheckState.Checked);
                m_dicUser.Add(Global.Global.LoginUserId, Global.Global.LoginUserName);
                m_chbSeries.Properties.SelectAllItemVisible = false;
                m_chbSeries.Visible = false;
                m_lblUsers.Visible = false;
            }

            // Each period option is a ShowXAxis key mapped to a DateTimeInformation value, which
            // GetData resolves into date ranges through the date range service.
            m_XAxisDates = new Dictionary<ShowXAxis<int, string>, DateTimeInformation>();
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString("Gadget_AllDates"), LanguageService.GetString("Gadget_OppTotal")), DateTimeInformation.AllDates);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString("Task_DateRanges_Weekly"), LanguageService.GetString("Gadget_ThisWeek")), DateTimeInformation.ThisWeek);
            m_XAxisDates.Add(new ShowXAxis<int, string>(2, LanguageService.GetString("Task_DateRanges_Weekly"), LanguageService.GetString("Gadget_LastTwoWeeks")), DateTimeInformation.LastTwoWeeks);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString("Gadget_Months"), LanguageService.GetString("Gadget_ThisMonth")), DateTimeInformation.ThisMonth);
            m_XAxisDates.Add(new ShowXAxis<int, string>(3, LanguageService.GetString("Gadget_Months"), LanguageService.GetString("Gadget_LastDay_3M")), DateTimeInformation.LastThreeMonths);
            m_XAxisDates.Add(new ShowXAxis<int, string>(6, LanguageService.GetString("Gadget_Months"), LanguageService.GetString("Gadget_LastDay_6M")), DateTimeInformation.LastSixMonths);
            m_XAxisDates.Add(new ShowXAxis<int, string>(9, LanguageService.GetString("Gadget_Months"), LanguageService.GetString("Gadget_LastDay_9M")), DateTimeInformation.LastNineMonths);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString("Task_DateRanges_Yearly"), LanguageService.GetString("Gadget_ThisYear")), DateTimeInformation.ThisYear);
            m_XAxisDates.Add(new ShowXAxis<int, string>(1, LanguageService.GetString("Task_DateRanges_Yearly"), LanguageService.GetString("Gadget_LastYear")), DateTimeInformation.LastYear);
            m_XAxisDates.Add(new ShowXAxis<int, string>(2, LanguageService.GetString("Task_DateRanges_Yearly"), LanguageService.GetString("Gadget_LastTwoYear")), DateTimeInformation.LastTwoYears);

            int nCount = m_XAxisDates.Keys.Count;
            var cData = m_XAxisDates.Keys.ToList();

            for (int i = 0; i < nCount; i++)
            {
                ShowXAxis<int, string> item = cData[i];
                m_cboXAxis.Properties.Items.Add(item);
            }
            // The first listed option is the default period until the Load handler applies a saved
            // SpanValue.
            m_cboXAxis.SelectedIndex = 0;
        }

        /// <summary>
        /// Lay du lieu nhom
        /// </summary>
        protected override IEnumerable<Guid> GetGroups()
        {
            // Collects the Guid values of checked users. With three listed users of which two are
            // checked, two ids are returned in list order.
            IList<Guid> lstGroup = new List<Guid>();

            for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
            {
                if (m_chbSeries.Properties.Items[i].CheckState == CheckState.Checked)
                {
                    // The cast holds because InitSelector adds every item with a Guid value.
                    lstGroup.Add((Guid)m_chbSeries.Properties.Items[i].Value);
                }
            }

            return lstGroup;
        }

        /// <summary>
        /// Thiet lap option cho point
        /// </summary>
        protected override void SetPointOptions(Series series)
        {
            // The default currency list is loaded on every call, and First throws
            // InvalidOperationException if no currency has IsDefault set.
            string strCurrencyDefault = ServerProvider.Server.CurrencyDB.LoadAll().First(c => c.IsDefault).Code;
            // With argument "Won", value 1234.6 and default code "USD", the pattern renders "Won:
            // 1,235 USD" under an en-US culture, because N0 rounds to a whole number.
            FunnelPointOptions pointOptions = new FunnelPointOptions
            {
                PointView = PointView.ArgumentAndValues,
                Pattern = "{A}: {V:N0} " + strCurrencyDefault
            };

            pointOptions.PercentOptions.ValueAsPercent = false;
            pointOptions.ValueNumericOptions.Format = NumericFormat.Number;
            pointOptions.ValueNumericOptions.Precision = 0;
            // Only the pattern is applied to the series label, so it carries that value format
            // (N0): the label reads as the argument, the amount and the default currency code.
            series.Label.TextPattern = pointOptions.Pattern;   
        }

        /// <summary>
        /// Lay bieu do.
        /// </summary>
        protected override IDictionary<string, decimal> GetData()
        {
            IDictionary<string, decimal> dicModel = new Dictionary<string, decimal>();

            // With no period selected, an empty dictionary is returned and the server is not
            // called.
            ShowXAxis<int, string> xAxis = m_cboXAxis.SelectedItem as ShowXAxis<int, string>;

            if (xAxis == null)
            {
                return dicModel;
            }

            // Builds the same checked-user list as GetGroups. If no user is checked, the empty
            // list is still sent to the server.
            IList<Guid> lstCheck = new List<Guid>();
            for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
            {
                if (m_chbSeries.Properties.Items[i].CheckState == CheckState.Checked)
                {
                    lstCheck.Add((Guid)(m_chbSeries.Properties.Items[i].Value));
                }
            }

            // The indexer cannot miss here, because every combo item comes from the m_XAxisDates
            // keys added in InitSelector.
            IList<DateRange> oDates = m_oDateRangeSvc.GetDataRange(m_XAxisDates[xAxis]);

            // Combine reduces the period's date ranges to one DateRange; a null result returns the
            // empty dictionary without a server call.
            DateRange oCombineCycle = m_oDateRangeSvc.Combine(oDates);

            // Get biểu đồ
            if (oCombineCycle == null)
            {
                return dicModel;
            }
            // The server result, keyed by stage name as a string with the total as a decimal,
            // replaces the empty dictionary and becomes the funnel data.
            dicModel = ServerProvider.Server.OpportunityDB.LoadTotalOpportunitiesByStage(lstCheck, oCombineCycle);

            return dicModel;
        }

        /// <summary>
        /// Chu thich truc X
        /// </summary>
        protected override string XAxisLabel
        {
            // Both axis captions are empty strings.
            get { return ""; }
        }

        protected override string YAxisLabel
        {
            get { return ""; }
        }
    }
}
