using System;
using System.Threading.Tasks;

namespace PELDEBEX.Client.Dashboard.Gadget
{
    /// <summary>
    /// The chart gadgets' loads off the UI thread: every caller gets the data of the last load
    /// asked for, so an older load that ends last draws no stale chart.
    /// </summary>
    internal class LatestLoad<T>
    {
        private Task<T> m_load = System.Threading.Tasks.Task.FromResult(default(T));

        public async Task<T> Run(Func<T> load)
        {
            var data = m_load = System.Threading.Tasks.Task.Run(load);
            do { data = m_load; await data; } while (data != m_load);
            return data.Result;
        }
    }
}
