/*
 * Reads the tick rule file RuleTwf.txt from the application's startup folder as UTF-8 and gives it
 * to a TickHelper. It then rounds prices, or moves them by a number of ticks, using each symbol's
 * price scale from BaseTradingCenter. Any exception while reading or setting the rule is
 * swallowed, which leaves IsReady false.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Fenvivia
{
    /// <summary>
    /// 以台灣期貨準則給予Tick Price 下單使用!
    /// 本類別會於工作目錄中必須有名為RuleTwf.txt之規則設定檔!
    /// </summary>
    class TwfTickHelper : ITickHelper, IDisposable
    {
        /// <summary>
        /// 單偏設定檔名
        /// </summary>
        public const string RuleFileName = "RuleTwf.txt";

        TickHelper helper;
        string TwfRuleSetting;
        Action<ITickHelper> SettingResultCallback;
        bool disposed;

        public TwfTickHelper()
            : this(null)
        {
        }
        public TwfTickHelper(Action<ITickHelper> settingResultCallback)
        {
            try
            {

                // 1.load rule file from disk
                TwfRuleSetting = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(Application.StartupPath, RuleFileName)));

                helper = new TickHelper();
                helper.SetRule(TwfRuleSetting);

				// Set only when both the file read and SetRule succeed.
				IsReady = true;

            }
            catch
            {
            }

        }

        public double CheckPrice(double price, string symbolNo, bool useHighTickPri)
        {
            string priceScale;
            // A symbol whose price scale cannot be found gets its price back unchanged.
            if (!BaseTradingCenter.QuerySymbolPriceScale(symbolNo, out priceScale))
                return price;
            return helper.CheckPrice(price, priceScale, useHighTickPri);
        }

        public double CheckPrice(double price, string symbolNo)
        {
            return CheckPrice(price, symbolNo, false);
        }

        public double AddTick(double price, string symbolNo, int tickNum)
        {
            string priceScale;
            if (!BaseTradingCenter.QuerySymbolPriceScale(symbolNo, out priceScale))
                return price;
            return helper.AddTick(price, priceScale, tickNum);
        }

        public bool IsReady { get; private set; }

        public string LastMessage { get; private set; }

        ~TwfTickHelper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposing only sets the flag; no resource is released.
            if (disposed)
                return;
            disposed = true;
        }

    }
}
