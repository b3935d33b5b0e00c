/*
 * Dashboard list gadget that shows recent incoming emails from the server, passing false as
 * ReadRecent's second argument. GetItemList wraps each returned record into NewEmailEventArgs,
 * GetItemTitle formats its local send time and subject, and ClickItem passes the item's ID to the
 * email editor loader's view action.
 */
#region

using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Editor.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Utils.Common;

#endregion

namespace PELDEBEX.Client.Dashboard.Gadget.Email;

[Module("Email.ListPanel.Modules.EmailRecentUnknownGadget",
    AllowMultipleInstances = true,
    IsGadgetControl = true,
    GadgetImage = "PELDEBEX.Client.Icon.Icons.email.ico",
    GadgetTitle = "Module.Dashboard.Email.RecentIncomingUnknown.Info.Caption",
    GadgetDescription = "Module.Dashboard.Email.RecentIncomingUnknown.Info.Text")]
public partial class ctrlEmailRecentUnknownGadget : ctrlListGadget<NewEmailEventArgs, int>
{
    /// <summary>
    /// The logger is named from the current method's declaring type, which in this static field
    /// initializer resolves to this class.
    /// </summary>
    private static readonly ILogger Log = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    public ctrlEmailRecentUnknownGadget()
    {
        InitializeComponent();
    }

    protected override string ItemPluralName => LanguageService.GetString("Module.Dashboard.Email.RecentIncomingKnown.Info.Text");

    protected override string GetItemTitle(NewEmailEventArgs item)
    {
        return item.Email.SentOn.ToLocalTime().ToShortDateString() +
               @" " + item.Email.SentOn.ToLocalTime().ToShortTimeString() + @" " + item.Email.Subject;
    }

    protected override void ClickItem(NewEmailEventArgs item)
    {
        var viewEmailEventArgs = new ViewEmailEventArgs(item.ItemId, null);
        // The sender is this gadget and the second ViewEmailEventArgs argument is null, so only
        // the item ID identifies the email to show.
        Actions.PerformAction("Client.Email.Editor.Loader", "Display.email.view", this, viewEmailEventArgs);
    }

    protected override IList<NewEmailEventArgs> GetItemList(int number)
    {
        var retList = new List<NewEmailEventArgs>();
        try
        {
            // Records are kept in the order ReadRecent returns them; no sorting is applied here.
            foreach (var dbEmail in ServerProvider.Server.EmailDB.ReadRecent(ItemDirection.Incoming, false, number))
                retList.Add(new NewEmailEventArgs(dbEmail.ItemNewDirection, dbEmail.ItemNewIsKnown,
                    new PELDEBEX.ServerCluster.Email.Email(dbEmail), dbEmail.ItemNewIsRead, dbEmail.ItemNewTimestamp));
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so a failed call leaves an empty or partial list
            // instead of passing an exception to the gadget.
            Log.LogError(e, "GetItemList: ");
        }

        return retList;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }
}
