/*
 * Keeps per-account, per-symbol inventory roll-over choices in a sorted list keyed
 * "AccKey/SymbolID", and moves them to and from the registry through the IMods contract. Load
 * passes this object to Tools.LoadRegistry, and it sets the AccRecs lookup that IMods.Add needs
 * only for the length of that call. Save passes this object to Tools.SaveRegistry and then writes
 * the default-account pairs that were collected while loading. Each entry is stored as "module
 * name,method number,market index".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fenvivia;

namespace Fenvivia
{
    /// <summary>
    /// Immutable roll-over choice for one account and symbol, all fixed at construction, with an
    /// optional expiring-market descriptor.
    /// </summary>
    public class InventoryRollOverData
    {
        AccRec AccRec_;
        string SymbolID_;
        string MthModName_;
        InventoryRollOverMethod Method_;
        private AccMarketDesp AccMarketDesp_;

        public InventoryRollOverData(AccRec accRec, string symbid, string mthModName, InventoryRollOverMethod method, AccMarketDesp accMarketDesp)
        {
            AccRec_ = accRec;
            SymbolID_ = symbid;
            MthModName_ = mthModName;
            Method_ = method;
            AccMarketDesp_ = accMarketDesp;
        }

        public AccRec AccRec { get { return AccRec_; } }

        public string SymbolID { get { return SymbolID_; } }

        public string MthModName { get { return MthModName_; } }

        public InventoryRollOverMethod Method { get { return Method_; } }

        public AccMarketDesp AccMarketDesp { get { return AccMarketDesp_; } }

        /// <summary>
        /// Falls back to AccMarket.None when no descriptor was kept.
        /// </summary>
        public AccMarket AccMarket
        {
            get
            {
                if (AccMarketDesp_ != null) return AccMarketDesp_.AccMarket;
                return AccMarket.None;
            }
        }
        public override string ToString()
        {
            return MthModName_;
        }
    }

    public class InventoryRollOverSetting : IMods
    {
        SortedList<string, InventoryRollOverData> Recs_ = new SortedList<string, InventoryRollOverData>();

        /// <summary>
        /// Defaults to true, as ForceRollOverHHMM defaults to 1326, until LoadModsParams reads
        /// stored values; both are saved apart from the entries by SaveModsParams.
        /// </summary>
        private bool IsForceRollOver_ = true;
        public bool IsForceRollOver
        {
            get { return IsForceRollOver_; }
            set { IsForceRollOver_ = value; }
        }
        private int ForceRollOverHHMM_ = 1326;
        public int ForceRollOverHHMM
        {
            get { return ForceRollOverHHMM_; }
            set { ForceRollOverHHMM_ = value; }
        }

        /// <summary>
        /// Name/value pairs whose name contains "預設帳號". IMods.Add keeps them out of the entries,
        /// and Save writes them back verbatim and then empties them.
        /// </summary>
        SortedList<string, string> DefaultAccSettiing = new SortedList<string, string>();

        public InventoryRollOverSetting()
        {
        }

        public void Clear()
        {
            Recs_.Clear();
        }

        /// <summary>
        /// The first entry wins: a second Add for the same account and symbol is ignored and does
        /// not replace it.
        /// </summary>
        public void Add(AccRec accRec, string symbolID, string modName, InventoryRollOverMethod method, AccMarketDesp accMarket)
        {
            string key = string.Format("{0}/{1}", accRec.AccKey, symbolID);
            if (!Recs_.ContainsKey(key))
                Recs_.Add(key, new InventoryRollOverData(accRec, symbolID, modName, method, accMarket));
        }
        public InventoryRollOverData GetRollOver(AccRec accRec, BrokerSymbol symbol)
        {
            string key = string.Format("{0}/{1}", accRec.AccKey, symbol.SymbolID);
            InventoryRollOverData result;
            if (Recs_.TryGetValue(key, out result))
                return result;
            return null;
        }

        /// <summary>
        /// The name is "accountKey/symbolID", split at the first '/'; a name with no '/' is
        /// skipped.
        /// </summary>
        void IMods.Add(string modName, string modPersistentString)
        {
            int idxLayoutSymb = modName.IndexOf('/');
            if (idxLayoutSymb < 0) return;
            if (modName.Contains("預設帳號"))
            {
                if (!DefaultAccSettiing.ContainsKey(modName))
                {
                    DefaultAccSettiing.Add(modName, modPersistentString);
                }
                return;
            }

            // Field 0 is the module name, and the first character of field 1 is read as a digit.
            // "M,2,5" gives TwoOrders, a missing or empty field gives 1 (Spread), and any digit
            // outside 1 to 3 falls back to Spread.
            string[] p = modPersistentString.Split(',');
            string s = (p.Length > 1) ? p[1] : null;
            InventoryRollOverMethod method = (InventoryRollOverMethod)(string.IsNullOrEmpty(s) ? 1 : s[0] - '0');
            if (method != InventoryRollOverMethod.Spread
                && method != InventoryRollOverMethod.TwoOrders
                && method != Fenvivia.InventoryRollOverMethod.Close)
                method = InventoryRollOverMethod.Spread;

            // A missing or unparsable index leaves 0. The descriptor is kept only if its flags
            // include HasExpired; otherwise null is stored.
            int accMarketIndex = 0;
            if (p.Length > 2) int.TryParse(p[2], out accMarketIndex);
            var accMarket = AccMarketManager.GetAccMarketDesp(accMarketIndex);
            if ((accMarket.Flags & AccMarketFlags.HasExpired) != AccMarketFlags.HasExpired)
                accMarket = null;
            string symbolID = modName.Substring(idxLayoutSymb + 1);
            if (!string.IsNullOrEmpty(symbolID))
            {
                // The key is modName itself, which matches Add's key only when the account key has
                // no '/'. LoadingAccRecs_ is non-null only during Load. Unlike Add, this line
                // makes no ContainsKey check, so a repeated name makes SortedList.Add throw.
                Recs_.Add(modName, new InventoryRollOverData(LoadingAccRecs_.Fetch(modName.Substring(0, idxLayoutSymb)), symbolID, p[0], method, accMarket));
            }
        }

        void IMods.LoadModsParams(Microsoft.Win32.RegistryKey rk)
        {
            Tools.GetRegistryKeyValue(rk, "IsForceRollOver", ref IsForceRollOver_);
            Tools.GetRegistryKeyValue(rk, "ForceRollOverHHMM", ref ForceRollOverHHMM_);
        }
        public int Count { get { return Recs_.Count; } }

        public IList<InventoryRollOverData> RollOvers { get { return Recs_.Values; } }

        AccRecs LoadingAccRecs_;
        public void Load(string regKey, AccRecs accRecs)
        {
            LoadingAccRecs_ = accRecs;
            Tools.LoadRegistry(regKey + "\\InventoryRollOver", this);
            LoadingAccRecs_ = null;
        }

        /// <summary>
        /// Walks the entries in key order. An index outside 0..Count-1 returns false and leaves
        /// both ref strings untouched.
        /// </summary>
        bool IMods.GetPersistentString(int idx, ref string modName, ref string modPersistentString)
        {
            if (idx < 0 || Recs_.Count <= idx)
                return false;
            modName = Recs_.Keys[idx];
            var rec = Recs_.Values[idx];
            var accMarketDesp = rec.AccMarketDesp;
            // A null descriptor is written as -1, as in "M,2,-1", which is the layout IMods.Add
            // parses back.
            modPersistentString = string.Format("{0},{1},{2}", rec.MthModName, (int)rec.Method, accMarketDesp == null ? -1 : accMarketDesp.Index);
            return true;
        }

        void IMods.SaveModsParams(Microsoft.Win32.RegistryKey rk)
        {
            Tools.SetRegistryKeyValue(rk, "IsForceRollOver", IsForceRollOver_);
            Tools.SetRegistryKeyValue(rk, "ForceRollOverHHMM", ForceRollOverHHMM_);
        }
        /// <summary>
        /// Writes the default-account pairs only after Tools.SaveRegistry, under HKCU. Because they
        /// are cleared here and gathered only while loading, a second Save with no new Load between
        /// writes none of them.
        /// </summary>
        public string Save(string regKey)
        {
            string result = Tools.SaveRegistry(regKey, "InventoryRollOver", this);
            var regk = Microsoft.Win32.Registry.CurrentUser;
            regk = regk.OpenSubKey(regKey).OpenSubKey("InventoryRollOver", true);
            foreach (var psw in DefaultAccSettiing)
            {
                regk.SetValue(psw.Key, psw.Value);
            }
            DefaultAccSettiing.Clear();
            return result;
        }
    }
}
