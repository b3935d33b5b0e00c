/*
 * Pie chart gadget that shows how many bulk email items are in each status, either across all bulk
 * emails or for one picked in a filter combo. OnPopulate rebuilds the combo from the server with
 * an "all" entry at index 0 and then restores the earlier selection by ID. GetData reads that
 * selection, fetches the status summary and relabels each status with its localized text.
 * m_FiltersPopulated stops OnPopulate from running again while it is already in progress.
 */
#region

using System.Collections.Generic;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Language;

#endregion

namespace PELDEBEX.Client.Dashboard.Gadget.Email;

[Module("Email.LogPanel.Modules.BulkEmailStatusGadget",
    AllowMultipleInstances = true,
    IsGadgetControl = true,
    GadgetImage = "PELDEBEX.Client.Icon.Icons.bulk_email.ico",
    GadgetTitle = "Module.Dashboard.Email.BulkStatus.Info.Caption",
    GadgetDescription = "Module.Dashboard.Email.BulkStatus.Info.Text")]
public partial class ctrlBulkEmailStatusGadget : ctrlPieChartGadget
{
    /// <summary>
    /// Set to true on entry to OnPopulate; the early return, the catch and the normal end each set
    /// it back to false.
    /// </summary>
    private bool m_FiltersPopulated;

    public ctrlBulkEmailStatusGadget()
    {
        InitializeComponent();
    }

    protected override void InitSelector()
    {
        m_lblShow.Text = LanguageService.GetString("Module.Dashboard.Email.BulkStatus.Show");
    }

    protected override IDictionary<string, double> GetData()
    {
        IDictionary<string, double> statusDict;

        // Index 0 is the Guid.Empty "all bulk emails" entry that OnPopulate adds right after
        // clearing, so it maps to the unfiltered summary.
        if (Filter.SelectedIndex == 0)
            statusDict = ServerProvider.Server.BulkEmailItemDB.GetBulkEmailStatusSummary();
        else
        {
            var bulkEmailId = ((FilterItem)Filter.SelectedItem).ID;
            statusDict = ServerProvider.Server.BulkEmailItemDB.GetBulkEmailStatusSummary(bulkEmailId);
        }

        var retDict = new Dictionary<string, double>();
        // Each server status S is looked up as "Module.Dashboard.Email.BulkStatus.S"; Add throws
        // if two statuses translate to the same text.
        foreach (var status in statusDict.Keys)
            retDict.Add(LanguageService.GetString($"Module.Dashboard.Email.BulkStatus.{status}"), statusDict[status]);

        return retDict;
    }

    protected override void OnPopulate()
    {
        if (m_FiltersPopulated) return;
        m_FiltersPopulated = true;

        base.OnPopulate();

        ShowConfig();

        var selectedItem = (FilterItem)Filter.SelectedItem; //preserve filter selection
        Filter.Properties.Items.Clear();

        //create filters
        Filter.Properties.Items.Add(new FilterItem(System.Guid.Empty,
            LanguageService.GetString("Module.Dashboard.Email.BulkStatus.AllBulkEmails")));

        try
        {
            foreach (var bulkEmail in ServerProvider.Server.BulkEmailItemDB.LoadAll())
                Filter.Properties.Items.Add(new FilterItem(bulkEmail.Id, bulkEmail.Label));
        }
        catch
        {
            // A failed server call resets the flag too, so a later populate can rebuild the list.
            m_FiltersPopulated = false;
            throw;
        }

        if (selectedItem == null || selectedItem.ID == System.Guid.Empty)
            Filter.SelectedIndex = 0;
        else
        {
            // Matches by ID rather than by object, because the rebuilt list holds new FilterItem
            // instances. For example, a bulk email that moved from position 3 to position 5 after
            // a reload is selected again at index 5. One that is no longer returned falls back to
            // index 0.
            for (var i = 0; i < Filter.Properties.Items.Count; i++)
                if (((FilterItem)Filter.Properties.Items[i]).ID == selectedItem.ID)
                {
                    Filter.SelectedIndex = i;
                    m_FiltersPopulated = false;
                    return;
                }

            Filter.SelectedIndex = 0;
        }

        m_FiltersPopulated = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }
}
