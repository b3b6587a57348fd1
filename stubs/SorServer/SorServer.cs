// Stand-in for the broker's order-routing server, for the stand-in client in stubs/SorClient: a
// plain line-protocol server on loopback (PROTOCOL.txt). It logs users in from accounts.txt,
// reports their accounts, acks and reports new orders and cancels, fills what its PRICE rule
// matches (accounts.txt), rejects what it cannot take, and answers position and order queries
// from the orders and fills it has seen.
// Usage: mono SorServer.exe [port] [data file]   (default 7000, accounts.txt beside the program)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SorServer
{
    class Acc
    {
        public string User, BrkNo, IvacNo, SubacNo, Name, Cert;
        public int Mkt;
        public string Key { get { return BrkNo + "-" + IvacNo + "-" + SubacNo; } }
    }

    class Order
    {
        public string OrdKey, AccKey, Symbol, Exchg, Side, Side2, PriType, Pri;
        public int Mkt, Qty, Leaves, Cum, TDay;
        public double CumAmt;
    }

    class Program
    {
        static readonly object Lock_ = new object();
        static readonly Dictionary<string, string> Users_ = new Dictionary<string, string>();
        static readonly List<Acc> Accs_ = new List<Acc>();
        static readonly Dictionary<string, double> Prices_ = new Dictionary<string, double>();
        static readonly List<Order> Orders_ = new List<Order>();
        /// <summary>Net position (buy +, sell -) by account key, then "symbol\texchange\tmarket".</summary>
        static readonly Dictionary<string, Dictionary<string, int>> Pos_ = new Dictionary<string, Dictionary<string, int>>();
        static int OrdSeq_;

        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7000;
            string data = args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt");
            LoadData(data);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SorServer: listening on 127.0.0.1:{0}, {1} users, {2} accounts", port, Users_.Count, Accs_.Count);
            for (;;)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                var th = new Thread(() => Serve(tcp));
                th.IsBackground = true;
                th.Start();
            }
        }

        static int ParseMkts(string s)
        {
            int m = 0;
            foreach (var t in s.Split('+'))
            {
                switch (t.Trim())
                {
                    case "TwStk": m |= 1; break;
                    case "TwFut": m |= 2; break;
                    case "FrStk": m |= 4; break;
                    case "FrFut": m |= 8; break;
                    case "CnFut": m |= 16; break;
                }
            }
            return m;
        }

        static void LoadData(string path)
        {
            foreach (var raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                string[] f = line.Split('|');
                switch (f[0])
                {
                    case "USER": Users_[f[1]] = f[2]; break;
                    case "ACC":
                        Accs_.Add(new Acc { User = f[1], BrkNo = f[2], IvacNo = f[3], SubacNo = f[4], Name = f[5], Mkt = ParseMkts(f[6]), Cert = f.Length > 7 ? f[7] : string.Empty });
                        break;
                    case "PRICE": Prices_[f[1]] = double.Parse(f[2], CultureInfo.InvariantCulture); break;
                }
            }
        }

        static string Clean(string s) { return (s ?? string.Empty).Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ').Replace('\x01', ' ').Replace('\x02', ' ').Replace('\x03', ' '); }

        static Dictionary<string, string> KeyValues(IEnumerable<string> pairs)
        {
            var kv = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in pairs)
            {
                int i = p.IndexOf('=');
                if (i > 0) kv[p.Substring(0, i)] = p.Substring(i + 1);
            }
            return kv;
        }
        static string Get(Dictionary<string, string> kv, string key)
        {
            string v;
            return kv.TryGetValue(key, out v) ? v : string.Empty;
        }

        class Session
        {
            public StreamWriter W;
            public string User;
            public void Send(string line)
            {
                lock (this) W.WriteLine(line);
                Console.WriteLine("-> " + line.Replace('\x01', '|').Replace('\x02', '#').Replace('\x03', ';'));
            }
        }

        static void Serve(TcpClient tcp)
        {
            var ses = new Session();
            try
            {
                var stream = tcp.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                ses.W = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Console.WriteLine("<- " + line.Replace('\x01', '|'));
                    string[] f = line.Split('\t');
                    if (f[0] == "LOGIN" && f.Length >= 3)
                    {
                        string pass;
                        if (!Users_.TryGetValue(f[1], out pass) || pass != f[2])
                        {
                            ses.Send("CONN\t登入失敗: 帳號或密碼錯誤");
                            break;
                        }
                        ses.User = f[1];
                        ses.Send("CONN\t");
                        foreach (var a in Accs_.Where(a => a.User == ses.User))
                            ses.Send(string.Join("\t", "ACC", a.Mkt.ToString(), a.BrkNo, a.IvacNo, a.SubacNo, Clean(a.Name), Clean(a.Cert)));
                        ses.Send("READY");
                    }
                    else if (f[0] == "REQ" && f.Length >= 4 && ses.User != null)
                    {
                        lock (Lock_) OnRequest(ses, f[1], f[2], f[3]);
                    }
                }
            }
            catch (IOException) { }
            finally { tcp.Close(); }
        }

        static Acc FindAcc(Session ses, string brk, string ivac, string subac)
        {
            return Accs_.FirstOrDefault(a => a.User == ses.User && a.BrkNo == brk && a.IvacNo == ivac && a.SubacNo == subac);
        }

        static void OnRequest(Session ses, string reqid, string msgCode, string text)
        {
            if (msgCode == "128")
            {
                OnTask(ses, reqid, text);
                return;
            }
            var kv = KeyValues(text.Split('\x01'));
            Acc acc = FindAcc(ses, Get(kv, "BrkNo"), Get(kv, "IvacNo"), Get(kv, "SubacNo"));
            if (acc == null)
            {
                ses.Send(string.Join("\t", "ACK", reqid, msgCode, "E01", "帳號不存在"));
                return;
            }
            if (msgCode == "257") NewOrder(ses, reqid, msgCode, kv, acc);
            else if (msgCode == "258") Cancel(ses, reqid, msgCode, kv, acc);
            else ses.Send(string.Join("\t", "ACK", reqid, msgCode, "E99", "不支援的要求"));
        }

        static void NewOrder(Session ses, string reqid, string msgCode, Dictionary<string, string> kv, Acc acc)
        {
            int mkt, qty;
            int.TryParse(Get(kv, "Mkt"), out mkt);
            int.TryParse(Get(kv, "Qty"), out qty);
            string side = Get(kv, "Side"), ptype = Get(kv, "PriType"), pri = Get(kv, "Pri");
            double dpri;
            string err = null;
            if ((mkt & acc.Mkt) == 0 || mkt == 0) err = "帳號不可交易此市場";
            else if (string.IsNullOrEmpty(Get(kv, "Symbol"))) err = "商品代號錯誤";
            else if (side != "B" && side != "S") err = "買賣別錯誤";
            else if (qty <= 0) err = "數量錯誤";
            else if (ptype != "M" && !double.TryParse(pri, NumberStyles.Float, CultureInfo.InvariantCulture, out dpri)) err = "價格錯誤";
            if (err != null)
            {
                ses.Send(string.Join("\t", "ACK", reqid, msgCode, "E02", err));
                return;
            }
            var ord = new Order
            {
                OrdKey = "S" + (++OrdSeq_).ToString("00000"), AccKey = acc.Key, Mkt = mkt,
                Symbol = Get(kv, "Symbol"), Exchg = Get(kv, "Exchg"), Side = side, Side2 = Get(kv, "Side2"), PriType = ptype, Pri = pri,
                Qty = qty, Leaves = qty, TDay = int.Parse(DateTime.Today.ToString("yyyyMMdd")),
            };
            Orders_.Add(ord);
            ses.Send(string.Join("\t", "ACK", reqid, msgCode, "0", ord.OrdKey));
            ses.Send("RPT\t" + Report(ord, "New", string.Empty));
            TryFill(ses, ord);
        }

        /// <summary>Fill rule: a market order, a limit buy at or above, or a limit sell at or below the
        /// symbol's PRICE fills whole at that price. Stop orders are not triggered.</summary>
        static void TryFill(Session ses, Order ord)
        {
            double refPri, pri;
            if (!Prices_.TryGetValue(ord.Symbol, out refPri)) return;
            bool match;
            if (ord.PriType == "M") match = true;
            else if (ord.PriType == "L" && double.TryParse(ord.Pri, NumberStyles.Float, CultureInfo.InvariantCulture, out pri))
                match = ord.Side == "B" ? pri >= refPri : pri <= refPri;
            else match = false;
            if (!match) return;
            int qty = ord.Leaves;
            ord.Cum += qty;
            ord.CumAmt += qty * refPri;
            ord.Leaves = 0;
            Dictionary<string, int> pos;
            if (!Pos_.TryGetValue(ord.AccKey, out pos)) Pos_[ord.AccKey] = pos = new Dictionary<string, int>();
            // A spread LEG1/CODE books leg 1 with Side and leg 2 (LEG1's month code replaced by CODE) with Side2
            string[] legs = ord.Symbol.Split('/');
            var books = legs.Length == 2
                ? new[] { Tuple.Create(legs[0], ord.Side), Tuple.Create(legs[0].Remove(legs[0].Length - 2) + legs[1], ord.Side2) }
                : new[] { Tuple.Create(ord.Symbol, ord.Side) };
            foreach (var book in books)
            {
                string key = book.Item1 + "\t" + ord.Exchg + "\t" + ord.Mkt;
                int cur;
                pos.TryGetValue(key, out cur);
                pos[key] = cur + (book.Item2 == "B" ? qty : -qty);
            }
            ses.Send("RPT\t" + Report(ord, "Fill", string.Empty));
        }

        static void Cancel(Session ses, string reqid, string msgCode, Dictionary<string, string> kv, Acc acc)
        {
            string key = Get(kv, "OrdKey");
            Order ord = Orders_.FirstOrDefault(o => o.OrdKey == key && o.AccKey == acc.Key);
            if (ord == null)
            {
                ses.Send(string.Join("\t", "ACK", reqid, msgCode, "E03", "委託不存在"));
                return;
            }
            if (ord.Leaves <= 0)
            {
                ses.Send(string.Join("\t", "ACK", reqid, msgCode, "E04", "委託已無剩餘量"));
                return;
            }
            ses.Send(string.Join("\t", "ACK", reqid, msgCode, "0", ord.OrdKey));
            ord.Leaves = 0;
            ses.Send("RPT\t" + Report(ord, "Cxl", string.Empty));
        }

        static string Report(Order o, string kind, string msg)
        {
            string[] acc = o.AccKey.Split('-');
            return string.Join("\x01",
                "OrdKey=" + o.OrdKey, "TDay=" + o.TDay, "BrkNo=" + acc[0], "IvacNo=" + acc[1], "SubacNo=" + acc[2],
                "Symbol=" + o.Symbol, "Exchg=" + o.Exchg, "Side=" + o.Side, "PriType=" + o.PriType, "Pri=" + o.Pri,
                "OrdQty=" + o.Qty, "LeavesQty=" + o.Leaves, "CumQty=" + o.Cum,
                "CumAmt=" + o.CumAmt.ToString(CultureInfo.InvariantCulture), "Kind=" + kind, "Msg=" + Clean(msg));
        }

        static string Table(string display, string[] fields, IEnumerable<string[]> recs)
        {
            var sb = new StringBuilder(Clean(display));
            sb.Append('\x03').Append(string.Join("\x01", fields));
            foreach (var r in recs)
                sb.Append('\x03').Append(string.Join("\x01", r.Select(Clean)));
            return sb.ToString();
        }

        static void OnTask(Session ses, string reqid, string text)
        {
            string[] parts = text.Split('\x01');
            string workID = parts[0].Length >= 5 ? parts[0].Substring(5) : parts[0];
            string task = parts.Length > 1 ? parts[1] : string.Empty;
            var kv = KeyValues(parts.Skip(2));
            Acc acc = FindAcc(ses, Get(kv, "bkno"), Get(kv, "ivac"), Get(kv, "subac"));
            string table;
            if (acc == null)
                table = Table(task, new[] { "ERRMSG" }, new[] { new[] { "帳號不存在" } });
            else
            {
                Dictionary<string, int> pos;
                if (!Pos_.TryGetValue(acc.Key, out pos)) pos = new Dictionary<string, int>();
                // A position query answers the positions of its market only (an account may hold several).
                string mkt = task == "QINVS" ? "1" : task == "QINV" ? "2" : "8";
                var held = pos.Where(p => p.Value != 0 && p.Key.Split('\t')[2] == mkt).Select(p => new { Symb = p.Key.Split('\t')[0], Exg = p.Key.Split('\t')[1], Qty = p.Value }).ToList();
                switch (task)
                {
                    case "QINVS":
                        table = Table(task, new[] { "unikey", "SIDE", "OQTY" },
                            held.Select(p => new[] { p.Symb, p.Qty > 0 ? "B" : "S", Math.Abs(p.Qty).ToString() }));
                        break;
                    case "QINV":
                        table = Table(task, new[] { "SYMB", "SIDE", "OQTY", "FutNo", "TotalBid", "TotalAsk" },
                            held.Select(p => new[] { p.Symb, p.Qty > 0 ? "B" : "S", Math.Abs(p.Qty).ToString(),
                                p.Symb, Math.Max(p.Qty, 0).ToString(), Math.Max(-p.Qty, 0).ToString() }));
                        break;
                    case "QINVF":
                        table = Table(task, new[] { "COMNO", "COMYM", "CALLPUT", "STKPRC", "EXG", "BTRDQTY", "STRDQTY" },
                            held.Select(p =>
                            {
                                string[] s = p.Symb.Split('.');
                                return new[] { s[0], s.Length > 1 ? s[1] : string.Empty, string.Empty, string.Empty, p.Exg,
                                    Math.Max(p.Qty, 0).ToString(), Math.Max(-p.Qty, 0).ToString() };
                            }));
                        break;
                    case "sgtp.account.openPositions":
                        table = Table(task, new[] { "SYMBOL", "LONG" },
                            held.Select(p => new[] { p.Exg.Length > 0 ? p.Symb + "." + p.Exg : p.Symb, p.Qty.ToString() }));
                        break;
                    case "QORD":
                        var ords = Orders_.Where(o => o.AccKey == acc.Key).ToList();
                        foreach (var o in ords)
                            ses.Send("RPT\t" + Report(o, o.Cum > 0 ? "Fill" : (o.Leaves == 0 ? "Cxl" : "New"), string.Empty));
                        table = Table(task, new[] { "OrdKey", "Symbol", "Side", "OrdQty", "LeavesQty", "CumQty" },
                            ords.Select(o => new[] { o.OrdKey, o.Symbol, o.Side, o.Qty.ToString(), o.Leaves.ToString(), o.Cum.ToString() }));
                        break;
                    default:
                        table = Table(task, new[] { "ERRMSG" }, new[] { new[] { "不支援的查詢: " + task } });
                        break;
                }
            }
            ses.Send(string.Join("\t", "RES", reqid, workID + "\x02" + table));
        }
    }
}
