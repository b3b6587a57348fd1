// Stand-in for the charting host: the host's part of the order API and no more. It starts the
// trading center as Program.Main does, creates one trader, places, changes and cancels the orders
// given on its command line, and prints every IAPTraderHandler callback. The connection and the
// strategy come from the registry the program saved (Software\Fenvivia).
// Usage: mono HostExample.exe <apSymbolID or ""> [option|step]...
//   options: strategy=NAME  acc=BRANCH-ACNO-SUB (trader's fixed account)  oacc=BRANCH-ACNO-SUB (on the order)
//            sym=SYMBOL/MARKET (the order's symbol, for a trader on an empty symbol)
//   steps:   buy:QTY:L600 | sell:QTY:M600 (market, reference 600) | buy:QTY:S600 (stop) | buy:QTY:T600/602 (stop limit)  (order N = Nth placed)
//            chg:N:PRICE   cxl:N   rel:N (RemoveDisabledOrder)   wait:SECS
//   007 (the host's part): login=USER:PASSWORD [drm="HOST:PORT SHA1"] logs in first and ends if refused;
//            a symbol "CATEGORY|EXCHANGE|NAME|YYYY/MM/DD|BIGPOINTVALUE|ROOT" is the host's symbol info (MCTPTools).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ATPluginInterface;
using Fenvivia;
using MCTP;

namespace HostExample
{
    class Host : IAPTraderHandler
    {
        static void Print(string what, APOrder o, BrokerOrder b, string more)
        {
            Console.WriteLine("{0} #{1} {2} {3}{4}", what, o == null ? 0 : o.APOrderID, o == null ? "" : o.OrderStatus.ToString(),
                b == null ? "" : string.Format("[{0} {1} {2} ${3}x{4} {5} {6}] ", b.AccRec, b.Symbol, b.Side, b.OrigPrice, b.OrigQuantity, b.OrderStatus, b.OrigEType), more);
        }
        public void OnAPTraderDispose(APTrader trader) { Console.WriteLine("OnAPTraderDispose {0}", trader.APTraderID); }
        public void OnOrderReject(APTrader t, bool changed, APOrder o, BrokerOrder b) { Print("OnOrderReject", o, b, o.LastMessage); }
        public void OnOrderSubmitted(APTrader t, bool changed, APOrder o, BrokerOrder b) { Print("OnOrderSubmitted", o, b, ""); }
        public void OnOrderCanceled(APTrader t, bool changed, APOrder o, BrokerOrder b, int qty) { Print("OnOrderCanceled", o, b, "canceled " + qty); }
        public void OnOrderFilled(APTrader t, bool changed, APOrder o, BrokerOrder b, int qty, double amount)
        { Print("OnOrderFilled", o, b, string.Format("filled {0} @ {1} (avg {2}, total {3})", qty, amount / qty, o.AvgFillPrice, o.APFilledQuantity)); }
        public void OnOrderMessage(APTrader t, APOrder o, BrokerOrder b, MessageLevel level, string msg) { Print("OnOrderMessage", o, b, level + ": " + msg); }
        public void OnOrderTDayChanged(APTrader t, bool changed, APOrder o, BrokerOrder b, int qty) { Print("OnOrderTDayChanged", o, b, "working " + qty); }

        static BrokerConnectionsTradingCenter tc;
        static APTrader trader;
        static List<APOrder> orders = new List<APOrder>();
        static Queue<string> steps = new Queue<string>();
        static Dictionary<string, string> opts = new Dictionary<string, string>();
        static DateTime connectBy = DateTime.Now.AddSeconds(20), nextStep;
        static bool disconnecting;

        static AccRec Acc(string key, TraderAdditionalParams p)
        {
            string[] a = key.Split('-');
            if (p != null) { p.BranchID = a[0]; p.AcNo = a[1]; p.SubAcNo = a[2]; return null; }
            return AccRec.FetchAccRec(AccMarket.All, a[0], a[1], a[2], string.Empty);
        }

        [STAThread]
        static void Main(string[] args)
        {
            foreach (string a in args)
                if (a.Contains("=")) opts[a.Substring(0, a.IndexOf('='))] = a.Substring(a.IndexOf('=') + 1);
                else if (a != args[0]) steps.Enqueue(a);

            string v;
            if (opts.TryGetValue("login", out v) && !Login(v)) return;
            // A trader's symbol given as the host's symbol info (MCTPTools.MakeMCSymbolID's form) is made into the
            // trader's symbol as the host's plug-in would: a stock by its name, others by the exchange's code.
            if (args[0].Contains("|"))
            {
                MTPA_MCSymbolInfo2 info = MCTPTools.StringConvert2MCSymbol(args[0]);
                args[0] = MCTPTools.IsStockCategory(info.SymbolCategory) ? info.SymbolName : MCTPTools.ParseWashSymbol(info.SymbolName, info.SymbolExchange);
                Console.WriteLine("Host symbol {0} {1} {2:yyyy/MM/dd} -> {3}", info.SymbolExchange, info.SymbolName, info.SymbolExpiry, args[0]);
            }

            // As Program.Main: the exit-method creaters, the trading center, the plug-in, Initialize.
            EMethodCreater_EAuto.Register();
            EMethodCreater_ClearInv.Register();
            EMethodCreater_OrigEType.Register();
            EMethodCreater_DayTrade.Register();
            string logPath = Path.Combine(Application.StartupPath, "Log");
            tc = new BrokerConnectionsTradingCenter(@"Software\Fenvivia", logPath, "Fenvivia", SystemIcons.Application, "Fenvivia", false);
            Almedor.PELRATOR.BrokerLoader.Load(tc, "SorBroker.dll");
            tc.Initialize();

            Timer timer = new Timer { Interval = 500 };
            timer.Tick += delegate { Step(args[0]); };
            timer.Start();
            Application.Run();
            tc.Uninitialize();
        }

        // The host's broker login (007): drm="HOST:PORT SHA1" as the DRM stand-in prints it points the login at it.
        static bool Login(string userPassword)
        {
            string v, mcname, mcpw;
            if (opts.TryGetValue("drm", out v))
            {
                BaseImplMCTP.DomainName = v.Split(' ')[0];
                System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, err) => cert.GetCertHashString() == v.Split(' ')[1];
            }
            // Each refusal shows a message box: print its text (Mono's box keeps it in msgbox_text) and close it as the user's OK would.
            Timer ok = new Timer { Interval = 500 };
            ok.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(w => w.Text == BrokerLogin.caption).ToList())
                {
                    Console.WriteLine("{0}: {1}", f.Text, f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(f));
                    f.Close();
                }
            };
            ok.Start();
            string[] a = userPassword.Split(':');
            bool done = new BaseImplMCTP().Login(0, a[0], a[1], out mcname, out mcpw);
            ok.Stop();
            Console.WriteLine("Login({0}): {1} {2}", a[0], done, mcname);
            return done;
        }

        static void Step(string apSymbolID)
        {
            string msg, v;
            if (trader == null)
            {
                TraderAdditionalParams p = new TraderAdditionalParams();
                if (opts.TryGetValue("strategy", out v)) p.StrategyName = v;
                if (opts.TryGetValue("acc", out v)) Acc(v, p);
                trader = tc.CreateTrader(1, p, apSymbolID, out msg);
                Console.WriteLine("CreateTrader({0}): {1} {2}", apSymbolID, trader == null ? "null" : trader.GetType().Name, msg);
                if (trader == null) { Application.Exit(); return; }
                trader.TraderHandler = new Host();
                return;
            }
            if (disconnecting)
            {
                if (tc.ConnectionState == BrokerConnectionState.Idle || DateTime.Now > connectBy) Application.Exit();
                return;
            }
            if (tc.ConnectionState != BrokerConnectionState.ConnectionReady && DateTime.Now < connectBy) return;
            if (DateTime.Now < nextStep) return;
            nextStep = DateTime.Now.AddSeconds(1);
            if (steps.Count == 0)
            {
                // As the tests: disconnect first, so that no callback of the client waits on this thread after it.
                trader.Dispose();
                tc.Disconnect();
                disconnecting = true;
                connectBy = DateTime.Now.AddSeconds(10);
                return;
            }
            string[] s = steps.Dequeue().Split(':');
            Console.WriteLine("--- {0} (connection {1})", string.Join(":", s), tc.ConnectionState);
            bool onOld = s[0] == "chg" || s[0] == "cxl" || s[0] == "rel";
            APOrder old = onOld ? orders[int.Parse(s[1]) - 1] : null;
            if (onOld && old == null) { Console.WriteLine("no order {0}", s[1]); return; }
            switch (s[0])
            {
                case "buy":
                case "sell":
                    SNewOrder o = new SNewOrder();
                    o.Side_ = s[0] == "buy" ? OrderSide.Buy : OrderSide.Sell;
                    o.Quantity_ = int.Parse(s[1]);
                    o.PType_ = s[2][0] == 'M' ? OrderPType.Market : s[2][0] == 'S' ? OrderPType.Stop : s[2][0] == 'T' ? OrderPType.StopLimit : OrderPType.Limit;
                    string[] prices = s[2].Substring(1).Split('/');
                    o.Price_ = double.Parse(prices[0]);
                    if (prices.Length > 1) o.StopLimitPrice_ = double.Parse(prices[1]);
                    o.EType_ = OrderEType.Entry;
                    o.APSymbolID_ = apSymbolID;
                    if (opts.TryGetValue("oacc", out v)) o.Acc_ = Acc(v, null);
                    if (opts.TryGetValue("sym", out v))
                        o.Symbol_ = new SymbolOrderKey(v.Split('/')[0], SymbolMarketManager.GetSymbolMarketByDesp(v.Split('/')[1]), null);
                    APOrder apOrder;
                    int id = trader.PlaceOrder(ref o, out apOrder, out msg);
                    orders.Add(apOrder);
                    Console.WriteLine("PlaceOrder -> #{0} {1} {2}", id, apOrder == null ? "null" : apOrder.APOrderType + " " + apOrder.OrderStatus, msg);
                    break;
                case "chg":
                    old.ChgPri(OrderPType.Limit, double.Parse(s[2]));
                    break;
                case "cxl":
                    Console.WriteLine("CancelOrder -> {0}", trader.CancelOrder(old.APOrderID));
                    break;
                case "rel":
                    Console.WriteLine("RemoveDisabledOrder -> {0}", trader.RemoveDisabledOrder(old.APOrderID));
                    break;
                case "wait":
                    nextStep = DateTime.Now.AddSeconds(double.Parse(s[1]));
                    break;
            }
        }
    }
}
