/*
 * Draws a dashboard bar chart of total opportunity sales per user over quarter-based or year-based
 * spans. InitSelector fills the user checklist and the span combo, and each span maps to a
 * DateTimeInformation through m_xAxisMapping. On Load, a saved configuration restores the span and
 * the checked users, then Populate and RefreshView draw the chart. GetGroups supplies the checked
 * user ids, and GetData loads one user's totals from the server for the selected span.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;

#endregion

namespace PELDEBEX.Client.Dashboard.Gadget.Opportunity
{
	/// <summary>
	/// Series are keyed by user Guid, the same values held by the m_chbSeries items.
	/// </summary>
	[Module(
		"Task.ListPanel.Modules.TotalSalesByQuarterGadget",
		AllowMultipleInstances = true,
		IsGadgetControl = true,
		GadgetImage = "PELDEBEX.Client.Icon.Icons.sales.ico",
		GadgetTitle = "Module.Dashboard.Sales.ByQuarter.Info.Caption",
		GadgetDescription = "Module.Dashboard.Sales.ByQuarter.Info.Text",
		ItemType = ItemType.Opportunity)]
	public class ctrlTotalSalesByQuarterGadget : ctrlBarChartGadget<Guid, int, string>
	{
		/// <summary>
		/// Created once in the constructor; expands the DateTimeInformation picked through
		/// m_xAxisMapping into the DateRange list sent to the server.
		/// </summary>
		private readonly IDateRangeCreateService m_dateRangeCreateService;

		/// <summary>
		/// Its keys are the same objects placed into m_cboXAxis, so GetData can look up the
		/// selected item directly; rebuilt on each InitSelector call.
		/// </summary>
		private IDictionary<ShowXAxis<int, string>, DateTimeInformation> m_xAxisMapping;

		/// <summary>
		/// Holds id and name for every user offered in the checklist.
		/// </summary>
		private IDictionary<Guid, String> m_mapUserLabel;

		private System.ComponentModel.IContainer components = null;

		#region  Constructor 

		public ctrlTotalSalesByQuarterGadget()
		{
			InitializeComponent();
			m_dateRangeCreateService = new DateRangeCreateService();
			// Only subscribes to Load, so nothing is restored or fetched from the server until the
			// control loads.
			InitComponentEvents();
		}

		private void InitComponentEvents()
        {
            Load += async (c, e) =>
			{
				// A saved configuration counts only when UsersValue is set; if UsersValue is null,
				// a saved SpanValue is ignored and every user is checked instead.
				if (m_config?.UsersValue != null)
				{
					// Restore Span
					foreach (var item in m_cboXAxis.Properties.Items)
					{
						var dateRange = (ShowXAxis<int, string>) item;

						// Exact match on the label text; if nothing matches, the first span set by
						// InitSelector stays selected.
						if (dateRange.Label.Equals(m_config.SpanValue))
						{
							m_cboXAxis.SelectedItem = dateRange;
							break;
						}
					}

					// Restore Users 
					if (PermissionDB.AllowRunAs())
					{
						// UsersValue holds comma-separated ids, e.g. "id1, id2" splits into "id1"
						// and " id2", and Trim lets the second match an item value's ToString
						// text.
						foreach (var itemValue in m_config.UsersValue.Split(','))
						{
							for (int i = 0;  i < m_chbSeries.Properties.Items.Count; ++i)
							{
								// There is no break, so every matching item is checked; saved ids
								// with no item, such as disabled users, are ignored.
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
					for (int i = 0; i < m_chbSeries.Properties.Items.Count; ++i)
					{
						// Check every user at first 
						m_chbSeries.Properties.Items[i].CheckState = CheckState.Checked;
					}
				}

				// Runs only after span and users are restored, so the first chart reflects the
				// saved selection.
				var (groups, data) = await Populate();

				RefreshView(groups, data);
			};
		}

        #endregion

        #region  Implement IGadget 

        /// <summary>
        /// Build Control Content
        /// </summary>
        protected override void InitSelector()
		{
			// A fresh map on each call, so repeated Add calls for the same id cannot throw here.
			m_mapUserLabel = new Dictionary<Guid, string>();

			// Prepare Available Users 
			if (PermissionDB.AllowRunAs())
			{
				// Disabled users are left out, so they can be neither chosen nor restored.
				var users =
					from user in UserDB.ReadAll()
					where user.IsEnabled
					select user;

				foreach (var item in users)
				{
					string name = item.Name;

					// Added unchecked; the Load handler decides which users start checked.
					m_chbSeries.Properties.Items.Add(item.Id, name, CheckState.Unchecked, true);

					m_mapUserLabel.Add(item.Id, name);
				}

				m_chbSeries.Properties.SelectAllItemVisible = true;
				m_chbSeries.Properties.SelectAllItemCaption = "ALL_USERS";

				m_chbSeries.Visible = true;
				m_lblUsers.Visible = true;
			}
			else
			{
				// Without run-as, the login user is the only series, already checked, and the
				// hidden checklist keeps it that way.
				m_chbSeries.Properties.Items.Add(Global.Global.LoginUserId, Global.Global.LoginUserName, CheckState.Checked, true);

				m_mapUserLabel.Add(Global.Global.LoginUserId, Global.Global.LoginUserName);

				m_chbSeries.Properties.SelectAllItemVisible = false;
				m_chbSeries.Visible = false;
				m_lblUsers.Visible = false;
			}

			// Map X-Axis Values and Entrys 
			m_xAxisMapping = new Dictionary<ShowXAxis<int, string>, DateTimeInformation>();

			// Each entry pairs a number and two localized strings with the DateTimeInformation
			// that GetDataRange expands.
			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					1, 
					LanguageService.GetString("ThisQuarter"),
					LanguageService.GetString("Gadget.Dashboard.Sales.SpanByQuarter.ThisQuarter")), 
				DateTimeInformation.ThisQuarter);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					2,
					LanguageService.GetString("ThisQuarter"),
					LanguageService.GetString("Gadget.Dashboard.Sales.SpanByQuarter.LastTwoQuarters")),
				DateTimeInformation.LastTwoQuarter);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					3,
					LanguageService.GetString("ThisQuarter"),
					LanguageService.GetString("Gadget.Dashboard.Sales.SpanByQuarter.LastThreeQuarters")), 
				DateTimeInformation.LastThreeQuarter);

			// This entry shares the unit "ThisYear" with the next one; their labels differ, so
			// restoring by label selects this entry itself.
			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					1, 
					LanguageService.GetString("ThisYear"), 
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.LastYear")), 
				DateTimeInformation.LastYearQuarter);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					2,
					LanguageService.GetString("ThisYear"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.LastTwoYear")),
				DateTimeInformation.LastTwoYearQuarter);

			// Set X-Axis 
			var itemCount = m_xAxisMapping.Keys.Count;

			var spans = m_xAxisMapping.Keys.ToList();

			for (int i = 0; i < itemCount; ++i)
			{
				var span = spans[i];

				// The combo holds the dictionary's key objects themselves, which keeps the lookup
				// in GetData valid.
				m_cboXAxis.Properties.Items.Add(span);
			}

			// Defaults to the first span; the Load handler may replace it with the saved one.
			m_cboXAxis.SelectedIndex = 0;
		}

		#endregion

		#region  Template Methods 

		protected override IEnumerable<Guid> GetGroups()
		{
			IList<Guid> ret = new List<Guid>();

			// Collects the Guid of each checked item; with nothing checked the result is empty.
			for (int i = 0; i < m_chbSeries.Properties.Items.Count; ++i)
			{
				if (m_chbSeries.Properties.Items[i].CheckState == CheckState.Checked)
				{
					ret.Add((Guid)m_chbSeries.Properties.Items[i].Value);
				}
			}

			return ret;
		}

		protected override string GetLabel(Guid userId)
		{
			// Reads the name from UserDB on each call, not from m_mapUserLabel.
			return UserDB.UserFromUserId(userId).Name;
		}

		protected override IDictionary<string, decimal> GetData(Guid userId)
		{
			// Empty Return
			IDictionary<string, decimal> ret = new Dictionary<string, decimal>();

			// The selected item is one of m_xAxisMapping's own keys, so the lookup below finds it;
			// as yields null when nothing is selected.
			var currentValue = m_cboXAxis.SelectedItem as ShowXAxis<int, string>;

			if (currentValue == null)
			{
				// With no span selected, the user gets an empty result and no server call is made.
				return ret;
			}

			// Calculate Interval 
			var mappedValue = m_xAxisMapping[currentValue];

			// The span becomes a list of date ranges; the server returns totals keyed by string
			// for those ranges.
			IList<DateRange> allRanges = m_dateRangeCreateService.GetDataRange(mappedValue);

			// Load From Server 
			ret = ServerProvider.Server.OpportunityDB.LoadTotalSales(userId, allRanges);

			return ret;
		}

		protected override string XAxisLabel
		{
			// Both axis captions are blank for this gadget.
			get { return string.Empty; }
		}

		protected override string YAxisLabel
		{
			get { return string.Empty; }
		}

		#endregion

		#region  Component Designer generated code 

		/// <summary>
		/// Disposes the designer container before handing off to the base control.
		/// </summary>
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
			components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

		#endregion
	}
}
