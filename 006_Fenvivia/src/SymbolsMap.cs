/*
 * A sorted map from quote symbol to SymbolOrderKey that persists itself under regKey\SymbolsMap in
 * the current user's registry, one value per symbol. Add writes a single entry, Load reads all
 * entries back through SymbolOrderKey.RestorePersistent, and Save replaces the whole key. Add and
 * Save return an empty string on success and an error message otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Fenvivia
{
    /// <summary>
    /// 報價商品代碼 到 下單商品代碼與商品市場的轉換表
    /// Key = 報價商品代碼
    /// </summary>
    public class SymbolsMap : SortedList<string, SymbolOrderKey>
    {
        /// <summary>
        /// The in-memory add comes first and sits outside the try, so a duplicate or null key
        /// throws from SortedList.Add before anything is written to the registry.
        /// </summary>
        public string Add(string quoteSymbolID, SymbolOrderKey osymb, string regKey)
        {
            base.Add(quoteSymbolID, osymb);

            string excp;
            try
            {
                RegistryKey key = Tools.CreateSubKey(regKey + "\\SymbolsMap", out excp);
                if (key != null)
                {
                    // Eight fields joined with '|'; a null EMethodCreater is stored as an empty
                    // field.
                    Tools.SetRegistryKeyValue(key, quoteSymbolID, string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", osymb.SymbolKey, osymb.SymbolMarket.ID, osymb.EMethodCreater == null ? string.Empty : osymb.EMethodCreater.Name, osymb.PriceMultiple, osymb.PriceStep,
                    osymb.BuyVolatility, osymb.SellVolatility, osymb.RiskFreeInterestRate));
                    key.Close();
                    return string.Empty;
                }
            }
            catch (Exception ex) { excp = ex.Message; }

            return "Cannot save SymbolsMap: " + excp;
        }

        /// <summary>
        /// Reads every value under the key, skipping values that cannot be read or that restore to
        /// null; a missing key leaves the list unchanged. Any exception, including a symbol already
        /// present in the list, stops loading silently and keeps the entries added so far.
        /// </summary>
        public void Load(string regKey)
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(regKey + "\\SymbolsMap");
                if (key != null)
                {
                    var value = string.Empty;
                    SymbolOrderKey osymb;
                    foreach (string ss in key.GetValueNames())
                    {
                        if (Tools.GetRegistryKeyValue(key, ss, ref value))
                        {
                            osymb = SymbolOrderKey.RestorePersistent(value);
                            if (osymb != null)
                                base.Add(ss, osymb);
                        }
                    }
                    key.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Deletes the existing SymbolsMap subtree first, so symbols no longer in the list do not
        /// remain in the registry, then recreates the key and writes every entry.
        /// </summary>
        public string Save(string regKey)
        {
            string excp;

            try
            {
                RegistryKey root = Registry.CurrentUser;
                root = root.OpenSubKey(regKey, true);
                if (root != null)
                {
                    RegistryKey key;
                    // A failed delete is ignored, and the rewrite still proceeds.
                    try
                    {
                        key = root.OpenSubKey("SymbolsMap", true);
                        if (key != null)
                        {
                            key.Close();
                            root.DeleteSubKeyTree("SymbolsMap");
                        }
                    }
                    catch { }

                    root.Close();
                }
                RegistryKey key2 = Tools.CreateSubKey(regKey + "\\SymbolsMap", out excp);
                if (key2 != null)
                {
                    int i = 0;
                    // SortedList keeps Keys and Values in the same index order, so Keys[i] names
                    // the i-th value.
                    foreach (SymbolOrderKey osymb in this.Values)
                        Tools.SetRegistryKeyValue(key2, this.Keys[i++], osymb.GetPersistentString());

                    key2.Close();
                    return string.Empty;
                }
            }
            catch (Exception ex) { excp = ex.Message; }

            return "Cannot save SymbolsMap: " + excp;
        }

        /// <summary>
        /// Returns a copy of the quote symbols in sorted key order.
        /// </summary>
        public string[] ToArray()
        {
            string[] result = new string[this.Count];
            this.Keys.CopyTo(result, 0);
            return result;
        }
    }
}
