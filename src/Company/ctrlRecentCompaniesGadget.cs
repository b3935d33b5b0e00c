/*
 * Dashboard gadget that lists the most recently modified companies from the shared client cache.
 * It works through the generic list gadget's overrides: GetItemList fetches the items,
 * GetItemTitle shows each company's name, and ClickItem opens the chosen company. A click reuses
 * the company module's primary instance when there is one and creates one otherwise. It then has
 * that module display the company detail and shows it over the main form.
 */
#region

using System.Collections.Generic;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.ServerCluster.Object;

#endregion

namespace PELDEBEX.Client.Dashboard.Gadget.Company;

[Module("Company.ListPanel.Modules.CompanyRecentGadget",
    AllowMultipleInstances = true,
    IsGadgetControl = true,
    GadgetImage = "PELDEBEX.Client.Icon.Icons.company.ico",
    GadgetTitle = "Module.Dashboard.Company.Recent.Info.Caption",
    GadgetDescription = "Module.Dashboard.Company.Recent.Info.Text")]
public partial class ctrlRecentCompaniesGadget : ctrlListGadget<CompanyItem, int>
{
    public ctrlRecentCompaniesGadget()
    {
        InitializeComponent();
    }

    protected override string ItemPluralName => EntityName.CompanyPlural;

    protected override string GetItemTitle(CompanyItem item)
    {
        return item.CompanyName;
    }

    protected override void ClickItem(CompanyItem item)
    {
        var moduleInstance = ModuleInfoCollection.InstanceOf()["Client.Company"].PrimaryModule;
        // A null primary instance is replaced by a newly created module, so the display action
        // below is not sent to null.
        if (moduleInstance == null) moduleInstance = ModuleInfoCollection.InstanceOf()["Client.Company"].CreateModule(true);
        var loadCompany = new LoadFormArgs(new Entity(EntityType.Company, item.CompanyId));

        moduleInstance.PerformAction("Display.company.detail", null, loadCompany);
        moduleInstance.ShowUI(false, Global.Global.FrmMain, true);
    }

    protected override IList<CompanyItem> GetItemList(int number)
    {
        // Served from the client cache rather than the server, with the requested count passed
        // through unchanged.
        return Access.Cache.Shared.CompanyDB.GetLastModifiedCompanies(number);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }
}
