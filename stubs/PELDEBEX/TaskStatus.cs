// Stand-in for the CRM server's task status report (the server is not here): counted from the
// tasks in CrmStore.
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Cache;

namespace PELDEBEX.Client.Access.Proxy
{
    public partial class TaskDB
    {
        /// <summary>The number of the user's tasks per status, statuses in the order first met.</summary>
        public IDictionary<string, int> GetTaskStatusReport(Guid userId)
        {
            return CrmStore.Current.Tasks.Where(t => t.OwnerId == userId).GroupBy(t => t.Status).ToDictionary(g => g.Key, g => g.Count());
        }
    }
}
