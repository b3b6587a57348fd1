/*
 * Holds one named trading strategy's settings, such as notification targets, order conversion
 * options and a symbol map, and persists them under HKEY_CURRENT_USER. Load reads the "Common"
 * value of the strategy's subkey through Tools, then loads the SymbolsMap from the same key. Save
 * writes them in the same order. The name and the symbol map are kept out of the serialized
 * object: the name comes from the subkey and is assigned after loading.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Fenvivia
{
    [Serializable]
    [ComVisible(false)]
    public class TraderStrategy : IComparable
    {
        /// <summary>
        /// StrategyName is excluded from serialization, so renaming only takes effect through the
        /// subkey it is saved under.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public string StrategyName = string.Empty;
        public bool IsDefault;
        /// <summary>
        /// Initialized fields give the settings a new strategy starts with, including the one Load
        /// creates when the registry has no readable data.
        /// </summary>
        public bool IsStopOrderDisabled = true;
        public bool IsQtySplit;
        public int QtySplit;
        public bool IsLimitPriceDisabled;
        public string MSNID=string.Empty;
        public bool IsMSNOrderSend;
        public bool IsMSNOrderRpt;
        public bool IsMSNOrderMat;
        public string SMSID=string.Empty;
        public string SMSPW=string.Empty;
        public string SMSPhone=string.Empty;
        public bool IsSMSOrderSend;
        public bool IsSMSOrderRpt;
        public bool IsSMSOrderMat;
        public string APPID=string.Empty;
        public bool IsAPPOrderSend;
        public bool IsAPPOrderRpt;
        public bool IsAPPOrderMat;
        public bool IsAlwaysConfirmSymbol;
        public bool IsLmt2MktBetter;
        public double Lmt2MktBetterStep;
        public int Lmt2MktBetterAfterSecs = 25;
        public MktBetterAfter Lmt2MktBetterAfter;
        public bool IsStop2MktBetter;
        public double Stop2MktBetterStep;
        public int Stop2MktBetterAfterSecs = 25;
        public MktBetterAfter Stop2MktBetterAfter;
        public bool IsMkt2LimitBetter = true;
        public double Mkt2LimitBetterStep = 2.0;
        public MktBetterAfter Mkt2LimitBetterAfter = MktBetterAfter.ChgPriToMarket;
        public int Mkt2LimitBetterAfterSecs = 3;
        public GroupOrderType GroupOrderType;
        public OthersMapSymbol OthersMapSymbol = OthersMapSymbol.RejectOrder;

        public bool IsRptDealOnSubmitted = true;
        public bool IsFilledReportMatchPrice = true;
        public bool IsLimit2MktByPELRATOR = true;
        public string EMethodName = string.Empty;
        public bool OPMasterEnable;
        [NonSerialized]
        [XmlIgnore]
        public SymbolsMap SymbolsMap = new SymbolsMap();
        [NonSerialized]
        [XmlIgnore]
        public uint UsingCount;

        public override string ToString()
        {
            // The default strategy's display text gets a marker suffix.
            return IsDefault ? StrategyName + "(預設)" : StrategyName;
        }

        public int CompareTo(object obj)
        {
            // Compares names with culture-sensitive string comparison. A non-strategy argument is
            // compared through its ToString(), so a plain name string can be compared directly. A
            // null argument throws.
            return StrategyName.CompareTo((obj is TraderStrategy) ? ((TraderStrategy)obj).StrategyName : obj.ToString());
        }

        public string AddOrderSymbol(string quoteSymbolID, SymbolOrderKey osymb, string commonRegKey)
        {
            // Symbols go under commonRegKey\Strategy\<name>. This matches the path Load and Save
            // use when TraderStrategyMods passes commonRegKey\Strategy.
            string subRegKey = commonRegKey + @"\Strategy\" + StrategyName;
            return SymbolsMap.Add(quoteSymbolID, osymb, subRegKey);
        }

        internal static TraderStrategy Load(string strategyRegKey, string strategyName)
        {
            string subRegKey = strategyRegKey + @"\" + strategyName;
            TraderStrategy result = null;
            try
            {
                Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser;
                reg = reg.OpenSubKey(subRegKey);
                if (reg != null)
                {
                    result = Tools.GetRegistryKeyObj<TraderStrategy>(reg, "Common", false);
                    reg.Close();
                    if (result != null)
                        result.SymbolsMap.Load(subRegKey);
                }
            }
            catch { }

            // A missing subkey or an unreadable value yields a strategy with default settings.
            if (result == null)
                result = new TraderStrategy();
            result.StrategyName = strategyName;
            return result;
        }

        internal string Save(string strategyRegKey)
        {
            string subRegKey = strategyRegKey + @"\" + StrategyName;
            string error;
            try
            {
                // If the key cannot be created, CreateSubKey's error message ends up in the
                // failure text below.
                Microsoft.Win32.RegistryKey reg = Tools.CreateSubKey(subRegKey, out error);
                if (reg != null)
                {
                    Tools.SetRegistryKeyObj(reg, "Common", this, false);
                    reg.Close();
                    // On success, SymbolsMap.Save's result is returned. TraderStrategyMods treats
                    // an empty result as success.
                    return SymbolsMap.Save(subRegKey);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return "Cannot save Strategy: " + error;
        }
    }
}
