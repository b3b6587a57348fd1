/*
 * Keeps one InventoryData per account, symbol and inventory kind, in a list sorted by a composite
 * string key. Fills from matched orders, booking changes and direct loads, and handles renaming,
 * pruning and clearing of entries. The key has the form "accKey/symbolKey@kindNumber" and is built
 * from an entry's current fields. Because of this, any change to those fields must go through
 * ChangeKey so the list stays consistent. Removal paths dispose the entries they take out.
 * ParseInvKey splits a key back into its parts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Fenvivia{
    /// <summary>
    /// 庫存列表
    /// </summary>
    public class InventoryTable{
        /// <summary>
        /// Held for the entries, which receive this table when created, and exposed through
        /// CommonSetting.
        /// </summary>
        private InventoryCommonSetting CommonSetting_;
        // [AccKey / symbolID @ invKind]:InventoryData.
        private SortedList<string, InventoryData> InventoryDatas_ = new SortedList<string, InventoryData>();
        //-----
        public InventoryTable(InventoryCommonSetting commonSetting){
            CommonSetting_ = commonSetting;
        }
        public static string MakeInvKey(BrokerOrder bord) {
            return MakeInvKey(bord.AccRec.AccKey, bord.BrokerSymbolKey, bord.InvKind);
        }
        public static string MakeInvKey(string accKey, string symbKey, InventoryKind invKind) {
            // For example, account "A01", symbol "TXF" and kind value 1 give "A01/TXF@1". Entries
            // for one account and symbol therefore sort next to each other.
            return string.Format("{0}/{1}@{2}", accKey, symbKey, (int)invKind);
        }
        internal void AddMatchQuantity(BaseTradingCenter tradingCenter, System.Windows.Forms.DataGridView dgv, BrokerOrder bord, int matchQuantity) {
            string key = MakeInvKey(bord);
            tradingCenter.WriteLogMsg(MessageLevel.Information, "[庫存異動][" + key + "] AddMatchQty x" + matchQuantity + ", Order.OrigBookingQuantity x" + bord.OrigBookingQuantity);

            // Sells are stored as negative quantities, so a sell matching 3 adjusts the position
            // by -3.
            if (bord.Side == OrderSide.Sell)
                matchQuantity = -matchQuantity;
            InventoryData invdat;
            // The first match for a key creates its entry, with its own copy of the order's
            // symbol.
            if (!InventoryDatas_.TryGetValue(key, out invdat)) {
                invdat = new InventoryData(this, tradingCenter, dgv, bord.AccRec, new BrokerSymbol(bord.Symbol), bord.InvKind);
                InventoryDatas_.Add(key, invdat);
            }
            // The flag says whether the order carried an original booking quantity. A zero
            // OrigBookingQuantity passes false.
            invdat.AdjInventoryQuantity(matchQuantity
                , bord.OrigBookingQuantity != 0);
        }
        internal void AdjBooking(BrokerOrder bord, int bqty) {
            // A zero change is ignored. Unlike AddMatchQuantity, an unknown key is skipped rather
            // than creating an entry.
            if (bqty == 0)
                return;
            string key = MakeInvKey(bord);
            InventoryData invdat;
            if (InventoryDatas_.TryGetValue(key, out invdat)) {
                invdat._AdjBookingQuantity(bqty);
            }
        }
        public InventoryData AddInventory(BaseTradingCenter tradingCenter, System.Windows.Forms.DataGridView dgv, AccRec accRec, BrokerSymbol bsymb, InventoryKind invKind, int quantity, bool isResetQty) {
            string key = MakeInvKey(accRec.AccKey, bsymb.SymbolKey, invKind);
            InventoryData invdat;
            if (!InventoryDatas_.TryGetValue(key, out invdat)) {
                invdat = new InventoryData(this, tradingCenter, dgv, accRec, new BrokerSymbol(bsymb), invKind);
                InventoryDatas_.Add(key, invdat);
            }
            // With isResetQty the quantity replaces the current one; otherwise it is added, with
            // the booking flag false.
            if(isResetQty)
                invdat.SetInventoryQuantity(quantity);
            else
                invdat.AdjInventoryQuantity(quantity,false);
            return invdat;
        }
        public InventoryData GetInventory(string invKey) {
            InventoryData invdat;
            if (InventoryDatas_.TryGetValue(invKey, out invdat))
                return invdat;
            return null;
        }
        public InventoryData GetInventory(string accKey, string symbolKey, InventoryKind invKind) {
            return GetInventory(MakeInvKey(accKey, symbolKey, invKind));
        }
        /// <summary>
        /// Indexes follow key sort order, not insertion order. Out-of-range values give null
        /// instead of throwing.
        /// </summary>
        public InventoryData GetInventoryAt(int idx) {
            if (idx < 0 || idx >= InventoryDatas_.Count)
                return null;
            return InventoryDatas_.Values[idx];
        }
        public int FindFirstOfSymbol(string accKey, string symbolID) {
            // A prefix without the "@kind" part, so any key for this account and symbol sorts
            // after it. An empty symbolID gives "accKey/", which sorts before the account's first
            // key.
            string key = string.Format("{0}/{1}", accKey, symbolID);
            int idx = Tools.BinarySearch(InventoryDatas_.Keys, key);
            if (idx >= 0)
                return idx;
            // A negative search result is taken as the complement of the insertion point, which is
            // the first key after the prefix. That neighbour is then checked to confirm it belongs
            // to the same account and symbol.
            idx = ~idx;
            if (idx >= InventoryDatas_.Count)
                return -1;
            var invdat = InventoryDatas_.Values[idx];
            if (invdat.AccRec.AccKey != accKey)
                return -1;
            if (string.IsNullOrEmpty(symbolID) || invdat.BrokerSymbol.SymbolID == symbolID)
                return idx;
            return -1;
        }
        /// <summary>
        /// 依照index取得InventoryData的key與剩餘量字串。
        /// </summary>
        /// <param name="idx">Must in [0, this.Count).</param>
        /// <param name="key"></param>
        /// <param name="qty"></param>
        /// <returns>If idx out  of range, return false. Otherwise return true and set key/qty string.</returns>
        public bool GetPersistentString(int idx, ref string key, ref string qty) {
            if (idx < 0 || InventoryDatas_.Count <= idx)
                return false;
            int leftQty = InventoryDatas_.Values[idx].LeftQuantity;
            // A flat position still returns true, with key and qty set to null. Callers can then
            // walk every index and skip the null pairs.
            if (leftQty == 0)
                key = qty = null;
            else {
                key = InventoryDatas_.Keys[idx];
                qty = leftQty.ToString();
            }
            return true;
        }
        /// <summary>
        /// 變更商品。
        /// </summary>
        /// <param name="invdat"></param>
        /// <param name="symbol"></param>
        /// <returns>如果新key存在, 回覆 false 代表不可變更. 此時請先刪除本筆庫存(收盤)。</returns>
        public bool ChangeKey(InventoryData invdat, AccRec accRec, BrokerSymbol symbol, InventoryKind invKind) {
            // Also returns false when the new key equals the current one, since that key is
            // already present.
            if (invKind < 0)
                return false;
            string key = MakeInvKey(accRec.AccKey ,symbol.SymbolKey, invKind);
            if (InventoryDatas_.ContainsKey(key))
                return false;
            //刪除目前的鍵值組。
            string dataKey = MakeInvKey(invdat.AccRec.AccKey, invdat.BrokerSymbol.SymbolKey, invdat.InvKind);
            InventoryDatas_.Remove(dataKey);
            //修改key.
            invdat.ChangeKey(accRec, symbol, invKind);
            //加入新key.
            InventoryDatas_.Add(key, invdat);
            return true;
        }
        /// <summary>
        /// 清除所有Qty = 0 的庫存項目。
        /// </summary>
        public void ClearQty0() {
            // Walks from the end so that RemoveAt does not shift entries not yet visited.
            int idx = InventoryDatas_.Count;
            while (idx > 0) {
                var invdat = InventoryDatas_.Values[--idx];
                // Only entries with both no remaining and no booked quantity are removed, and each
                // is disposed after leaving the list.
                if (invdat.LeftQuantity == 0 && invdat.BookingQuantity == 0) {
                    InventoryDatas_.RemoveAt(idx);
                    invdat.Dispose();
                }
            }
        }
        /// <summary>
        /// 清除所有項目。(常用於收盤時)
        /// </summary>
        public void ClearAll() {
            int idx = InventoryDatas_.Count;
            while (idx > 0) {
                var invdat = InventoryDatas_.Values[--idx];
                invdat.Dispose();
            }
            InventoryDatas_.Clear();
        }
        public bool Remove(InventoryData invdat) {
            // Rebuilt from the entry's current fields. If the entry is not listed under that key,
            // nothing is removed or disposed.
            string key = MakeInvKey(invdat.AccRec.AccKey, invdat.BrokerSymbol.SymbolKey, invdat.InvKind);
            if (!InventoryDatas_.Remove(key))
                return false;
            invdat.Dispose();
            return true;
        }
        public void CheckRollOverSt(InventoryDeliveryMonthMods deliveryMonthMods, int rollOverHHMM) {
            int idx = InventoryDatas_.Count;
            while (idx > 0) {
                var invdat = InventoryDatas_.Values[--idx];
                invdat.CheckRollOverSt(deliveryMonthMods, rollOverHHMM);
            }
        }
        /// <summary>
        /// 根據invKey取得AccRec/BrokerSymbol/InventoryKind等元素。
        /// </summary>
        public static bool ParseInvKey(AccRecs accRecs, string invKey, out AccRec accRec, out BrokerSymbol bsymb, out InventoryKind invKind) {
            // For example, "A01/TXF@1" gives account "A01", symbol "TXF" and kind 1. Without '/',
            // both outputs are null and the result is false. A missing or non-numeric kind leaves
            // Net.
            invKind = InventoryKind.Net;
            int idx = invKey.IndexOf('/');
            if (idx < 0) {
                accRec = null; bsymb = null; return false;
            }
            // The account comes from Fetch, whatever it returns for that key; true is still
            // returned.
            accRec = accRecs.Fetch(invKey.Substring(0, idx));
            invKey = invKey.Substring(idx + 1);
            idx = invKey.IndexOf('@');
            if (idx > 0) {
                int v;
                if (int.TryParse(invKey.Substring(idx+1), out v))
                    invKind = (InventoryKind)v;
                invKey = invKey.Substring(0, idx);
            }
            bsymb = new BrokerSymbol(invKey);
            return true;
        }


        public InventoryCommonSetting CommonSetting { get { return CommonSetting_; } }
    }//class InventoryTable
}//namespace Fenvivia
