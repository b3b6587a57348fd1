/*
 * Loads RuleTws.txt from the startup folder into a TickHelper and rounds or steps prices with each
 * symbol's price scale from BaseTradingCenter. A failed read or SetRule is swallowed and leaves
 * IsReady false. It also keeps a flag-based setting state: SetState ORs RuleReady and TwsKindReady
 * into State. On first reaching AllReady it applies the rule and map strings through helper.Set,
 * copies LastMessage, sets IsReady and calls SettingResultCallback. A move to Fail calls that
 * callback only if the helper is not yet ready.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace Fenvivia
{
    /// <summary>
    /// 以台灣證券準則給予Tick Price 下單使用!
    /// 本類別會於工作目錄中必須有名為RuleTws.txt之規則設定檔!
    /// </summary>
    class TwsTickHelper : ITickHelper, IDisposable
    {
        /// <summary>
        /// 單偏設定檔名
        /// </summary>
        public const string RuleFileName = "RuleTws.txt";

		System.Collections.Generic.SortedDictionary< string,string> TWSKindMap = new SortedDictionary<string, string>();
        TickHelper helper;
        string RuleSetting, RuleMapSetting;
        Action<ITickHelper> SettingResultCallback;
        bool disposed;

        [Flags]
        public enum TickHelperSettingState
        {
            /// <summary>
            /// AllReady is RuleReady | TwsKindReady (1 | 2 = 3), and Fail is a separate bit.
            /// </summary>
            Idle = 0,
            RuleReady = 1,
            TwsKindReady = 2,
            Fail = 1024,
            AllReady = 3,
        }

        public TickHelperSettingState State { get; private set; }

        public TwsTickHelper()
            : this(null)
        {

        }
        public TwsTickHelper(Action<ITickHelper> settingResultCallback)
        {
            string S = string.Empty;
            try
            {

                // 1.load rule file from disk
                S = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(Application.StartupPath, RuleFileName)));
                RuleSetting = S;

                helper = new TickHelper();
                helper.SetRule(S);

                IsReady = true;

            }
            catch (Exception)
            {
            }

        }

        void CheckDoSetting()
        {
            // Nothing happens until both the rule and map strings are non-null.
            if (RuleSetting == null || RuleMapSetting == null)
                return;
            SetState(TickHelperSettingState.RuleReady);
        }

        void SetState(TickHelperSettingState state)
        {
            // oldState makes the setting and callbacks run only on the step into AllReady or Fail.
            // From RuleReady (1), adding TwsKindReady gives 3 and applies the setting; adding
            // RuleReady again leaves 3 and does nothing.
            var oldState = State;
            switch (state)
            {
                // Idle and Fail replace the whole value, while other flags are ORed in. So ORing
                // RuleReady onto Fail gives 1025, which is neither AllReady nor Fail.
                case TickHelperSettingState.Idle:
                case TickHelperSettingState.Fail:
                    State = state;
                    break;
                default:
                    State |= state;
                    break;
            }
            if (State == TickHelperSettingState.AllReady && oldState != TickHelperSettingState.AllReady)
            {
                // do setting!
                helper.Set(RuleSetting, RuleMapSetting);
                LastMessage = helper.LastMessage;
                IsReady = true;
                if (SettingResultCallback != null)
                    SettingResultCallback(this);
            }
            else if (State == TickHelperSettingState.Fail && oldState != TickHelperSettingState.Fail
                && !IsReady)
            {
                // do fail!
                if (SettingResultCallback != null)
                    SettingResultCallback(this);
            }
        }

        public double CheckPrice(double price, string symbolNo, bool useHighTickPri)
        {
            string priceScale;
            // An unknown price scale returns the price unchanged.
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

        ~TwsTickHelper()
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
            // Only sets the flag; nothing is released.
            if (disposed)
                return;
            disposed = true;
        }
    }
}
