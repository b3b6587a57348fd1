using System;
using System.Collections.Generic;

namespace Fenvivia
{
    /// <summary>
    /// Holds one helper per market for the life of the process, and disposes all of them on
    /// ProcessExit.
    /// </summary>
    static class TickHelperFactory
    {
        static SortedDictionary<TickMarket, ITickHelper> TickHelpers;

        static TickHelperFactory()
        {
            TickHelpers = new SortedDictionary<TickMarket, ITickHelper>();
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        private static void OnProcessExit(object sender, EventArgs e)
        {
            Clear();
        }

        public static ITickHelper Create(TickMarket market, Action<ITickHelper> readyCallback)
        {
            ITickHelper helper = null;
            // On first creation the callback is passed to the helper's constructor, which neither
            // stores nor calls it. For a cached helper it runs at once only if the helper is
            // already ready; otherwise it is dropped.
            if (!TickHelpers.TryGetValue(market, out helper))
            {
                switch (market)
                {
                    case TickMarket.TWS:
                        helper = new TwsTickHelper(readyCallback);
                        break;
                    case TickMarket.TWF:
                        helper =  new TwfTickHelper(readyCallback);
                        break;
                }
                // An unhandled market returns null and nothing is cached.
                if (helper!=null)
                    TickHelpers.Add(market, helper);
            }
            else if (readyCallback!=null && helper.IsReady)
            {
                readyCallback(helper);
            }
            return helper;
        }

        public static ITickHelper Create(TickMarket market)
        {
            return Create(market, null);
        }

        public static void Clear()
        {
            foreach (var h in TickHelpers.Values)
            {
                if (h is IDisposable)
                    ((IDisposable)h).Dispose();
            }
            // After Clear, the next Create builds a new helper and reads the rule file again.
            TickHelpers.Clear();
        }
    }
}
