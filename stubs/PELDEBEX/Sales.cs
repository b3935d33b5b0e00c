// Stand-in for the CRM server's sales figures (the server is not here): the totals of won
// opportunities, computed from the in-memory store (CrmStore).
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Opportunity;

namespace PELDEBEX.Client.Access.Proxy
{
    public partial class OpportunityDB
    {
        /// <summary>
        /// The user's won sales in each range: the amounts of the user's opportunities with a won
        /// status whose expiry date falls in [Start, End), keyed by the range's label, in range order.
        /// </summary>
        public IDictionary<string, decimal> LoadTotalSales(Guid userId, IList<DateRange> ranges)
        {
            var store = CrmStore.Current;
            var won = new HashSet<Guid>(store.OpportunityProperties
                .Where(p => p.PropertyType == OpportunityPropertyType.Status && p.IsCompletedWon).Select(p => p.Id));
            var sales = store.Opportunities.Where(o => o.OwnerId == userId && won.Contains(o.StatusId)).ToList();

            var totals = new Dictionary<string, decimal>();
            foreach (var range in ranges)
            {
                var start = range.Start.ToUniversalTime();
                var end = range.End.ToUniversalTime();
                totals[range.Label] = sales
                    .Where(o => o.ExpiryDate.ToUniversalTime() >= start && o.ExpiryDate.ToUniversalTime() < end)
                    .Sum(o => o.Amount);
            }
            return totals;
        }
    }
}
