/*
 * Keeps the set of trading strategies keyed case-insensitively by name, plus strike price, account
 * group and symbol group settings, and loads and saves them all below one registry path. Load
 * clears the set and rebuilds it from each subkey of <path>\Strategy, skipping any that fail. Save
 * deletes the whole Strategy subtree and rewrites every strategy, so strategies removed from the
 * list also disappear from the registry.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Fenvivia
{
    [ComVisible(false)]
    public class TraderStrategyMods
    {
        /// <summary>
        /// Keys ignore case, so "A" and "a" collide. A strategy stays under the name it had when
        /// added, even if StrategyName changes later.
        /// </summary>
        private SortedList<string, TraderStrategy> Strategies_ = new SortedList<string, TraderStrategy>(System.StringComparer.OrdinalIgnoreCase);
        private StrikePriceMods StrikePriceMods_ = new StrikePriceMods();
        private AccGroupMods AccGroupMods_ = new AccGroupMods();
        private SymbolGroupMods SymbolGroupMods_ = new SymbolGroupMods();

        public IList<TraderStrategy> Strategies
        {
            get
            {
                // Returns the list's values ordered by name, not a copy.
                return Strategies_.Values;
            }
        }

        public void Add(TraderStrategy strategy)
        {
            // SortedList.Add throws on a duplicate name.
            Strategies_.Add(strategy.StrategyName, strategy);
        }

        public bool Remove(TraderStrategy strategy)
        {
            // Removes by the strategy's current name, which must still match the key it was added
            // under.
            return Strategies_.Remove(strategy.StrategyName);
        }

        public bool TryGetValue(string strategyName, out TraderStrategy strategy)
        {
            // For a null or empty name, the first default strategy in name order is returned. With
            // no default, null returns false here, because the lookup below throws on a null key,
            // while an empty string falls through and matches only a strategy named "".
            if (string.IsNullOrEmpty(strategyName))
            {
                //若傳入的名稱為空, 則找一個default的Strategy回傳
                foreach (TraderStrategy item in Strategies_.Values)
                {
                    if (item.IsDefault)
                    {
                        strategy = item;
                        return true;
                    }
                }
                if (strategyName == null)
                {
                    strategy = null;
                    return false;
                }
            }
            return Strategies_.TryGetValue(strategyName, out strategy);
        }

        public StrikePriceMods StrikePriceMods
        {
            get
            {
                return StrikePriceMods_;
            }
        }

        public AccGroupMods AccGroupMods
        {
            get
            {
                return AccGroupMods_;
            }
        }

        public SymbolGroupMods SymbolGroupMods
        {
            get
            {
                return SymbolGroupMods_;
            }
        }

        public void Load(string commonRegKey)
        {
            string strategiesRegKey = commonRegKey + @"\Strategy";
            // The list is cleared first, so entries from an earlier load never survive a failed
            // read.
            Strategies_.Clear();
            try
            {
                Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser;
                reg = reg.OpenSubKey(strategiesRegKey);
                if (reg != null)
                {
                    string[] subKeys = reg.GetSubKeyNames();
                    foreach (string subKey in subKeys)
                    {
                        // A failure for one subkey skips only that strategy.
                        try { Add(TraderStrategy.Load(strategiesRegKey, subKey)); }
                        catch { }
                    }
                    reg.Close();
                }
            }
            catch { }

            // These modules load even when reading strategies failed.
            StrikePriceMods_.Load(commonRegKey);
            AccGroupMods_.Load(commonRegKey);
            SymbolGroupMods_.Load(commonRegKey);
        }

        public string Save(string commonRegKey)
        {
            string error;
            try
            {
                Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser;
                // The key is opened writable, which the subtree delete requires.
                reg = reg.OpenSubKey(commonRegKey, true);
                if (reg != null)
                {
                    // A failed delete, such as when no Strategy subtree exists yet, is ignored.
                    try { reg.DeleteSubKeyTree("Strategy"); }
                    catch { }
                    reg.Close();
                }

                string strategiesRegKey = commonRegKey + @"\Strategy";
                foreach (TraderStrategy strategy in Strategies_.Values)
                {
                    error = strategy.Save(strategiesRegKey);
                    // The first failing strategy stops the save, so later strategies and the three
                    // modules are not written.
                    if (!string.IsNullOrEmpty(error))
                        return "Cannot save Strategy: " + error;
                }

                // Only StrikePriceMods_.Save's result is returned. The results of the other two
                // saves are not checked.
                error = StrikePriceMods_.Save(commonRegKey);
                AccGroupMods_.Save(commonRegKey);
                SymbolGroupMods_.Save(commonRegKey);
                return error;
            }
            catch (System.Exception e)
            {
                error = e.Message;
            }
            return "Cannot save Strategy: " + error;
        }
    }
}
