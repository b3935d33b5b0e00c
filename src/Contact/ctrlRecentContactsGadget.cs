/*
 * Dashboard gadget that lists the most recently modified contacts from the shared client cache,
 * through the generic list gadget's overrides. GetItemList fetches the items, GetItemTitle shows
 * first and last name, and ClickItem opens the picked contact. Each click creates a new contact
 * module instance, loads the contact's detail into it and shows it over the main form.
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

namespace PELDEBEX.Client.Dashboard.Gadget.Contact;

[Module("Contact.ListPanel.Modules.ContactRecentGadget",
    AllowMultipleInstances = true,
    IsGadgetControl = true,
    GadgetImage = "PELDEBEX.Client.Icon.Icons.contact.ico",
    GadgetTitle = "Module.Dashboard.Contact.Recent.Info.Caption",
    GadgetDescription = "Module.Dashboard.Contact.Recent.Info.Text")]
public partial class ctrlRecentContactsGadget : ctrlListGadget<ContactItem, int>
{
    public ctrlRecentContactsGadget()
    {
        InitializeComponent();
    }

    protected override string ItemPluralName => EntityName.ContactPlural;

    protected override string GetItemTitle(ContactItem item)
    {
        // Plain concatenation treats a null part as empty, so a first name X with a null last name
        // shows as "X " with a trailing space.
        return item.FirstName + " " + item.LastName;
    }

    protected override void ClickItem(ContactItem item)
    {
        // Unlike the company gadget, no existing primary instance is looked up here; a new module
        // is created on every click.
        var moduleInstance = ModuleInfoCollection.InstanceOf()["Client.Contact"].CreateModule(true);
        var loadContact =
            new LoadFormArgs(new Entity(EntityType.Contact, item.Id));

        moduleInstance.PerformAction("Display.contact.detail", null, loadContact);
        moduleInstance.ShowUI(false, Global.Global.FrmMain, true);
    }

    protected override IList<ContactItem> GetItemList(int number)
    {
        return Access.Cache.Shared.ContactDB.GetLastModifiedContacts(number);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }
}
