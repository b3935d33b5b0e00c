/*
 * Registers a browser gadget that can be added more than once, hides the address bar and go
 * button, and opens a fixed social site as its start page.
 */
using PELDEBEX.Client.Framework.Attributes;

namespace PELDEBEX.Client.Dashboard.Gadget.SocialNetwork;

[Module("Dashboard.Modules.FacebookGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetImage = "PELDEBEX.Client.Icon.Icons.facebook.ico",
	GadgetTitle = "Module.Dashboard.Social.Facebook.Info.Caption", GadgetDescription = "Module.Dashboard.Social.Facebook.Info.Text")]
public class CtrlFacebook : ctrlBrowserGadget
{
	public CtrlFacebook()
	{
		this.IsAddressVisible = false;
		this.IsGoVisible = false;
	}
	public override string InitialUrl
	{
		get { return "https://www.facebook.com"; }
	}
}
