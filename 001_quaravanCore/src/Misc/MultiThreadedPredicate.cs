using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using quaravan.Core.Log;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// Runs one check per item at the same time (devices answer slowly, one after another would add up)
    /// and counts the items it succeeded for.
    /// </summary>
    public class MultiThreadedPredicate<T>
    {
        private readonly List<T> items;

        public MultiThreadedPredicate(IEnumerable<T> items)
        {
            this.items = items.ToList();
        }

        /// <summary>
        /// Waits until every check has ended. A check that throws is logged and counts as false.
        /// </summary>
        public int Start(Func<T, bool> predicate)
        {
            Task<bool>[] tasks = items.Select(item => Task.Run(() =>
            {
                try
                {
                    return predicate(item);
                }
                catch (Exception ex)
                {
                    Logger.General().Error(item?.ToString(), ex);
                    return false;
                }
            })).ToArray();
            Task.WaitAll(tasks);
            return tasks.Count(task => task.Result);
        }
    }
}
