/*
 * Browser gadget preset to the LinkedIn site: it hides the address box and Go button, and supplies
 * a fixed InitialUrl, which the base control loads on Load with its default mobile user agent.
 */
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Dashboard.Types;

namespace PELDEBEX.Client.Dashboard.Gadget.SocialNetwork
{
    [Module("Dashboard.Modules.LinkedInGadget", AllowMultipleInstances = true, IsGadgetControl = true, GadgetTitle = "LinkedIn", GadgetDescription = "This gadget will show you the mobile version of LinkedIn.", GadgetImage = "PELDEBEX.Client.Icon.Icons.linked_in.ico")]
    public partial class ctrlLinkedIn : ctrlBrowserGadget
    {
        public ctrlLinkedIn()
        {
            // Runs after the base constructor, which made both controls visible.
            IsAddressVisible = false;
            IsGoVisible = false;
        }

        public override string Title
        {
            get
            {
                return "LinkedIn";
            }
        }

        const string URL = "http://www.linkedin.com";
        public override string InitialUrl
        {
            get
            {
                return URL;
            }
        }
    }
}
