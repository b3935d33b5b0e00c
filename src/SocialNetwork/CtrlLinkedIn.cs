/*
 * Registers a browser gadget that can be added more than once, hides the address bar and go
 * button, and opens a fixed social site as its start page.
 */
using PELDEBEX.Client.Framework.Attributes;

namespace PELDEBEX.Client.Dashboard.Gadget.SocialNetwork;

[Module("Dashboard.Modules.LinkedInGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetImage = "PELDEBEX.Client.Icon.Icons.linked_in.ico",
	GadgetTitle = "Module.Dashboard.Social.LinkedIn.Info.Caption", GadgetDescription = "Module.Dashboard.Social.LinkedIn.Info.Text")]
public class CtrlLinkedIn : ctrlBrowserGadget
{
	public CtrlLinkedIn()
	{
		this.IsAddressVisible = false;
		this.IsGoVisible = false;
	}

	public override string InitialUrl
	{
		get { return "https://www.linkedin.com"; }
	}
}
