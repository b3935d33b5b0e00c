/*
 * Help gadget for the dashboard: a single docked label that shows localized help text. Every
 * IGadgetControl method and setter is left empty, so the gadget takes no configuration and reports
 * no height changes.
 */
#region

using System.Windows.Forms;
using PELDEBEX.Client.Framework;
// ReSharper disable UnusedMember.Global
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Language;

#endregion

namespace PELDEBEX.Client.Dashboard.Gadget.Help;

[Module("Dashboard.ListPanel.Modules.DashboardHelpGadget",
    AllowMultipleInstances = true,
    IsGadgetControl = true,
    GadgetImage = "PELDEBEX.Client.Icon.Icons.dashboard.ico",
    GadgetTitle = "Module.Dashboard.Help.Info.Caption",
    GadgetDescription = "Module.Dashboard.Help.Info.Text")]
public partial class ctrlDashboardHelp : BaseUserControl, IGadgetControl
{
    public ctrlDashboardHelp()
    {
        InitializeComponent();
        // Replaces the designer's resource text with the localized string, once, at construction.
        labelControl1.Text = LanguageService.GetString("Gadget.Dashboard.Help.Main");
    }

    #region  IGadgetControl Members -  blank for help control

    public virtual void LoadConfig(string config)
    {
    }

    public virtual void OpenConfig()
    {
    }

    /// <summary>
    /// Both events start with an empty delegate, so invoking them needs no null check; nothing in
    /// this class raises them.
    /// </summary>
    public event HeightChangedEventHandler HeightChanged = delegate { };
    public event ConfigChangedEventHandler ConfigChanged = delegate { };


    public virtual void Deleted()
    {
    }


    public virtual bool IsEditMode
    {
        set { }
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }
}
