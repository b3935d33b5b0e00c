/*
 * Draws a dashboard bar chart of total opportunity sales per user over week-, month- or year-based
 * spans. InitSelector builds the user checklist and the span combo, and each span maps to a
 * DateTimeInformation in m_xAxisMapping. When the control loads, a saved configuration restores
 * span and users before Populate and RefreshView draw the chart. GetGroups supplies the checked
 * user ids; GetData turns the selected span into date ranges and fetches one user's totals from
 * the server.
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
	/// The chart's series are user Guids, matching the values stored in the m_chbSeries items.
	/// </summary>
	[Module(
		"Task.ListPanel.Modules.TotalSalesGadget",
		AllowMultipleInstances = true,
		IsGadgetControl = true,
		GadgetImage = "PELDEBEX.Client.Icon.Icons.sales.ico",
		GadgetTitle = "Module.Dashboard.Sales.Total.Info.Caption",
		GadgetDescription = "Module.Dashboard.Sales.Total.Info.Text",
		ItemType = ItemType.Opportunity)]
	public class ctrlTotalSalesGadget : ctrlBarChartGadget<Guid, int, string>
	{
		/// <summary>
		/// Built in the constructor and used only by GetData to expand a DateTimeInformation into
		/// date ranges.
		/// </summary>
		private readonly IDateRangeCreateService m_dateRangeCreateService;

		/// <summary>
		/// Keyed by the very objects added to m_cboXAxis, so the combo's selected item can index it
		/// directly.
		/// </summary>
		private IDictionary<ShowXAxis<int, string>, DateTimeInformation> m_xAxisMapping;

		/// <summary>
		/// Id-to-name pairs for every user offered as a series.
		/// </summary>
		private IDictionary<Guid, string> m_mapUserLabel;

		private System.ComponentModel.IContainer components = null;

		#region Constructor 

		public ctrlTotalSalesGadget()
		{
			InitializeComponent();
			m_dateRangeCreateService = new DateRangeCreateService();
			// Hooks Load only; restoring and loading happen later, once the control loads.
			InitComponentEvents();
		}

		private void InitComponentEvents()
		{
			// Depends on InitSelector having filled m_cboXAxis and m_chbSeries before Load fires;
			// the async handler awaits Populate without blocking the UI thread.
			Load += async (c, e) =>
			{
				// Both the config and UsersValue must be present; otherwise any saved span is
				// ignored and every user is checked.
				if (m_config != null && m_config.UsersValue != null)
				{
					// Restore Span
					foreach (var item in m_cboXAxis.Properties.Items)
					{
						var dateRange = (ShowXAxis<int, string>)item;

						// The span is matched by label text; every entry's label is distinct
						// (only the units repeat), so a saved span comes back as itself.
						if (dateRange.Label.Equals(m_config.SpanValue))
						{
							m_cboXAxis.SelectedItem = dateRange;
							break;
						}
					}

					// Restore Users 
					if (PermissionDB.AllowRunAs())
					{
						// Saved ids are comma-separated and may carry spaces, e.g. "id1, id2";
						// Trim removes them before comparing with each item value's ToString.
						foreach (var itemValue in m_config.UsersValue.Split(','))
						{
							for (int i = 0; i < m_chbSeries.Properties.Items.Count; ++i)
							{
								// Every item with a matching value is checked; saved ids with no
								// item, such as disabled users, are skipped.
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
					// With no saved users, the chart starts with all offered users selected.
					for (int i = 0; i < m_chbSeries.Properties.Items.Count; ++i)
					{
						// Check every user at first 
						m_chbSeries.Properties.Items[i].CheckState = CheckState.Checked;
					}
				}

				// Awaited only after restoring, so the first chart uses the restored span and
				// users.
				var (groups, data) = await Populate();

				RefreshView(groups, data);
			};
		}

		#endregion

		#region  Implement IGadget 

		protected override void InitSelector()
		{
			// Replaced on each call, so Add cannot hit a duplicate id left over from an earlier
			// call.
			m_mapUserLabel = new Dictionary<Guid, string>();

			// Prepare Available Users 
			if (PermissionDB.AllowRunAs())
			{
				// Only enabled users are offered.
				var users =
					from user in UserDB.ReadAll()
					where user.IsEnabled
					select user;

				foreach (var item in users)
				{
					string name = item.Name;

					// Added unchecked; the Load handler checks either the saved users or all of
					// them.
					m_chbSeries.Properties.Items.Add(item.Id, name, CheckState.Unchecked, true);

					m_mapUserLabel.Add(item.Id, name);
				}

				m_chbSeries.Properties.SelectAllItemVisible = true;
				// The select-all caption is localized through LanguageService.
				m_chbSeries.Properties.SelectAllItemCaption = LanguageService.GetString("ALL_USERS");

				m_chbSeries.Visible = true;
				m_lblUsers.Visible = true;
			}
			else
			{
				// Without run-as, the login user is the single, pre-checked series, and the
				// checklist and label are hidden.
				m_chbSeries.Properties.Items.Add(Global.Global.LoginUserId, Global.Global.LoginUserName, CheckState.Checked, true);

				m_mapUserLabel.Add(Global.Global.LoginUserId, Global.Global.LoginUserName);

				m_chbSeries.Properties.SelectAllItemVisible = false;
				m_chbSeries.Visible = false;
				m_lblUsers.Visible = false;
			}

			// Map X-Axis Values and Entrys 
			m_xAxisMapping = new Dictionary<ShowXAxis<int, string>, DateTimeInformation>();

			// Each span is keyed by a number and two localized strings and maps to the
			// DateTimeInformation that GetDataRange expands.
			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					1,
					LanguageService.GetString("ThisWeek"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.ThisWeek")),
				DateTimeInformation.ThisWeek);

			
			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					2,
					LanguageService.GetString("ThisWeek"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.LastTwoWeeks")),
				DateTimeInformation.LastTwoWeeks);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					1,
					LanguageService.GetString("ThisMonth"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.ThisMonth")),
				DateTimeInformation.ThisMonth);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					3,
					LanguageService.GetString("ThisMonth"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.LastThreeMonths")),
				DateTimeInformation.LastThreeMonths);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					1,
					LanguageService.GetString("ThisYear"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.ThisYear")),
				DateTimeInformation.ThisYear);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					1,
					LanguageService.GetString("ThisYear"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.LastYear")),
				DateTimeInformation.LastYear);

			m_xAxisMapping.Add(
				new ShowXAxis<int, string>(
					2,
					LanguageService.GetString("ThisYear"),
					LanguageService.GetString("Gadget.Dashboard.Sales.Span.LastTwoYear")),
				DateTimeInformation.LastTwoYears);

			// Set X-Axis 
			var itemCount = m_xAxisMapping.Keys.Count;

			// Every key object is added to the combo, so each selectable item is a valid key for
			// m_xAxisMapping in GetData.
			var spans = m_xAxisMapping.Keys.ToList();

			for (int i = 0; i < itemCount; ++i)
			{
				var span = spans[i];

				m_cboXAxis.Properties.Items.Add(span);
			}

			// The first span is the default until Load restores a saved one.
			m_cboXAxis.SelectedIndex = 0;
		}

		#endregion

		#region  Polymophic 

		protected override IEnumerable<Guid> GetGroups()
		{
			IList<Guid> ret = new List<Guid>();

			// Returns the ids of the checked items only; an empty list if none are checked.
			for (int i = 0; i < m_chbSeries.Properties.Items.Count; ++i)
			{
				if (m_chbSeries.Properties.Items[i].CheckState == CheckState.Checked)
				{
					// Every item was added with a Guid value, so this cast holds.
					ret.Add((Guid)m_chbSeries.Properties.Items[i].Value);
				}
			}

			return ret;
		}

		protected override string GetLabel(Guid userId)
		{
			// Looks the name up in UserDB on each call rather than using m_mapUserLabel.
			return UserDB.UserFromUserId(userId).Name;
		}

		protected override IDictionary<string, decimal> GetData(Guid userId)
		{
			// Empty Return
			IDictionary<string, decimal> ret = new Dictionary<string, decimal>();

			// Null when nothing is selected; otherwise an exact key of m_xAxisMapping, which the
			// lookup below relies on.
			var currentValue = m_cboXAxis.SelectedItem as ShowXAxis<int, string>;

			if (currentValue == null)
			{
				// Returns an empty result without calling the server.
				return ret;
			}

			// Calculate Interval 
			var mappedValue = m_xAxisMapping[currentValue];

			// Turns the chosen span into date ranges; the server then returns one user's totals
			// keyed by string.
			var allRanges = m_dateRangeCreateService.GetDataRange(mappedValue);

			// Load From Server 
			ret = ServerProvider.Server.OpportunityDB.LoadTotalSales(userId, allRanges);

			return ret;
		}

		protected override string XAxisLabel
		{
			// No X-axis caption is shown.
			get { return string.Empty; }
		}

		protected override string YAxisLabel
		{
			get
			{
				// The Y-axis caption is the localized "Currency" text.
				return LanguageService.GetString("Currency");
			}
		}

		#endregion

		#region  Component Designer generated code 

		/// <summary>
		/// Disposes the designer container, then lets the base control dispose itself.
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
