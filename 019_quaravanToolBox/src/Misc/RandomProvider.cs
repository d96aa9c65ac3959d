using System;
using System.Threading;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// One Random per thread, each with its own seed, so that threads do not share one unsafely.
    /// </summary>
    public static class RandomProvider
    {
        private static int seed = Environment.TickCount;

        private static readonly ThreadLocal<Random> random = new ThreadLocal<Random>(() => new Random(Interlocked.Increment(ref seed)));

        public static Random GetThreadRandom()
        {
            return random.Value;
        }
    }
}
