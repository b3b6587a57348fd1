/*
 * Holds per-symbol order settings (symbol key, market, method creator, price multiple, price step,
 * buy and sell volatility, risk-free rate) and saves them to and restores them from delimited
 * text. A key with a quantity becomes a SymbolOrderQty, and a list of these is stored as
 * comma-separated records joined by '|'. A SymbolGroup keeps a buy list and a sell list and joins
 * their strings with '\x01'. ModsBase0 keeps named mods in a SortedList, copies them through their
 * PersistentString, and hands registry loading and saving to Tools.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Fenvivia
{
    // 外盘下单的键值,这些键值通常是用户界面可能输入的值(用户动态切换的各种品种,方法值),
    // 只是因为外盘下单有比较多这样的数据,所以进行一次抽象化
    public class SymbolOrderKey
    {
        /// <summary>
        /// Every constructor trims the key, so a null symbolKey throws NullReferenceException
        /// before any field is set.
        /// </summary>
        string SymbolKey_;
        SymbolMarket SymbolMarket_;
        EMethodCreater EMethodCreater_;
        /// <summary>
        /// These initializers (multiple 1, buy volatility 100, risk-free rate 2) match the fallback
        /// values used by RestorePersistent and the SymbolOrderQtys setter.
        /// </summary>
        double PriceMultiple_ = 1.0;
        double PriceStep_;
        double dBuyVolatility_ = 100;
        double dSellVolatility_;
        /// <summary>
        /// Neither persistent format writes this value, so after a round trip it is 0.
        /// </summary>
        double dDividendYield_;
        double dRiskFreeInterestRate_ = 2;

        /// <summary>
        /// Fields not passed here keep their initializer values, so price step and sell volatility
        /// stay 0.
        /// </summary>
        public SymbolOrderKey(string symbolKey, SymbolMarket market, EMethodCreater emCreater)
        {
            SymbolKey_ = symbolKey.Trim();
            SymbolMarket_ = market;
            EMethodCreater_ = emCreater;
        }
        public SymbolOrderKey(string symbolKey, SymbolMarket market, EMethodCreater emCreater, double priceMultiple)
        {
            SymbolKey_ = symbolKey.Trim();
            SymbolMarket_ = market;
            EMethodCreater_ = emCreater;
            PriceMultiple_ = priceMultiple;
        }
        public SymbolOrderKey(string symbolKey, SymbolMarket market, EMethodCreater emCreater, double priceMultiple, double priceStep)
        {
            SymbolKey_ = symbolKey.Trim();
            SymbolMarket_ = market;
            EMethodCreater_ = emCreater;
            PriceMultiple_ = priceMultiple;
            PriceStep_ = priceStep;
        }
        /// <summary>
        /// The dividend yield is always set to 0 here; there is no parameter for it.
        /// </summary>
        public SymbolOrderKey(string symbolKey, SymbolMarket market, EMethodCreater emCreater, double priceMultiple, double priceStep, double dBuyVolatility, double dSellVolatility, double dRiskFreeInterestRate)
        {
            SymbolKey_ = symbolKey.Trim();
            SymbolMarket_ = market;
            EMethodCreater_ = emCreater;
            PriceMultiple_ = priceMultiple;
            PriceStep_ = priceStep;
            this.dBuyVolatility_ = dBuyVolatility;
            this.dSellVolatility_ = dSellVolatility;
            this.dDividendYield_ = 0;
            this.dRiskFreeInterestRate_ = dRiskFreeInterestRate;
        }
        public string SymbolKey { get { return SymbolKey_; } }
        public SymbolMarket SymbolMarket { get { return SymbolMarket_; } }
        public EMethodCreater EMethodCreater { get { return EMethodCreater_; } }
        public double PriceMultiple { get { return PriceMultiple_; } }
        public double PriceStep { get { return PriceStep_; } }
        public double BuyVolatility { get { return dBuyVolatility_; } }
        public double SellVolatility { get { return dSellVolatility_; } }
        public double DividendYield { get { return dDividendYield_; } }
        public double RiskFreeInterestRate { get { return dRiskFreeInterestRate_; } }

        /// <summary>
        /// Only the trimmed key (ordinal, case-sensitive), the market Index and the creator
        /// reference are compared. Price and volatility fields are ignored. This is an overload,
        /// not an override of object.Equals, so default equality lookups do not call it.
        /// </summary>
        public bool Equals(SymbolOrderKey k)
        {
            if (k == null)
                return false;

            return SymbolKey_.Equals(k.SymbolKey_)
                && SymbolMarket_.Index == k.SymbolMarket_.Index
                && EMethodCreater_ == k.EMethodCreater_;
        }

        /// <summary>
        /// Returns null when no creator is set. Otherwise the creator receives symbolKey by ref and
        /// may replace the caller's string.
        /// </summary>
        public EMethod CreateEMethod(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            if (EMethodCreater_ == null)
                return null;

            return EMethodCreater_.CreateEMethod(ref symbolKey, deliveryMods, forceRollOverHHMM);
        }

        /// <summary>
        /// Eight '|' fields in this order: key, market ID, creator name, multiple, step, buy
        /// volatility, sell volatility, rate. For example "CL|M|N|1|0.01|100|0|2". A null market or
        /// creator writes an empty field. Numbers use the current culture, as does the parsing in
        /// RestorePersistent.
        /// </summary>
        public string GetPersistentString()
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}",
                SymbolKey_,
                SymbolMarket_ == null
                    ? string.Empty
                    : SymbolMarket_.ID,
                EMethodCreater_ == null
                    ? string.Empty
                    : EMethodCreater_.Name,
                PriceMultiple_,
                PriceStep_,
                dBuyVolatility_,
                dSellVolatility_,
                dRiskFreeInterestRate_
                );
        }
        /// <summary>
        /// Needs at least a key and a market field; otherwise it returns null. Fields 3 to 7 are
        /// read only if present. A field that is present but fails TryParse becomes 0, not the
        /// default. For example, "CL|M|N|x" gives a price multiple of 0.
        /// </summary>
        public static SymbolOrderKey RestorePersistent(string value)
        {
            string[] fs = value.Split(new char[] { '|' });
            if (fs.Length >= 2)
            {
                // The market is looked up from field 1; a null or invalid result makes the method
                // return null.
                SymbolMarket market = SymbolMarketManager.GetSymbolMarketByDesp(fs[1]);

                double priceMultiple = 1.0;
                double priceStep = 0;
                double RiskFreeInterestRate = 2;
                double BuyVolatility = 100;
                double SellVolatility = 0;
                // 以下可能版本录入的字段 
                if (fs.Length >= 4)
                   double.TryParse(fs[3], out priceMultiple);
                if (fs.Length >= 5)
                    double.TryParse(fs[4], out priceStep);
                if (fs.Length >= 6)
                    double.TryParse(fs[5], out BuyVolatility);
                if (fs.Length >= 7)
                    double.TryParse(fs[6], out SellVolatility);
                if (fs.Length >= 8)
                    double.TryParse(fs[7], out RiskFreeInterestRate);

                if (!SymbolMarket.IsNullOrInvalid(market))
                {
                    // The creator comes from field 2 if it exists, else from null. The constructor
                    // resets the dividend yield to 0.
                    return new SymbolOrderKey(fs[0],
                        market,
                         EMethodCreater.GetEMethodCreater(fs.Length >= 3 ? fs[2] : null),
                         priceMultiple,
                         priceStep,
                         BuyVolatility,
                          SellVolatility,
                          RiskFreeInterestRate
                        );
                }
            }
            return null;
        }
    }
    // 外盘下单的键值和数量
    public class SymbolOrderQty : SymbolOrderKey
    {
        int Quantity_;

        /// <summary>
        /// Every SymbolOrderQty constructor fixes the creator to EMethodCreater_EAuto.Creater_, so
        /// a quantity entry cannot carry any other creator.
        /// </summary>
        public SymbolOrderQty(string symbolKey, SymbolMarket market, int qty)
            : base(symbolKey, market, EMethodCreater_EAuto.Creater_)
        {
            this.Quantity_ = qty;
        }
        public SymbolOrderQty(string symbolKey, SymbolMarket market, int qty, double priceMultiple)
            : base(symbolKey, market, EMethodCreater_EAuto.Creater_, priceMultiple)
        {
            this.Quantity_ = qty;
        }
        /// <summary>
        /// The price step passed to the base is fixed at 0, and dDividendYield is not forwarded.
        /// </summary>
        public SymbolOrderQty(string symbolKey, SymbolMarket market, int qty, double priceMultiple, double dBuyVolatility, double dSellVolatility, double dDividendYield, double dRiskFreeInterestRate)
            : base(symbolKey, market, EMethodCreater_EAuto.Creater_, priceMultiple, 0, dBuyVolatility, dSellVolatility, dRiskFreeInterestRate)
        {
            this.Quantity_ = qty;
        }
        public int Quantity { get { return Quantity_; } }
    }

    // 批量外盘下单键值和数量
    public class SymbolOrderQtys : List<SymbolOrderQty>
    {
        /// <summary>
        /// Writes one "key,qty,marketID,multiple,buyVol,sellVol,rate" record per item and prefixes
        /// '|' to every record after the first. For example "A,3,M1,1,100,0,2|B,5,M2,1,100,0,2".
        /// The price step is not written, and an empty list gives an empty string.
        /// </summary>
        public string PersistentString
        {
            get
            {
                string strPS = string.Empty;
                foreach (SymbolOrderQty qty in this)
                {
                    strPS += string.Format((string.IsNullOrEmpty(strPS)) ? 
                        "{0},{1},{2},{3},{4},{5},{6}" : 
                        "|{0},{1},{2},{3},{4},{5},{6}", 
                        qty.SymbolKey, 
                        qty.Quantity,
                        qty.SymbolMarket.ID, 
                        qty.PriceMultiple,
                        qty.BuyVolatility,
                        qty.SellVolatility,
                        qty.RiskFreeInterestRate);
                }

                return strPS;
            }
            set
            {
                // Any earlier content is dropped, so the result reflects only the new string.
                this.Clear(); // 先清除

                // An empty string splits into one empty record, which fails the length check, so
                // the list ends up empty.
                string[] fss = value.Split(new char[] { '|' });
                foreach (string strF in fss)
                {
                    // key,qty,market,priceMultiple,dBuyVolatility,dSellVolatility,dRiskFreeInterestRate
                    // priceMultiple,dBuyVolatility,dSellVolatility,dRiskFreeInterestRate，是可能的新增版本
                    string[] fs = strF.Split(new char[] { ',' });
                    int qty;
                    // A record needs at least key, quantity, market and multiple, and the quantity
                    // must be an integer; other records are skipped silently.
                    if (fs.Length < 4 || !int.TryParse(fs[1], out qty))
                        continue;

                    double priceMultiple = 1;
                    double dRiskFreeInterestRate = 2;
                    double dBuyVolatility = 100;
                    double dSellVolatility = 0;
                    // Split never yields null elements, so fs[3] is always parsed, and unparsable
                    // text gives a multiple of 0.
                    if (fs[3] != null)
                        double.TryParse(fs[3], out priceMultiple);
                    // Records with 5 or 6 fields are treated like 4-field ones, so their extra
                    // fields are ignored.
                    if (fs.Length >= 7)
                    {
                        double.TryParse(fs[4], out dBuyVolatility);
                        double.TryParse(fs[5], out dSellVolatility);
                        double.TryParse(fs[6], out dRiskFreeInterestRate);
                    }

                    SymbolMarket market = SymbolMarketManager.GetSymbolMarketByDesp(fs[2]);
                    // Records whose market cannot be resolved are dropped rather than added with a
                    // null market.
                    if (!SymbolMarket.IsNullOrInvalid(market))
                    {
                        // 兼容以前
                        if (fs.Length >= 7)
                            Add(new SymbolOrderQty(fs[0], market, qty, priceMultiple, dBuyVolatility, dSellVolatility, 0, dRiskFreeInterestRate));
                        else
                            Add(new SymbolOrderQty(fs[0], market, qty, priceMultiple));
                    }
                }
            }
        }
    }

    public class SymbolGroup : IMod
    {
        public SymbolOrderQtys SymbolBuy { get { return SymbolBuy_; } }
        public SymbolOrderQtys SymbolSell { get { return SymbolSell_; } }

        SymbolOrderQtys SymbolBuy_ = new SymbolOrderQtys();
        SymbolOrderQtys SymbolSell_ = new SymbolOrderQtys();

        public string PersistentString
        {
            // The buy text comes first, then '\x01', then the sell text. The record formats use
            // only '|' and ',', so the first '\x01' marks the split unless a symbol key contains
            // one.
            get { return SymbolBuy_.PersistentString + "\x01" + SymbolSell_.PersistentString; }
            set
            {
                // Only the first '\x01' counts, and newline is tried only when no '\x01' exists.
                // For "A,1,M,1\nB,2,M,1" the sell list gets "B,2,M,1".
                int idx = value.IndexOf('\x01'); // 老版本是最后用换行，为互相兼容，总让用\x01分割吧
                if (idx < 0)
                    idx = value.IndexOf('\n');
                if (idx >= 0)
                {
                    SymbolSell_.PersistentString = value.Substring(idx + 1);
                    value = value.Substring(0, idx);
                }else
                {
                    // With no separator the whole value goes to the buy list and the sell list is
                    // emptied, so no stale sell entries remain.
                    SymbolSell_.Clear();
                }
                SymbolBuy_.PersistentString = value;
            }
        }
    }

    public abstract class ModsBase0<TMod> : IMods, ICloneable
        where TMod : IMod
    {
        /// <summary>
        /// Keyed by mod name and kept sorted by the default string comparer, so Keys and Values
        /// share the same index order.
        /// </summary>
        protected SortedList<string, TMod> Mods_ = new SortedList<string,TMod>();

        public abstract object Clone();
        protected abstract TMod CreateNewMod();

        public ModsBase0()
        {
        }
        public ModsBase0(ModsBase0<TMod> src)
        {
            AssignFrom(src);
        }

        /// <summary>
        /// Each source mod is rebuilt in a fresh instance by copying its PersistentString, so the
        /// copy holds only what that string captures. iIdx walks Values in step with ModNames
        /// because both follow the sorted order.
        /// </summary>
        public virtual void AssignFrom(ModsBase0<TMod> src)
        {
            Mods_.Clear();

            int iIdx = 0;
            foreach (string s in src.ModNames)
            {
                TMod newMod = CreateNewMod();
                TMod sm = src.Mods_.Values[iIdx++];

                newMod.PersistentString = sm.PersistentString;
                Mods_.Add(s, newMod);
            }
        }

        public IList<string> ModNames { get {return Mods_.Keys; } }
        public int Count { get { return Mods_.Count; } }
        public bool ContainsModName(string modName) { return Mods_.ContainsKey(modName); }

        public void Clear()
        {
            Mods_.Clear();
        }
        /// <summary>
        /// Get-or-create: an unknown name gets a new mod from CreateNewMod, which is added before
        /// it is returned.
        /// </summary>
        public TMod Fetch(string modName)
        {
           TMod mod;
            if (Mods_.TryGetValue(modName, out mod))
            {
                return mod;
            }
            Mods_.Add(modName, mod=CreateNewMod() );

            return mod;      
        }
        /// <summary>
        /// Unlike Fetch, an unknown name adds nothing and returns default, which is null for class
        /// mods.
        /// </summary>
        public TMod Get(string modName)
        {
            TMod mod;
            if (Mods_.TryGetValue(modName, out mod))
            {
                return mod;
            }

            return default(TMod);
        }
        public bool Remove(string modName)
        {
            return Mods_.Remove(modName);
        }

        /// <summary>
        /// Load appends "\\" and the runtime type name to regKey, while Save passes the two parts
        /// separately to Tools.
        /// </summary>
        public virtual void Load(string regKey)
        {
            Tools.LoadRegistry(regKey + "\\" + GetType().Name, this);
        }
        public virtual string Save(string regKey)
        {
            return Tools.SaveRegistry(regKey, GetType().Name, this);
        }

        /// <summary>
        /// Going through Fetch means a repeated name overwrites the existing mod's state instead of
        /// throwing on a duplicate key.
        /// </summary>
        void IMods.Add(string modName, string modPersistentString)
        {
            TMod mod = Fetch(modName);
            mod.PersistentString = modPersistentString;
        }
        /// <summary>
        /// Index-based access for saving. An index outside 0..Count-1 returns false and leaves both
        /// ref arguments unchanged.
        /// </summary>
        bool IMods.GetPersistentString(int idx, ref string modName, ref string modPersistentString)
        {
            if (idx < 0 || Mods_.Count <= idx)
                return false;

            modName = Mods_.Keys[idx];
            modPersistentString = Mods_.Values[idx].PersistentString;

            return true;
        }

        /// <summary>
        /// Empty hooks; derived classes override these to store extra registry values.
        /// </summary>
        public virtual void SaveModsParams(RegistryKey rk)
        {
        }
        public virtual void LoadModsParams(RegistryKey rk)
        {
        }
    }

    public abstract class ModsBase<TMod> : ModsBase0<TMod>
        where TMod : IMod, new()
    {
        public ModsBase() { }
        public ModsBase(ModsBase0<TMod> src) : base(src) { }

        /// <summary>
        /// A value-type TMod gets its default value; a reference type gets a new instance, so a
        /// SymbolGroup starts with two empty lists.
        /// </summary>
        protected override TMod CreateNewMod()
        {
            if (default(TMod) != null) // 是值类型
                return default(TMod);

            return new TMod();
        }
    }

    public class SymbolGroupMods : ModsBase<SymbolGroup>
    {
        public SymbolGroupMods() { }
        public SymbolGroupMods(SymbolGroupMods src) : base(src) { }
        /// <summary>
        /// Clone goes through the copy constructor, which rebuilds every group from its persistent
        /// string.
        /// </summary>
        public override object Clone() { return new SymbolGroupMods(this); }
    }
}
