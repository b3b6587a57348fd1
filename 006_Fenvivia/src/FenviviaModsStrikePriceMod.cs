/*
 * Keeps a multiplier and an ascending list of strike prices, and finds the price nearest a
 * reference or a number of steps from it. AddRange and the PersistentString setter sort the list,
 * which Find's binary search needs. ToTwNormal scales a price by the multiplier into a digit
 * string, and PersistentString saves and restores the multiplier and prices as text.
 * StrikePriceMods is a cloneable collection of these.
 */
using System;
using System.Collections.Generic;

namespace Fenvivia
{
    public class StrikePriceMod : IMod
    {
        private int Mul_;
        public int Mul { get { return Mul_; } set { Mul_ = value; } }
        public void Clear() { Prices_.Clear(); }

        public int Count { get { return Prices_.Count; } }
        public double this[int index] { get { return Prices_[index]; } }
        /// <summary>
        /// Sorts, then walks from the end removing each entry equal to the one after it; going
        /// backwards keeps RemoveAt from shifting items not yet visited. For example, [3,1,3,2]
        /// ends as [1,2,3].
        /// </summary>
        public void AddRange(IEnumerable<double> prices)
        {
            Prices_.AddRange(prices);
            Prices_.Sort();
            int loop = Prices_.Count;
            if (loop > 1)
            {
                double pre = Prices_[--loop];
                while (loop > 0)
                {
                    if (pre == Prices_[--loop])
                    {
                        Prices_.RemoveAt(loop);
                    }
                    else
                    {
                        pre = Prices_[loop];
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies only when Mul is above 1, truncates toward zero, and zero-pads to at least
        /// five digits: 95.5 with Mul 10 gives "00955".
        /// </summary>
        public string ToTwNormal(double strikePrice)
        {
            decimal scaled = (decimal)strikePrice;
            if (Mul_ > 1)
                scaled *= Mul_;
            return ((int)scaled).ToString("D5");
        }
        

        /// <summary>
        /// 尋找指定履約價格
        /// </summary>
        /// <param name="strikePrice">參考履約價格</param>
        /// <param name="step">+1則以大於參考價的下一個履約價格代入, -1則以小於參考價的下一個履約價格代入</param>
        /// <returns>true=成功找到符合條件的履約價格 false=無法找到履約價格</returns>
        public bool Find(ref double strikePrice, int step)
        {
            int size = Prices_.Count;
            if (size <= 0)
                return false;
            // A miss yields the insertion point; the nearer neighbour wins, the lower one on a
            // tie, and the index after step is clamped to the ends. With [100,105,110], 103 picks
            // 105, 102.5 picks 100, and step +1 from 110 stays at 110 while still returning true.
            int idx = Prices_.BinarySearch(strikePrice);
            if (idx < 0)
            {
                idx = ~idx;
                if (idx >= size)
                    idx = size - 1;
                else if (idx > 0 && strikePrice - Prices_[idx - 1] <= Prices_[idx] - strikePrice)
                    --idx;
            }
            idx += step;
            if (idx < 0)
                idx = 0;
            else if (idx >= size)
                idx = size - 1;
            strikePrice = Prices_[idx];
            return true;
        }

        public string PersistentString
        {
            get
            {
                // Mul 10 with prices 95 and 100 gives "10;95,100".
                string csv = string.Format("{0};", Mul_);
                for (int i = 0; i < Prices_.Count; i++)
                    csv += string.Format(i == 0 ? "{0}" : ",{0}", Prices_[i]);
                return csv;
            }
            set
            {
                // Text with no semicolon, or one at the start, is ignored. A bad multiplier sets
                // Mul_ to 0 through TryParse and keeps the old prices. Prices that fail to parse
                // are skipped, and the list is sorted but not de-duplicated.
                int idx = value.IndexOf(';');
                if (idx <= 0)
                    return;
                string mul = value.Substring(0, idx);
                if (!int.TryParse(mul, out Mul_))
                    return;
                Prices_.Clear();
                value = value.Substring(idx + 1);
                string[] csv = value.Split(',');
                double price;
                foreach (string s in csv)
                    if (double.TryParse(s, out price))
                        Prices_.Add(price);
                Prices_.Sort();
            }
        }

        private List<double> Prices_ = new List<double>();
    }

    public class StrikePriceMods : ModsBase<StrikePriceMod>
    {
        public StrikePriceMods() { }
        public StrikePriceMods(StrikePriceMods src) : base(src) { }
        public override object Clone()
        {
            return new StrikePriceMods(this);
        }
    }
}
