/*
 * Registers a browser gadget that can be added more than once, hides the address bar and go
 * button, and opens a fixed social site as its start page.
 */
using PELDEBEX.Client.Framework.Attributes;

namespace PELDEBEX.Client.Dashboard.Gadget.SocialNetwork;

[Module("Dashboard.Modules.TwitterGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetImage = "PELDEBEX.Client.Icon.Icons.twitter.ico",
	GadgetTitle = "Module.Dashboard.Social.Twitter.Info.Caption", GadgetDescription = "Module.Dashboard.Social.Twitter.Info.Text")]
public class CtrlTwitter : ctrlBrowserGadget
{
	public CtrlTwitter()
	{
		this.IsAddressVisible = false;
		this.IsGoVisible = false;
	}

	public override string InitialUrl
	{
		get { return "https://twitter.com"; }
	}
}
