using System;
using System.Collections.Generic;
using System.Globalization;

// The tests (tests/Tests.csproj) reach the internal tick rules.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Fenvivia
{
    /// <summary>
    /// 依規則檔的價格區間給予升降單位(Tick)。
    /// 規則檔格式(每行一項, 空行與 # 開頭的行略過):
    ///   [規則名稱]        開始一組規則, 名稱即商品的 PriceScale
    ///   價格下限=跳動單位  價格 >= 下限時用此單位, 直到下一個下限
    /// 對照表(Set 的 ruleMap)每行 "PriceScale=規則名稱", 讓其他 PriceScale 共用同一組規則。
    /// </summary>
    class TickHelper
    {
        /// <summary>Each rule: price lower bound -> tick size, ascending by lower bound.</summary>
        Dictionary<string, SortedList<decimal, decimal>> Rules_ = new Dictionary<string, SortedList<decimal, decimal>>();
        Dictionary<string, string> RuleMap_ = new Dictionary<string, string>();

        public string LastMessage { get; private set; }

        /// <summary>
        /// Replaces the rules with those in ruleText. Bad lines are skipped and named in
        /// LastMessage; the result is false when any line was bad.
        /// </summary>
        public bool SetRule(string ruleText)
        {
            Rules_.Clear();
            LastMessage = string.Empty;
            SortedList<decimal, decimal> rule = null;
            int lineNo = 0;
            foreach (string line in ReadLines(ruleText))
            {
                lineNo++;
                if (line.Length == 0 || line[0] == '#')
                    continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!Rules_.TryGetValue(name, out rule))
                        Rules_.Add(name, rule = new SortedList<decimal, decimal>());
                    continue;
                }
                string[] kv = line.Split('=');
                decimal lower, tick;
                if (rule == null || kv.Length != 2
                    || !decimal.TryParse(kv[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lower)
                    || !decimal.TryParse(kv[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out tick)
                    || tick <= 0)
                {
                    LastMessage += string.Format("規則第{0}行無效: {1}; ", lineNo, line);
                    continue;
                }
                rule[lower] = tick;
            }
            return LastMessage.Length == 0;
        }

        /// <summary>
        /// Sets the rules and the PriceScale -> rule name map together.
        /// </summary>
        public bool Set(string ruleText, string ruleMapText)
        {
            bool ret = SetRule(ruleText);
            string msg = LastMessage;
            RuleMap_.Clear();
            int lineNo = 0;
            foreach (string line in ReadLines(ruleMapText))
            {
                lineNo++;
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] kv = line.Split('=');
                if (kv.Length != 2 || !Rules_.ContainsKey(kv[1].Trim()))
                {
                    msg += string.Format("對照表第{0}行無效: {1}; ", lineNo, line);
                    ret = false;
                    continue;
                }
                RuleMap_[kv[0].Trim()] = kv[1].Trim();
            }
            LastMessage = msg;
            return ret;
        }

        /// <summary>
        /// Moves price onto the tick grid of its band: up when useHighTickPri, otherwise down. A
        /// price scale without a rule, or a price below the first band, is returned unchanged.
        /// </summary>
        public double CheckPrice(double price, string priceScale, bool useHighTickPri)
        {
            SortedList<decimal, decimal> rule = GetRule(priceScale);
            if (rule == null)
                return price;
            decimal p = (decimal)price;
            int idx = FindBand(rule, p, false);
            if (idx < 0)
                return price;
            decimal lower = rule.Keys[idx], tick = rule.Values[idx];
            decimal n = (p - lower) / tick;
            n = useHighTickPri ? Math.Ceiling(n) : Math.Floor(n);
            return (double)(lower + n * tick);
        }

        /// <summary>
        /// Moves price by tickNum ticks (negative is down), one at a time, so each step uses the
        /// tick of the band it leaves: going up from a band's lower bound uses that band's tick,
        /// going down from it uses the tick of the band below (10 - 1 tick = 9.99 for stocks).
        /// </summary>
        public double AddTick(double price, string priceScale, int tickNum)
        {
            SortedList<decimal, decimal> rule = GetRule(priceScale);
            if (rule == null || tickNum == 0)
                return price;
            decimal p = (decimal)price;
            for (int i = Math.Abs(tickNum); i > 0; i--)
            {
                int idx = FindBand(rule, p, tickNum < 0);
                if (idx < 0)
                    break;
                p = tickNum > 0 ? p + rule.Values[idx] : p - rule.Values[idx];
            }
            return (double)p;
        }

        SortedList<decimal, decimal> GetRule(string priceScale)
        {
            SortedList<decimal, decimal> rule;
            string name;
            if (priceScale == null)
                return null;
            if (Rules_.TryGetValue(priceScale, out rule))
                return rule;
            if (RuleMap_.TryGetValue(priceScale, out name) && Rules_.TryGetValue(name, out rule))
                return rule;
            LastMessage = string.Format("無此規則: {0}", priceScale);
            return null;
        }

        /// <summary>
        /// Index of the band holding p (lower bound &lt;= p), or for the downward side the band
        /// just below p (lower bound &lt; p); -1 when there is none.
        /// </summary>
        static int FindBand(SortedList<decimal, decimal> rule, decimal p, bool below)
        {
            for (int idx = rule.Count - 1; idx >= 0; idx--)
            {
                if (below ? rule.Keys[idx] < p : rule.Keys[idx] <= p)
                    return idx;
            }
            return -1;
        }

        /// <summary>
        /// Trimmed lines; any '\0' characters and a BOM are dropped.
        /// </summary>
        static IEnumerable<string> ReadLines(string text)
        {
            if (text == null)
                yield break;
            foreach (string line in text.Replace("\0", string.Empty).Replace("\uFEFF", string.Empty).Split('\n'))
                yield return line.Trim();
        }
    }
}
