// Stand-in for the CRM server's opportunity calls and records (the server is not here): the
// opportunity, property and currency DBs, the list view, the type and the SQL constants that the
// opportunity gadgets name. Every call computes its answer from the opportunities in CrmStore.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using PELDEBEX.Client.Access.Cache;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Opportunity;

namespace PELDEBEX.ServerCluster.Module
{
    public class OpportunityListView
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }
}

namespace PELDEBEX.ServerCluster.Object
{
    /// <summary>An opportunity type; the gadgets name it only as the chart's group type.</summary>
    public class OpportunityType
    {
    }
}

namespace PELDEBEX.ServerCluster.Common
{
    public static class Constants
    {
        /// <summary>The smallest date SQL Server stores; dates at or below it count as unset.</summary>
        public static readonly DateTime SqlMinimumDateTime = SqlDateTime.MinValue.Value;
    }
}

namespace PELDEBEX.Client.Access.Proxy
{
    public partial class Server
    {
        public OpportunityPropertyDB OpportunityPropertyDB { get; } = new OpportunityPropertyDB();
        public CurrencyDB CurrencyDB { get; } = new CurrencyDB();
    }

    public class OpportunityPropertyDB
    {
        /// <summary>Every status and type, by id.</summary>
        public IDictionary<Guid, OpportunityProperty> LoadAll()
        {
            return CrmStore.Current.OpportunityProperties.ToDictionary(p => p.Id);
        }
    }

    public class CurrencyDB
    {
        public IList<Currency> LoadAll()
        {
            return CrmStore.Current.Currencies.ToList();
        }
    }

    public partial class OpportunityDB
    {
        /// <summary>The user's open opportunities expiring between now and now + span, soonest first.</summary>
        public IList<OpportunityListView> LoadAllListViews(Guid userId, TimeSpan span)
        {
            var open = CrmStore.Current.OpportunityProperties.Where(p => !p.IsCompletedWon && !p.IsCompletedLost).Select(p => p.Id).ToList();
            return ReadAll(null, new List<Guid>(), open, new List<Guid> { userId }, span)
                .Select(o => new OpportunityListView { Id = o.Id, Name = o.Name, ExpiryDate = o.ExpiryDate }).ToList();
        }

        /// <summary>
        /// The opportunities of the given types, statuses and owners (an empty list is no filter)
        /// expiring between now and now + span, soonest first. The gadgets pass null for the first
        /// argument, which is not used.
        /// </summary>
        public IList<Opportunity> ReadAll(object unused, List<Guid> typeIds, List<Guid> statusIds, List<Guid> ownerIds, TimeSpan span)
        {
            var now = DateTime.UtcNow;
            return CrmStore.Current.Opportunities
                .Where(o => (typeIds.Count == 0 || typeIds.Contains(o.TypeId)) && (statusIds.Count == 0 || statusIds.Contains(o.StatusId))
                    && (ownerIds.Count == 0 || ownerIds.Contains(o.OwnerId))
                    && o.ExpiryDate.ToUniversalTime() >= now && o.ExpiryDate.ToUniversalTime() <= now + span)
                .OrderBy(o => o.ExpiryDate).ToList();
        }

        /// <summary>The amounts of the users' opportunities expiring in the range, summed by status name in the statuses' order.</summary>
        public IDictionary<string, decimal> LoadTotalOpportunitiesByStage(IList<Guid> userIds, DateRange range)
        {
            return OpportunityTotals.ByProperty(userIds, range, OpportunityPropertyType.Status, o => o.StatusId, o => true);
        }

        /// <summary>The amounts of the users' won opportunities expiring in the range, summed by type name.</summary>
        public IDictionary<string, decimal> LoadTotalSalesByType(IList<Guid> userIds, DateRange range)
        {
            var won = CrmStore.Current.OpportunityProperties.Where(p => p.IsCompletedWon).Select(p => p.Id).ToList();
            return OpportunityTotals.ByProperty(userIds, range, OpportunityPropertyType.Type, o => o.TypeId, o => won.Contains(o.StatusId));
        }

        /// <summary>The amounts of all the users' opportunities expiring in the range, summed by type name.</summary>
        public IDictionary<string, decimal> LoadTotalOpportunitiesByType(IList<Guid> userIds, DateRange range)
        {
            return OpportunityTotals.ByProperty(userIds, range, OpportunityPropertyType.Type, o => o.TypeId, o => true);
        }
    }

    internal static class OpportunityTotals
    {
        /// <summary>Sums the chosen opportunities per property of the kind, in the properties' order; properties with none are left out.</summary>
        public static IDictionary<string, decimal> ByProperty(IList<Guid> userIds, DateRange range, OpportunityPropertyType kind,
            Func<Opportunity, Guid> propertyOf, Func<Opportunity, bool> chosen)
        {
            var start = range.Start.ToUniversalTime();
            var end = range.End.ToUniversalTime();
            var opportunities = CrmStore.Current.Opportunities
                .Where(o => userIds.Contains(o.OwnerId) && o.ExpiryDate.ToUniversalTime() >= start && o.ExpiryDate.ToUniversalTime() < end && chosen(o))
                .ToList();
            var totals = new Dictionary<string, decimal>();
            foreach (var property in CrmStore.Current.OpportunityProperties.Where(p => p.PropertyType == kind))
            {
                var ofProperty = opportunities.Where(o => propertyOf(o) == property.Id).ToList();
                if (ofProperty.Count > 0) totals[property.Name] = ofProperty.Sum(o => o.Amount);
            }
            return totals;
        }
    }
}
