/*
 * Browser gadget preset to the Twitter site: it hides the address box and Go button, and supplies
 * a fixed InitialUrl, which the base control navigates to on Load using the mobile user agent it
 * enables by default.
 */
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.Types;

namespace PELDEBEX.Client.Dashboard.Gadget.SocialNetwork
{
    [Module("Dashboard.Modules.TwitterGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetTitle = "Twitter", GadgetDescription = "This gadget will show you the mobile version of Twitter.", GadgetImage = "PELDEBEX.Client.Icon.Icons.twitter.ico")]
    public partial class ctrlTwitter : ctrlBrowserGadget
    {
        public ctrlTwitter()
        {
            // Overrides the base constructor, which ran first and made both controls visible.
            IsAddressVisible = false;
            IsGoVisible = false;
        }

        public override string Title
        {
            get
            {
                return "Twitter";
            }
        }

        const string URL = "http://www.twitter.com";
        public override string InitialUrl
        {
            get
            {
                return URL;
            }
        }
    }
}
