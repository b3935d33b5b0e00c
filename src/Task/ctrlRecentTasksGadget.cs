/*
 * Supplies the generic list gadget with the latest tasks from the server. It also provides a
 * display title for each task and a click action that opens the task in the edit-task module.
 */
using System.Data.SqlTypes;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Language;
using ServerProvider = PELDEBEX.Client.Access.Proxy.ServerProvider;

namespace PELDEBEX.Client.Dashboard.Gadget.Task;

[Module("Task.ListPanel.Modules.TaskRecentGadget", AllowMultipleInstances = true, IsGadgetControl = true,
	GadgetImage = "PELDEBEX.Client.Icon.Icons.task32.png", GadgetTitle = "Module.Dashboard.Task.Recent.Info.Caption",
	GadgetDescription = "Module.Dashboard.Task.Recent.Info.Text", ItemType = ServerCluster.Object.ItemType.Task)]
public class ctrlRecentTasksGadget : ctrlListGadget<ServerCluster.Module.TaskListView, int>
{
	private System.ComponentModel.IContainer components;

	public ctrlRecentTasksGadget()
	{
		InitializeComponent();
	}

	protected override string ItemPluralName => ItemName.TaskPlural;

	protected override string GetItemTitle(ServerCluster.Module.TaskListView item)
	{
		// A due date above the SqlDateTime minimum counts as set, and the minimum itself means no
		// due date, so only the subject is shown; stored times are converted to local time before
		// they are formatted.
		return item.EndDate > SqlDateTime.MinValue.Value
			? item.Subject + " " + LanguageService.GetString("Global.Label.Due") + " " + item.EndDate.ToLocalTime().ToShortDateString() + " " + item.EndDate.ToLocalTime().ToShortTimeString()
			: item.Subject;
	}

	protected override void ClickItem(ServerCluster.Module.TaskListView item)
	{
		// Reuses the edit-task module's primary instance when one exists and creates one
		// otherwise, then passes the task id to it through the id parameter action.
		var module = ModuleInfoCollection.InstanceOf()[Global.Global.EditTaskModuleName].PrimaryModule ?? ModuleInfoCollection.InstanceOf()[Global.Global.EditTaskModuleName].CreateModule(true);
		var args = new IdEventArgs(item.Id);
		module.PerformAction(Global.Global.IdParameter, this, args);
	}

	protected override IList<ServerCluster.Module.TaskListView> GetItemList(int number)
	{
		// Asks the server for the latest number tasks and returns the Data list carried by its
		// response.
		return ServerProvider.Server.TaskDB.LoadAllTopLatest(number).Data;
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
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	}
}
