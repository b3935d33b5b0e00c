/*
 * Defines a dashboard browser gadget that opens the social site's home page given by InitialUrl.
 * The constructor hides the address bar and Go button, so the user cannot type another address,
 * and the title is a fixed string rather than a localized one.
 */
using PELDEBEX.Client.Framework.Attributes;

namespace PELDEBEX.Client.Dashboard.Gadget.SocialNetwork
{
    [Module("Dashboard.Modules.FacebookGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetImage = "PELDEBEX.Client.Icon.Icons.facebook.ico", GadgetTitle = "Facebook", GadgetDescription = "This gadget will show you the mobile version of Facebook.")]
    public class ctrlFacebook : ctrlBrowserGadget
    {
        public ctrlFacebook()
        {
            IsAddressVisible = false;
            IsGoVisible = false;
        }
       
        public override string Title
        {
            get
            {
                return "Facebook";
            }
        }

        public override string InitialUrl
        {
            get
            {
                return "http://www.facebook.com";
            }
        }
    }
}
