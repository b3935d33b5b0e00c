/*
 * Defines a dashboard browser gadget showing the social site that InitialUrl names. Its
 * constructor hides the address box and Go button, so navigation starts from that page only. The
 * title is fixed text, not looked up through LanguageService.
 */
using PELDEBEX.Client.Framework.Attributes;

namespace PELDEBEX.Client.Dashboard.Gadget.SocialNetwork
{
    [Module("Dashboard.Modules.GooglePlusGadget", AllowMultipleInstances = true, IsGadgetControl = false, GadgetImage = "PELDEBEX.Client.Icon.Icons.google_plus.ico", GadgetTitle = "Google+", GadgetDescription = "This gadget will show you the mobile version of Google+.")]
    public class ctrlGooglePlus : ctrlBrowserGadget
    {
        public ctrlGooglePlus()
        {
            IsAddressVisible = false;
            IsGoVisible = false;
        }
       
        public override string Title
        {
            get
            {
                return "Google+";
            }
        }

        public override string InitialUrl
        {
            get
            {
                return "http://plus.google.com";
            }
        }
    }
}
