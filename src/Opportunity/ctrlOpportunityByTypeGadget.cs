/*
 * Charts opportunity totals per opportunity type for the chosen period and users. GetData reads
 * the selected period from m_cboXAxis and the checked user ids from m_chbSeries, then resolves the
 * period through m_XAxisDates and the date range service into one combined DateRange. The server
 * then returns totals keyed by type. An empty dictionary comes back when no period is selected or
 * the combined range is null.
 */
using DevExpress.XtraCharts;
using System;
using System.Collections.Generic;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.Client.Dashboard.Gadget.Opportunity
{
    [Module("Task.ListPanel.Modules.TotalOppsByTypeGadget",
        AllowMultipleInstances = true,
        IsGadgetControl = true,
        GadgetImage = "PELDEBEX.Client.Icon.Icons.opportunity.ico",
        GadgetTitle = "Module.Dashboard.Opportunity.ByType.Info.Caption",
        GadgetDescription = "Module.Dashboard.Opportunity.ByType.Info.Text",
        ItemType = ItemType.Opportunity
    )]
    public partial class ctrlOpportunityByTypeGadget: ctrlSalesByTypeGadget
    {
        /// <summary>
        /// Khoi tao lich
        /// </summary>
        private readonly IDateRangeCreateService m_oDateRangeSvc;

        public ctrlOpportunityByTypeGadget()
        {
            InitializeComponent();
            // The date range service is set here, so GetData can resolve periods once the control
            // is built.
            m_oDateRangeSvc = new DateRangeCreateService();
        }

        /// <summary>
        /// Lay bieu do.
        /// </summary>
        protected override IDictionary<string, decimal> GetData()
        {
            IDictionary<string, decimal> dicModel = new Dictionary<string, decimal>();

            ShowXAxis<int, string> xAxis = m_cboXAxis.SelectedItem as ShowXAxis<int, string>;

            if (xAxis == null)
            {
                return dicModel;
            }

            IList<Guid> lstCheck = new List<Guid>();
            for (int i = 0; i < m_chbSeries.Properties.Items.Count; i++)
            {
                if (m_chbSeries.Properties.Items[i].CheckState == System.Windows.Forms.CheckState.Checked)
                {
                    lstCheck.Add((Guid)(m_chbSeries.Properties.Items[i].Value));
                }
            }

            // The selected item is expected to be one of the m_XAxisDates keys; an item not in the
            // map would make the indexer throw KeyNotFoundException.
            IList<DateRange> oDates = m_oDateRangeSvc.GetDataRange(m_XAxisDates[xAxis]);

            DateRange oCombineCycle = m_oDateRangeSvc.Combine(oDates);

            // Get biểu đồ
            if (oCombineCycle == null)
            {
                return dicModel;
            }
            dicModel = ServerProvider.Server.OpportunityDB.LoadTotalOpportunitiesByType(lstCheck, oCombineCycle);

            return dicModel;

        }
    }
}
