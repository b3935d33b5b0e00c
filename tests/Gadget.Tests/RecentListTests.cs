using System;
using System.Linq;
using PELDEBEX.Client.Dashboard.Gadget.Contact;
using PELDEBEX.ServerCluster.Object;
using Xunit;

namespace Gadget.Tests
{
    public class RecentListTests
    {
        [Fact]
        public void RecentContactsListsTheNewestAndOpensTheClickedOne()
        {
            var store = Harness.NewStore();
            for (var i = 0; i < 12; i++)
                store.Contacts.Add(new ContactItem { Id = Guid.NewGuid(), FirstName = "First" + i, LastName = "Last" + i, ModifiedOn = DateTime.UtcNow.AddHours(-i) });

            using (var shown = Harness.Show(new ctrlRecentContactsGadget()))
            {
                shown.PumpUntil(() => shown.Configs.Count == 1);

                Assert.Equal(Enumerable.Range(0, 10).Select(i => "First" + i + " Last" + i), Harness.LinkTexts(shown.Gadget));
                var output = Harness.Click(Harness.Links(shown.Gadget)[2]);
                Assert.Contains("Client.Contact Display.contact.detail " + store.Contacts[2].Id, output);
            }
        }
    }
}
