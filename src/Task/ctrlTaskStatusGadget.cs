/*
 * Fills a pie chart with the task status report of one user. SetCombo loads enabled users, sorted
 * by name, into the selector and preselects the logged-in user. GetSelected returns the chosen
 * user, or the logged-in user when nothing is chosen, and GetData loads the report for that id.
 * Load failures are logged rather than thrown.
 */
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.Client.Dashboard.Gadget.Task;

[Module("Task.ListPanel.Modules.TaskStatusGadget", AllowMultipleInstances = true, IsGadgetControl = true,
	GadgetImage = "PELDEBEX.Client.Icon.Icons.task32.png", GadgetTitle = "Module.Dashboard.Task.Status.Info.Caption",
	GadgetDescription = "Module.Dashboard.Task.Status.Info.Text", ItemType = ServerCluster.Object.ItemType.Task)]
public class ctrlTaskStatusGadget : ctrlPieChartGadgetConfig
{
	private static readonly Microsoft.Extensions.Logging.ILogger s_logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType)!;

	private System.ComponentModel.IContainer components;

	public ctrlTaskStatusGadget()
	{
		InitializeComponent();
	}

	protected override IDictionary<string, int> GetData()
	{
		try
		{
			var id = GetSelected().Id;

			return ServerProvider.Server.TaskDB.GetTaskStatusReport(id);
		}
		catch (Exception ex)
		{
			s_logger.LogError(ex, "Load task status report fail");

			// Returns an empty report so the exception goes no further than this log entry.
			return new Dictionary<string, int>();
		}
	}

	protected override void SetCombo()
	{
		try
		{
			var users = UserDB.ReadAll().Where(e => e.IsEnabled).OrderBy(userItem => userItem.Name);

			foreach (var entityItem in users)
			{
				var index = m_cboShow.Properties.Items.Add(entityItem);

				if (entityItem.Id == Global.Global.LoginUserId)
				{
					// Preselects inside the loop because the item's index is known only once it
					// has been added.
					m_cboShow.SelectedIndex = index;
				}
			}
		}
		catch (Exception ex)
		{
			s_logger.LogError(ex, "Set combo with data fail");
		}
	}

	protected override IEntityItem GetSelected()
	{
		if (m_cboShow.SelectedItem is not null)
		{
			return (IEntityItem)m_cboShow.SelectedItem;
		}

		// Falls back to a user built from the login id alone, so GetData still has an id before
		// the selector has an item.
		return new UserItem(Global.Global.LoginUserId);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		((System.ComponentModel.ISupportInitialize)m_chartPie).BeginInit();
		SuspendLayout();
		m_chartPie.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Name = "ctrlTaskStatusGadget";
		Size = new System.Drawing.Size(334, 300);
		((System.ComponentModel.ISupportInitialize)m_chartPie).EndInit();
		ResumeLayout(false);
	}
}
