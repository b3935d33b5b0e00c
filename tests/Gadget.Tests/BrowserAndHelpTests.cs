/*
 * Drives the browser gadget, its Facebook and Twitter subclasses and the dashboard help gadget
 * through Harness. Tests press the gadgets' private buttons by field name and check the
 * configuration XML each gadget saves, its address box and its title. Each test first calls
 * Harness.NewStore(). The first test passes the XML that one gadget saved into a second gadget and
 * expects the typed address to come back.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Dashboard.Gadget;
using PELDEBEX.Client.Dashboard.Gadget.Help;
using PELDEBEX.Client.Dashboard.Gadget.SocialNetwork;
using Xunit;

namespace Gadget.Tests
{
    public class BrowserAndHelpTests
    {
        /// <summary>
        /// Looks up the SimpleButton field with the given name on the gadget and clicks it with
        /// PerformClick.
        /// </summary>
        private static void Press(Control gadget, string button) => Harness.Field<SimpleButton>(gadget, button).PerformClick();

        [Fact]
        public void TheBrowserGoesToTheTypedAddressSavesItAndReopensIt()
        {
            Harness.NewStore();
            string saved;
            using (var shown = Harness.Show(new ctrlBrowserGadget()))
            {
                shown.Pump();
                // Showing and pumping the gadget saves nothing.
                Assert.Empty(shown.Configs);
                // The surrounding spaces test trimming: both the saved Url element and the
                // reopened address box expect the address without them.
                Harness.Field<TextEdit>(shown.Gadget, "m_txtUrl").Text = " http://localhost/start ";
                Press(shown.Gadget, "m_cmdGo");
                // Back, Forward and Refresh are pressed after Go, and the single saved config
                // below shows that none of them saves again.
                Press(shown.Gadget, "m_cmdBack");
                Press(shown.Gadget, "m_cmdForward");
                Press(shown.Gadget, "m_cmdRefresh");
                shown.Pump();

                saved = Assert.Single(shown.Configs);
                Assert.Contains("<Url>http://localhost/start</Url>", saved);
                Assert.Equal("Web Browser", shown.Gadget.Title);
            }

            using (var reopened = Harness.Show(new ctrlBrowserGadget(), saved))
            {
                // The reopened gadget saves once on its own, and the address box is checked only
                // after that save.
                reopened.PumpUntil(() => reopened.Configs.Count == 1);
                Assert.Equal("http://localhost/start", Harness.Field<TextEdit>(reopened.Gadget, "m_txtUrl").Text);
            }
        }

        [Fact]
        public void AnEmptyAddressIsSavedWithoutBrowsing()
        {
            Harness.NewStore();
            using (var shown = Harness.Show(new ctrlBrowserGadget()))
            {
                Press(shown.Gadget, "m_cmdGo");
                // No pumping comes before this check: pressing Go has already saved, with an empty
                // Url element.
                Assert.Contains("<Url />", Assert.Single(shown.Configs));
            }
        }

        [Theory]
        [InlineData(typeof(ctrlFacebook), "http://www.facebook.com", "Facebook")]
        [InlineData(typeof(CtrlTwitter), "https://twitter.com", "Twitter")]
        public void SocialGadgetsOpenTheirFixedPageWithoutAnAddressBox(Type gadgetType, string url, string title)
        {
            Harness.NewStore();
            // Both types are cast to ctrlBrowserGadget. The config names another address, yet each
            // gadget is expected to save its own fixed page instead.
            using (var shown = Harness.Show((ctrlBrowserGadget)Activator.CreateInstance(gadgetType), "<ConfigObj><Url>http://localhost/other</Url></ConfigObj>"))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                Assert.Contains("<Url>" + url + "</Url>", shown.Configs[0]);
                Assert.False(Harness.Field<TextEdit>(shown.Gadget, "m_txtUrl").Visible);
                Assert.Equal(title, ((PELDEBEX.Client.Framework.BaseUserControl)shown.Gadget).Title);
            }
        }

        [Fact]
        public void DashboardHelpShowsItsText()
        {
            Harness.NewStore();
            using (var shown = Harness.Show(new ctrlDashboardHelp()))
            {
                Assert.StartsWith("Welcome to your dashboard.\n", Harness.Field<LabelControl>(shown.Gadget, "labelControl1").Text);
                Assert.Equal("Dashboard Help", shown.Gadget.Title);
            }
        }
    }
}
