/*
 * Dashboard list gadget that shows recent incoming emails from the server, passing true as
 * ReadRecent's second argument. GetItemList wraps each server record into NewEmailEventArgs,
 * GetItemTitle formats its local send time and subject, and ClickItem passes the item's ID to the
 * email editor loader's view action.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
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

[Module("Email.ListPanel.Modules.EmailRecentKnownGadget",
    AllowMultipleInstances = true,
    IsGadgetControl = true,
    GadgetImage = "PELDEBEX.Client.Icon.Icons.email.ico",
    GadgetTitle = "Module.Dashboard.Email.RecentIncomingKnown.Info.Caption",
    GadgetDescription = "Module.Dashboard.Email.RecentIncomingKnown.Info.Text")]
public partial class ctrlEmailRecentKnownGadget : ctrlListGadget<NewEmailEventArgs, int>
{
    /// <summary>
    /// The logger is named from the current method's declaring type, which in this static field
    /// initializer resolves to this class.
    /// </summary>
    private static readonly ILogger Log = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    public ctrlEmailRecentKnownGadget()
    {
        InitializeComponent();
    }

    protected override string ItemPluralName => LanguageService.GetString("Module.Dashboard.Email.RecentIncomingKnown.Info.Text");

    protected override string GetItemTitle(NewEmailEventArgs item)
    {
        // Date and time both come from SentOn converted to local time, in the current culture's
        // short formats, joined by single spaces and followed by the subject.
        return item.Email.SentOn.ToLocalTime().ToShortDateString() +
               @" " + item.Email.SentOn.ToLocalTime().ToShortTimeString() + @" " + item.Email.Subject;
    }

    protected override void ClickItem(NewEmailEventArgs item)
    {
        var viewEmailEventArgs = new ViewEmailEventArgs(item.ItemId, null);
        Actions.PerformAction("Client.Email.Editor.Loader", "Display.email.view", this, viewEmailEventArgs);
    }

    protected override IList<NewEmailEventArgs> GetItemList(int number)
    {
        var retList = new List<NewEmailEventArgs>();
        try
        {
            // The server result is sorted newest first by SentOn before wrapping, so the list
            // order does not depend on the order ReadRecent returns.
            foreach (var dbEmail in ServerProvider.Server.EmailDB
                         .ReadRecent(ItemDirection.Incoming, true, number)
                         .OrderByDescending(t => t.SentOn))
                retList.Add(new NewEmailEventArgs(dbEmail.ItemNewDirection, dbEmail.ItemNewIsKnown,
                    new PELDEBEX.ServerCluster.Email.Email(dbEmail), dbEmail.ItemNewIsRead, dbEmail.ItemNewTimestamp));
        }
        catch (Exception e)
        {
            // Failures are logged, not rethrown. The gadget gets the items added before the error,
            // or an empty list if ReadRecent itself failed.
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
