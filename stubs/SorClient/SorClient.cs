// Stand-in for the native order-routing client library that 001_SorApi was linked with: the global
// Module1 functions, the TSorClient/CSor* handles and ESorAccMkt, written from their callers in 001
// (Sors/*.cs, SorApi/*.cs). It talks a line protocol over TCP (loopback) to the stand-in order
// server in stubs/SorServer (see PROTOCOL.txt there). Handles live in native memory
// (Marshal.AllocHGlobal): the first pointer-sized slot of a handle is the address of the object it
// stands for (its own address, or 0 for "none"), as the callers read it. A client handle has two
// slots: the first is non-zero while the handle owns the client (the managed wrapper zeroes it to
// release the client), the second is the client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

/// <summary>Markets of an account (bit flags).</summary>
[Flags]
public enum ESorAccMkt
{
    esorAccNone = 0,
    esorAccTwStk = 0x01,
    esorAccTwFut = 0x02,
    esorAccFrStk = 0x04,
    esorAccFrFut = 0x08,
    esorAccCnFut = 0x10,
}

public struct CSorClient { public IntPtr Owns_; public IntPtr Impl_; }
/// <summary>A second handle over a client (the managed wrapper's); Owns_ is zeroed to release it.</summary>
public struct CSorClientAux { public IntPtr Owns_; public IntPtr Impl_; }
public struct TSorClient { public IntPtr Owns_; public IntPtr Impl_; }
public struct CSorTaskResult { public IntPtr Impl_; }
public struct CSorTable { public IntPtr Impl_; }
public struct CSorFields { public IntPtr Impl_; }
public struct CSorField { public IntPtr Impl_; }
public struct CSorProperties { public IntPtr Impl_; }

/// <summary>One account the server reported after login.</summary>
public unsafe struct CSorAcc
{
    public ESorAccMkt Mkt;
    public sbyte* BrkNo;
    public sbyte* IvacNo;
    public sbyte* SubacNo;
    public sbyte* Name;
    public sbyte* Cert;
}

/// <summary>New order / cancel request; C strings in fixed buffers (sizes are the Len* constants).</summary>
public unsafe struct TSorOrdReq
{
    public const int LenBrkNo = 16, LenAcc = 24, LenSymbol = 64, LenExchg = 16, LenCode = 4, LenPri = 32, LenQty = 16, LenOrdKey = 32, LenDigSgn = 8192;
    public ESorAccMkt Mkt;
    public fixed sbyte BrkNo[LenBrkNo];
    public fixed sbyte IvacNo[LenAcc];
    public fixed sbyte SubacNo[LenAcc];
    public fixed sbyte Symbol[LenSymbol];
    public fixed sbyte Exchg[LenExchg];
    /// <summary>B or S; Side2 is the second leg of a spread (empty otherwise).</summary>
    public fixed sbyte Side[LenCode];
    public fixed sbyte Side2[LenCode];
    /// <summary>M market, L limit, S stop market, T stop limit.</summary>
    public fixed sbyte PriType[LenCode];
    public fixed sbyte Pri[LenPri];
    public fixed sbyte Pri2[LenPri];
    public fixed sbyte Qty[LenQty];
    /// <summary>R (rest of day), I (IOC), F (FOK).</summary>
    public fixed sbyte TIF[LenCode];
    public fixed sbyte OrdKey[LenOrdKey];
    public fixed sbyte DigSgn[LenDigSgn];
}

public unsafe delegate void FnSorConnect(CSorClient* sender, void* userdata, sbyte* errmsg);
public unsafe delegate void FnSorApReady(CSorClient* sender, void* userdata);
public unsafe delegate void FnSorTaskResult(CSorClient* sender, void* userdata, CSorTaskResult* taskResult);
public unsafe delegate void FnSorChgPassResult(CSorClient* sender, void* userdata, sbyte* user, sbyte* result);
public unsafe delegate void FnSorRequestAck(CSorClient* sender, void* userdata, int msgCode, sbyte* result);
public unsafe delegate void FnSorReport(CSorClient* sender, void* userdata, sbyte* result);
public unsafe delegate void FnSorUnknownMsgCode(CSorClient* sender, void* userdata, int msgCode, sbyte* pkptr, int pksz);
public unsafe delegate void FnSorClientDelete(CSorClient* sender, void* userdata);

/// <summary>Callbacks of a client; any may be null.</summary>
public class TSorClientEvents
{
    public FnSorConnect OnSorConnect;
    public FnSorApReady OnSorApReady;
    public FnSorTaskResult OnSorTaskResult;
    public FnSorChgPassResult OnSorChgPassResult;
    public FnSorRequestAck OnSorRequestAck;
    public FnSorReport OnSorReport;
    public FnSorUnknownMsgCode OnSorUnknownMsgCode;
    public FnSorClientDelete OnSorClientDelete;
}

public static unsafe class Module1
{
    /// <summary>Request message code of a task (query) request.</summary>
    public const uint MsgTask = 128;
    public const uint MsgNewOrder = 0x101;
    public const uint MsgCancel = 0x102;
    /// <summary>Client states (SorApi.SorClientState has the same values).</summary>
    public const int StIdle = 0, StConnecting = 1, StConnected = 2, StApReady = 3, StLinkBroken = 4;

    //==== handles ====
    static readonly Dictionary<IntPtr, object> Objs_ = new Dictionary<IntPtr, object>();
    static readonly IntPtr NoneHandle_ = NewBlock(IntPtr.Zero);

    static IntPtr NewBlock(IntPtr slot)
    {
        IntPtr p = Marshal.AllocHGlobal(IntPtr.Size);
        *(IntPtr*)p = slot;
        return p;
    }
    internal static IntPtr NewHandle(object obj)
    {
        IntPtr p = NewBlock(IntPtr.Zero);
        *(IntPtr*)p = p;
        lock (Objs_) Objs_[p] = obj;
        return p;
    }
    internal static void FreeHandle(IntPtr p)
    {
        lock (Objs_) Objs_.Remove(p);
        Marshal.FreeHGlobal(p);
    }
    static T Obj<T>(void* h) where T : class
    {
        if (h == null) return null;
        IntPtr p = *(IntPtr*)h;
        if (p == IntPtr.Zero) return null;
        object o;
        lock (Objs_) Objs_.TryGetValue(p, out o);
        return o as T;
    }
    internal static IntPtr NewCStr(string s)
    {
        byte[] b = Encoding.Default.GetBytes(s ?? string.Empty);
        IntPtr p = Marshal.AllocHGlobal(b.Length + 1);
        Marshal.Copy(b, 0, p, b.Length);
        ((byte*)p)[b.Length] = 0;
        return p;
    }
    static SorCliImpl Cli(void* h)
    {
        if (h == null) return null;
        IntPtr p = ((IntPtr*)h)[1];
        if (p == IntPtr.Zero) return null;
        object o;
        lock (Objs_) Objs_.TryGetValue(p, out o);
        return o as SorCliImpl;
    }
    static IntPtr NewCliBlock(IntPtr owns, IntPtr cli)
    {
        IntPtr p = Marshal.AllocHGlobal(2 * IntPtr.Size);
        ((IntPtr*)p)[0] = owns;
        ((IntPtr*)p)[1] = cli;
        return p;
    }
    static string Str(sbyte* s) { return s == null ? string.Empty : new string(s); }

    //==== client ====
    /// <summary>Creates a client (not connected) that reports to the given callbacks.</summary>
    public static TSorClient* TSorClient_New(TSorClientEvents events, void* userdata)
    {
        var cli = new SorCliImpl();
        cli.Handle = NewCliBlock(IntPtr.Zero, IntPtr.Zero);
        ((IntPtr*)cli.Handle)[0] = ((IntPtr*)cli.Handle)[1] = cli.Handle;
        lock (Objs_) Objs_[cli.Handle] = cli;
        cli.AddSink(cli.Handle, events, userdata);
        return (TSorClient*)cli.Handle;
    }
    /// <summary>Connects to host "ip:port" and logs in; the result comes by OnSorConnect (empty
    /// message = logged in), the accounts then by OnSorApReady. False when host has no port.</summary>
    public static bool CSorClient_Connect(CSorClient* cli, sbyte* host, sbyte* user, sbyte* pass)
    {
        SorCliImpl c = Cli(cli);
        return c != null && c.Connect(Str(host), Str(user), Str(pass));
    }
    /// <summary>A second handle over the client whose callbacks are added to the client's.</summary>
    public static CSorClientAux* CSorClientAux_New(CSorClient* cli, TSorClientEvents events, void* userdata)
    {
        SorCliImpl c = Cli(cli);
        if (c == null) return null;
        IntPtr aux = NewCliBlock(c.Handle, c.Handle);
        c.AddSink(aux, events, userdata);
        return (CSorClientAux*)aux;
    }
    /// <summary>Drops the connection and calls OnSorClientDelete.</summary>
    public static void CSorClient_Disconnect(CSorClient* cli)
    {
        SorCliImpl c = Cli(cli);
        if (c != null) c.Disconnect(true);
    }
    public static int CSorClient_State(CSorClient* cli)
    {
        SorCliImpl c = Cli(cli);
        return c == null ? StIdle : c.State;
    }
    public static bool CSorClient_IsSessionConnected(CSorClient* cli)
    {
        SorCliImpl c = Cli(cli);
        return c != null && c.State >= StConnected && c.State != StLinkBroken;
    }
    /// <summary>Deletes the client the handle refers to (no callback).</summary>
    public static void CSorClient_Delete(CSorClient* cli)
    {
        SorCliImpl c = Cli(cli);
        if (c == null) return;
        if ((IntPtr)cli != c.Handle) ((IntPtr*)cli)[0] = ((IntPtr*)cli)[1] = IntPtr.Zero;
        c.Delete();
    }
    /// <summary>Deleting destructor of an aux handle: removes its callbacks, deletes the client
    /// when the handle still owns it, frees the handle when (flags &amp; 1).</summary>
    public static void* aqf(CSorClientAux* aux, uint flags)
    {
        SorCliImpl c = Cli(aux);
        if (c != null)
        {
            c.RemoveSink((IntPtr)aux);
            if (aux->Owns_ != IntPtr.Zero)
                CSorClient_Delete((CSorClient*)aux);
        }
        if ((flags & 1) != 0) { Marshal.FreeHGlobal((IntPtr)aux); return null; }
        return aux;
    }
    /// <summary>Deleting destructor of a TSorClient: closes and frees the client.</summary>
    public static void* asl(TSorClient* cli, uint flags)
    {
        SorCliImpl c = Cli(cli);
        if (c != null) c.Delete();
        return null;
    }
    /// <summary>Sends a request text under a message code; returns its request number, 0 when not
    /// logged in.</summary>
    public static uint CSorClient_SendSorRequest(CSorClient* cli, uint msgCode, sbyte* reqstr)
    {
        SorCliImpl c = Cli(cli);
        return c == null ? 0u : c.SendRequest(msgCode, Str(reqstr));
    }
    public static uint TSorClient_AccsCount(TSorClient* cli)
    {
        SorCliImpl c = Cli(cli);
        return c == null ? 0u : (uint)c.Accs.Count;
    }
    public static CSorAcc* TSorClient_IndexAcc(TSorClient* cli, uint index)
    {
        SorCliImpl c = Cli(cli);
        return (c == null || index >= c.Accs.Count) ? null : (CSorAcc*)c.Accs[(int)index];
    }
    /// <summary>Sends a new order; returns its request number (0 = not sent).</summary>
    public static uint TSorClient_NewOrder(TSorClient* cli, TSorOrdReq* req)
    {
        return SendOrdReq(cli, MsgNewOrder, req);
    }
    /// <summary>Sends a cancel of req->OrdKey; returns its request number (0 = not sent).</summary>
    public static uint TSorClient_CancelOrder(TSorClient* cli, TSorOrdReq* req)
    {
        return SendOrdReq(cli, MsgCancel, req);
    }
    static uint SendOrdReq(TSorClient* cli, uint msgCode, TSorOrdReq* r)
    {
        SorCliImpl c = Cli(cli);
        if (c == null || r == null) return 0;
        string s = "Mkt=" + ((int)r->Mkt).ToString()
            + "\u0001BrkNo=" + Str(r->BrkNo) + "\u0001IvacNo=" + Str(r->IvacNo) + "\u0001SubacNo=" + Str(r->SubacNo)
            + "\u0001Symbol=" + Str(r->Symbol) + "\u0001Exchg=" + Str(r->Exchg)
            + "\u0001Side=" + Str(r->Side) + "\u0001Side2=" + Str(r->Side2)
            + "\u0001PriType=" + Str(r->PriType) + "\u0001Pri=" + Str(r->Pri) + "\u0001Pri2=" + Str(r->Pri2)
            + "\u0001Qty=" + Str(r->Qty) + "\u0001TIF=" + Str(r->TIF) + "\u0001OrdKey=" + Str(r->OrdKey)
            + "\u0001DigSgn=" + Str(r->DigSgn);
        return c.SendRequest(msgCode, s);
    }

    //==== task result ====
    public static sbyte* CSorTaskResult_OrigResult(CSorTaskResult* tr)
    {
        SorResult r = Obj<SorResult>(tr);
        return r == null ? null : (sbyte*)r.CStr(r.Orig);
    }
    public static sbyte* CSorTaskResult_WorkID(CSorTaskResult* tr)
    {
        SorResult r = Obj<SorResult>(tr);
        return r == null ? null : (sbyte*)r.CStr(r.WorkID);
    }
    public static uint CSorTaskResult_TablesCount(CSorTaskResult* tr)
    {
        SorResult r = Obj<SorResult>(tr);
        return r == null ? 0u : (uint)r.Tables.Count;
    }
    /// <summary>Null when the index is out of range.</summary>
    public static CSorTable* CSorTaskResult_IndexTable(CSorTaskResult* tr, uint index)
    {
        SorResult r = Obj<SorResult>(tr);
        if (r == null || index >= r.Tables.Count) return null;
        return (CSorTable*)r.Tables[(int)index].Handle;
    }
    public static uint CSorTable_RecordsCount(CSorTable* t)
    {
        SorTbl tb = Obj<SorTbl>(t);
        return tb == null ? 0u : (uint)tb.Recs.Count;
    }
    public static CSorFields* CSorTable_Fields(CSorTable* t)
    {
        SorTbl tb = Obj<SorTbl>(t);
        return tb == null ? null : (CSorFields*)tb.FieldsHandle;
    }
    public static CSorProperties* CSorTable_Properties(CSorTable* t)
    {
        SorTbl tb = Obj<SorTbl>(t);
        return tb == null ? null : (CSorProperties*)tb.PropsHandle;
    }
    /// <summary>The cell text, null when the record or field does not exist.</summary>
    public static sbyte* CSorTable_RecordField(CSorTable* t, uint rec, CSorField* fld)
    {
        SorFld f = Obj<SorFld>(fld);
        return f == null ? null : CSorTable_RecordIndexField(t, rec, (uint)f.Index);
    }
    public static sbyte* CSorTable_RecordIndexField(CSorTable* t, uint rec, uint fldIndex)
    {
        SorTbl tb = Obj<SorTbl>(t);
        if (tb == null || rec >= tb.Recs.Count) return null;
        string[] r = tb.Recs[(int)rec];
        return (sbyte*)tb.Owner.CStr(fldIndex < r.Length ? r[fldIndex] : string.Empty);
    }
    public static uint CSorFields_Count(CSorFields* flds)
    {
        SorTbl tb = Obj<SorTbl>(flds);
        return tb == null ? 0u : (uint)tb.Fields.Length;
    }
    /// <summary>A field handle whose first slot is 0 when there is no field of that name.</summary>
    public static CSorField* CSorFields_NameField(CSorFields* flds, sbyte* name)
    {
        SorTbl tb = Obj<SorTbl>(flds);
        int idx = tb == null ? -1 : Array.IndexOf(tb.Fields, Str(name));
        return (CSorField*)(idx < 0 ? NoneHandle_ : tb.FieldHandle(idx));
    }
    public static sbyte* CSorProperties_DisplayText(CSorProperties* props)
    {
        SorTbl tb = Obj<SorTbl>(props);
        return tb == null ? null : (sbyte*)tb.Owner.CStr(tb.Display);
    }

    //==== C runtime ====
    public static int atoi(sbyte* s)
    {
        string t = NumPrefix(s, false);
        int v;
        return int.TryParse(t, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v) ? v : 0;
    }
    /// <summary>endptr: 0, or the address of an sbyte* that gets the end of the number.</summary>
    public static double strtod(sbyte* s, long endptr)
    {
        string t = NumPrefix(s, true);
        double v;
        if (!double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) { v = 0; t = string.Empty; }
        if (endptr != 0)
        {
            int skip = 0;
            while (s != null && (s[skip] == ' ' || s[skip] == '\t')) ++skip;
            *(sbyte**)endptr = s + (t.Length == 0 ? 0 : skip + t.Length);
        }
        return v;
    }
    static string NumPrefix(sbyte* s, bool isFloat)
    {
        if (s == null) return string.Empty;
        int i = 0;
        while (s[i] == ' ' || s[i] == '\t') ++i;
        var sb = new StringBuilder();
        if (s[i] == '-' || s[i] == '+') sb.Append((char)s[i++]);
        bool dot = false, exp = false;
        for (; ; ++i)
        {
            char ch = (char)s[i];
            if (ch >= '0' && ch <= '9') sb.Append(ch);
            else if (isFloat && ch == '.' && !dot && !exp) { dot = true; sb.Append(ch); }
            else if (isFloat && (ch == 'e' || ch == 'E') && !exp && sb.Length > 0) {
                exp = true; sb.Append(ch);
                if (s[i + 1] == '-' || s[i + 1] == '+') sb.Append((char)s[++i]);
            }
            else break;
        }
        return sb.ToString();
    }
}

/// <summary>One task result (a reply to a MsgTask request), valid while its callback runs.</summary>
internal unsafe class SorResult
{
    public string WorkID, Orig;
    public List<SorTbl> Tables = new List<SorTbl>();
    public IntPtr Handle;
    List<IntPtr> Allocs_ = new List<IntPtr>();
    List<IntPtr> Handles_ = new List<IntPtr>();

    /// <summary>Result text: WorkID, then tables, separated by \x02; see PROTOCOL.txt.</summary>
    public SorResult(string orig)
    {
        Orig = orig;
        string[] parts = orig.Split('\x02');
        WorkID = parts[0];
        for (int i = 1; i < parts.Length; ++i)
            Tables.Add(new SorTbl(this, parts[i]));
        Handle = Module1.NewHandle(this);
        // The first slot of a task result is its own address, like every handle here.
    }
    public IntPtr CStr(string s)
    {
        IntPtr p = Module1.NewCStr(s);
        Allocs_.Add(p);
        return p;
    }
    public IntPtr NewHandle(object o)
    {
        IntPtr p = Module1.NewHandle(o);
        Handles_.Add(p);
        return p;
    }
    public void Free()
    {
        foreach (var p in Allocs_) Marshal.FreeHGlobal(p);
        foreach (var p in Handles_) Module1.FreeHandle(p);
        Module1.FreeHandle(Handle);
    }
}

internal class SorTbl
{
    public SorResult Owner;
    public string Display;
    public string[] Fields;
    public List<string[]> Recs = new List<string[]>();
    public IntPtr Handle, FieldsHandle, PropsHandle;
    IntPtr[] FieldHandles_;

    /// <summary>Table text: display text, field names, records, separated by \x03; cells by \x01.</summary>
    public SorTbl(SorResult owner, string text)
    {
        Owner = owner;
        string[] rows = text.Split('\x03');
        Display = rows[0];
        Fields = rows.Length > 1 ? rows[1].Split('\x01') : new string[0];
        for (int i = 2; i < rows.Length; ++i)
            Recs.Add(rows[i].Split('\x01'));
        Handle = owner.NewHandle(this);
        FieldsHandle = owner.NewHandle(this);
        PropsHandle = owner.NewHandle(this);
        FieldHandles_ = new IntPtr[Fields.Length];
    }
    public IntPtr FieldHandle(int idx)
    {
        if (FieldHandles_[idx] == IntPtr.Zero)
            FieldHandles_[idx] = Owner.NewHandle(new SorFld { Table = this, Index = idx });
        return FieldHandles_[idx];
    }
}

internal class SorFld
{
    public SorTbl Table;
    public int Index;
}

/// <summary>The client: one TCP connection, a reader thread that calls the callbacks.</summary>
internal unsafe class SorCliImpl
{
    class Sink { public IntPtr Key; public TSorClientEvents Ev; public IntPtr UserData; }

    public IntPtr Handle;
    public List<IntPtr> Accs = new List<IntPtr>();
    public volatile int State = Module1.StIdle;
    List<Sink> Sinks_ = new List<Sink>();
    TcpClient Tcp_;
    StreamWriter Writer_;
    uint ReqSeq_;
    bool Deleted_;


    public void AddSink(IntPtr key, TSorClientEvents ev, void* ud)
    {
        lock (Sinks_) Sinks_.Add(new Sink { Key = key, Ev = ev ?? new TSorClientEvents(), UserData = (IntPtr)ud });
    }
    public void RemoveSink(IntPtr key)
    {
        lock (Sinks_) Sinks_.RemoveAll(s => s.Key == key);
    }
    Sink[] Sinks { get { lock (Sinks_) return Sinks_.ToArray(); } }
    CSorClient* Sender { get { return (CSorClient*)Handle; } }

    public bool Connect(string host, string user, string pass)
    {
        int idx = host.LastIndexOf(':');
        int port;
        if (idx <= 0 || !int.TryParse(host.Substring(idx + 1), out port)) return false;
        Disconnect(false);
        State = Module1.StConnecting;
        var tcp = new TcpClient();
        Tcp_ = tcp;
        var th = new Thread(() => Run(tcp, host.Substring(0, idx), port, user, pass));
        th.IsBackground = true;
        th.Start();
        return true;
    }

    void Run(TcpClient tcp, string ip, int port, string user, string pass)
    {
        bool loggedIn = false;
        try
        {
            tcp.Connect(ip, port);
            var stream = tcp.GetStream();
            var reader = new StreamReader(stream, new UTF8Encoding(false));
            lock (this)
            {
                Writer_ = new StreamWriter(stream, new UTF8Encoding(false));
                Writer_.NewLine = "\n";
                Writer_.AutoFlush = true;
                Writer_.WriteLine("LOGIN\t" + Clean(user) + "\t" + Clean(pass));
            }
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] f = line.Split('\t');
                switch (f[0])
                {
                    case "CONN":
                        string err = f.Length > 1 ? f[1] : string.Empty;
                        if (err.Length == 0) { loggedIn = true; State = Module1.StConnected; }
                        else { CloseTcp(tcp); State = Module1.StIdle; }
                        RaiseConnect(err);
                        if (err.Length != 0) return;
                        break;
                    case "ACC":
                        AddAcc(f);
                        break;
                    case "READY":
                        State = Module1.StApReady;
                        foreach (var s in Sinks) if (s.Ev.OnSorApReady != null) s.Ev.OnSorApReady(Sender, (void*)s.UserData);
                        break;
                    case "ACK":
                        // ACK reqid msgCode code text -> result "reqid\x01code\x01text"
                        RaiseText(int.Parse(f[2]), f[1] + "\u0001" + f[3] + "\u0001" + (f.Length > 4 ? f[4] : string.Empty), true);
                        break;
                    case "RPT":
                        RaiseText(0, f.Length > 1 ? f[1] : string.Empty, false);
                        break;
                    case "RES":
                        var r = new SorResult(f.Length > 2 ? f[2] : string.Empty);
                        try
                        {
                            foreach (var s in Sinks)
                                if (s.Ev.OnSorTaskResult != null) s.Ev.OnSorTaskResult(Sender, (void*)s.UserData, (CSorTaskResult*)r.Handle);
                        }
                        finally { r.Free(); }
                        break;
                    default:
                        byte[] b = Encoding.Default.GetBytes(line);
                        fixed (byte* p = b)
                            foreach (var s in Sinks)
                                if (s.Ev.OnSorUnknownMsgCode != null) s.Ev.OnSorUnknownMsgCode(Sender, (void*)s.UserData, -1, (sbyte*)p, b.Length);
                        break;
                }
            }
            throw new IOException("server closed the connection");
        }
        catch (Exception ex)
        {
            // A connection dropped by Disconnect()/Delete() reports nothing.
            if (Tcp_ != tcp || Deleted_) return;
            CloseTcp(tcp);
            State = loggedIn ? Module1.StLinkBroken : Module1.StIdle;
            RaiseConnect((loggedIn ? "Link broken: " : "Connect fail: ") + ex.Message);
        }
    }

    static string Clean(string s) { return (s ?? string.Empty).Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' '); }

    void AddAcc(string[] f)
    {
        // ACC mkt brkno ivac subac name cert
        IntPtr p = Marshal.AllocHGlobal(sizeof(CSorAcc));
        CSorAcc* a = (CSorAcc*)p;
        int mkt;
        int.TryParse(f[1], out mkt);
        a->Mkt = (ESorAccMkt)mkt;
        a->BrkNo = (sbyte*)Module1.NewCStr(f[2]);
        a->IvacNo = (sbyte*)Module1.NewCStr(f[3]);
        a->SubacNo = (sbyte*)Module1.NewCStr(f[4]);
        a->Name = (sbyte*)Module1.NewCStr(f[5]);
        a->Cert = (sbyte*)Module1.NewCStr(f.Length > 6 ? f[6] : string.Empty);
        lock (Accs) Accs.Add(p);
    }
    void FreeAccs()
    {
        lock (Accs)
        {
            foreach (var p in Accs)
            {
                CSorAcc* a = (CSorAcc*)p;
                Marshal.FreeHGlobal((IntPtr)a->BrkNo); Marshal.FreeHGlobal((IntPtr)a->IvacNo);
                Marshal.FreeHGlobal((IntPtr)a->SubacNo); Marshal.FreeHGlobal((IntPtr)a->Name);
                Marshal.FreeHGlobal((IntPtr)a->Cert); Marshal.FreeHGlobal(p);
            }
            Accs.Clear();
        }
    }

    void RaiseConnect(string msg)
    {
        IntPtr p = Module1.NewCStr(msg);
        try
        {
            foreach (var s in Sinks) if (s.Ev.OnSorConnect != null) s.Ev.OnSorConnect(Sender, (void*)s.UserData, (sbyte*)p);
        }
        finally { Marshal.FreeHGlobal(p); }
    }
    void RaiseText(int msgCode, string text, bool isAck)
    {
        IntPtr p = Module1.NewCStr(text);
        try
        {
            foreach (var s in Sinks)
            {
                if (isAck) { if (s.Ev.OnSorRequestAck != null) s.Ev.OnSorRequestAck(Sender, (void*)s.UserData, msgCode, (sbyte*)p); }
                else if (s.Ev.OnSorReport != null) s.Ev.OnSorReport(Sender, (void*)s.UserData, (sbyte*)p);
            }
        }
        finally { Marshal.FreeHGlobal(p); }
    }

    public uint SendRequest(uint msgCode, string text)
    {
        lock (this)
        {
            if (Writer_ == null || State < Module1.StConnected || State == Module1.StLinkBroken) return 0;
            uint reqid = ++ReqSeq_;
            try { Writer_.WriteLine("REQ\t" + reqid + "\t" + msgCode + "\t" + Clean(text)); }
            catch (Exception) { return 0; }
            return reqid;
        }
    }

    void CloseTcp(TcpClient tcp)
    {
        lock (this)
        {
            if (Tcp_ == tcp) { Writer_ = null; Tcp_ = null; }
        }
        try { tcp.Close(); } catch (Exception) { }
    }

    public void Disconnect(bool raiseDelete)
    {
        TcpClient tcp = Tcp_;
        if (tcp != null) CloseTcp(tcp);
        State = Module1.StIdle;
        FreeAccs();
        if (raiseDelete)
            foreach (var s in Sinks) if (s.Ev.OnSorClientDelete != null) s.Ev.OnSorClientDelete(Sender, (void*)s.UserData);
    }

    public void Delete()
    {
        if (Deleted_) return;
        Deleted_ = true;
        Disconnect(false);
        lock (Sinks_) Sinks_.Clear();
        Module1.FreeHandle(Handle);
    }
}
