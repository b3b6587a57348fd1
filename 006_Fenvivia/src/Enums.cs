/*
 * Declares the enumerations shared by the trading code: order, broker and connection states,
 * inventory and order-entry categories, roll-over method and status, message levels and assorted
 * configuration choices. Several enums give one value two names, and status enums for different
 * layers number the same states differently. A few enums are bit-flag sets, so values should be
 * mapped between enums by name and not cast. Description attributes carry display text for the
 * members that have them.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Fenvivia
{
    public enum APOrderPersistentType
    {
        FullOrder = 0,
        Changed = 1,
        BrokerOrder = 2,
        RestoreError = -1,
    }

    /// <summary>
    /// The numbers differ from BrokerOrderStatus and AppOrderState for the same states. For
    /// example, Canceled is 6 here and 7 in both of those, and FullFilled is 7 here but 9 in
    /// BrokerOrderStatus.
    /// </summary>
    public enum APOrderStatus
    {
        Idle = 0,
        BrokerOrdersReady = 1,
        Sending = 2,
        PreSubmitted = 3,
        Submitted = 4,
        PartFilled = 5,
        Canceled = 6,
        FullFilled = 7,
        Rejected = 8,
        TDayChanged = 9,
    }

    /// <summary>
    /// Group and GroupExact share 0x10, and Single and SingleFilledMatchPrice share 0x20; the loose
    /// and order-price variants are one higher. Enum.ToString on a shared value may return either
    /// name.
    /// </summary>
    public enum APOrderType
    {
        Holding = 0,
        Disabled = 0x1000,
        Group = 0x10,
        GroupExact = 0x10,
        GroupLoose = 0x11,
        Single = 0x20,
        SingleFilledMatchPrice = 0x20,
        SingleFilledOrderPrice = 0x21,
    }

    public enum AccMarket
    {
        None = 0,
        All = 0xFFFF,
    }

    /// <summary>
    /// This enum is separate from SymbolMarketFlags, where the expired bit is 0x0200 and not 2, so
    /// the two cannot be cast into each other; InventoryRollOverSetting tests this enum's
    /// HasExpired bit.
    /// </summary>
    [Flags]
    public enum AccMarketFlags
    {
        Stock = 1,
        HasExpired = 2,
    }

    public enum ApiReturnCodeEnum
    {
        LoginExpired = -10,
        AccountNotExists = -5,
        Success = 0,
        ExistsSameData = 10,
        Error = 9999,
    }

    [DataContract]
    public enum AppOrderState
    {
        DisableSend = 0,
        DisableModify = 1,
        DisableDelete = 2,
        Sending = 3,
        PreSubmitted = 4,
        Submitted = 5,
        PartFilled = 6,
        Canceled = 7,
        FullFilled = 8,
        Rejected = 9,
    }

    internal enum AppSendingInventoryType
    {
        order = 0,
        inventory = 1,
    }

    /// <summary>
    /// ChgQty is 288, which is 256 + 32, so it carries the Canceled bit too and a Canceled test is
    /// also true for ChgQty. The values 64 and 256 have no names of their own.
    /// </summary>
    [Flags]
    public enum BrokerCancelState
    {
        NoCancel = 1,
        NoConnection = 2,
        WaittingOrderKey = 4,
        Sending = 8,
        CancelFail = 16,
        Canceled = 32,
        ChgPri = 128,
        ChgQty = 288,
    }

    /// <summary>
    /// This is not a flag set, but the values are grouped by high bits. The connecting,
    /// account-ready, ready and retry states share 0x1000, Error and Fail share 0x2000, and
    /// PendingDisconnect is 0x4000.
    /// </summary>
    public enum BrokerConnectionState
    {
        Idle = 0,
        Connecting = 0x1000,
        AccReady = 0x1010,
        ConnectionReady = 0x1011,
        Error = 0x2000,
        Fail = 0x2001,
        RetryWaitting = 0x1100,
        RetryConnecting = 0x1200,
        PendingDisconnect = 0x4000,
    }

    public enum BrokerOrderStatus
    {
        Idle = 0,
        PreNewSending = 1,
        CurNewSending = 2,
        UnknowNew = 3,
        PreSubmitted = 4,
        Submitted = 5,
        PartFilled = 6,
        Canceled = 7,
        Rejected = 8,
        FullFilled = 9,
        TDayChanged = 10,
    }

    /// <summary>
    /// Backed by long because 0xFF000000 (4278190080) exceeds the int range. Every error code
    /// shares that high byte and differs only in the low bits.
    /// </summary>
    public enum BrokerResultCode : long
    {
        Success = 0,
        UnknowResult = 0xFF000000L,
        UnknowStrResultCode = 0xFF000001L,
        UnknowBrokerOrder = 0xFF000002L,
        NoConnection = 0xFF000003L,
        NewOrderError = 0xFF000004L,
        AmendOrderError = 0xFF000005L,
        OtherError = 0xFF000006L,
    }

    public enum BrokerResultType
    {
        NewOrder = 0,
        NewOrderResult = 1,
        NewOrderReport = 2,
        AmendResult = 3,
    }

    /// <summary>
    /// Call and Put take their char codes, 67 and 80, instead of continuing the 0, 1, 2 series.
    /// </summary>
    public enum BrokerSymbolKind
    {
        Unknow = 0,
        Stock = 1,
        Future = 2,
        Call = 'C',
        Put = 'P',
    }

    public enum BrokerSymbolSide2
    {
        None = 0,
        SameSide = 1,
        SideIsLeg1 = 2,
        SideIsLeg2 = 3,
    }

    public enum CreateBrokerOrderResult
    {
        Success = 0,
        AccMarketError = 1,
        SymbolNotSupport = 2,
        NotAllowedNow = 3,
    }

    public enum GroupOrderType
    {
        Exact = 0,
        Loose = 1,
    }

    /// <summary>
    /// Count, 16, is one past the last real member. Members 4 to 15 run in groups of four per
    /// category: long then short, and yesterday then today within each.
    /// </summary>
    public enum InventoryKind
    {
        [Description("淨庫存")]
        Net = 0,
        [Description("現股(集保)")]
        StockGn = 1,
        [Description("融資")]
        StockCr = 2,
        [Description("融券")]
        StockDb = 3,
        [Description("投機多方昨倉")]
        SpcLongYd = 4,
        [Description("投機多方今倉")]
        SpcLongTd = 5,
        [Description("投機空方昨倉")]
        SpcShortYd = 6,
        [Description("投機空方今倉")]
        SpcShortTd = 7,
        [Description("套利多方昨倉")]
        ArbLongYd = 8,
        [Description("套利多方今倉")]
        ArbLongTd = 9,
        [Description("套利空方昨倉")]
        ArbShortYd = 10,
        [Description("套利空方今倉")]
        ArbShortTd = 11,
        [Description("套保多方昨倉")]
        HdgLongYd = 12,
        [Description("套保多方今倉")]
        HdgLongTd = 13,
        [Description("套保空方昨倉")]
        HdgShortYd = 14,
        [Description("套保空方今倉")]
        HdgShortTd = 15,
        Count = 16,
    }

    /// <summary>
    /// Loading in InventoryRollOverSetting reads one digit and keeps only 1 to 3, so NewOpen (-1)
    /// is never restored from a saved entry.
    /// </summary>
    public enum InventoryRollOverMethod
    {
        Spread = 1,
        TwoOrders = 2,
        Close = 3,
        NewOpen = -1,
    }

    /// <summary>
    /// InitByManualDealUpdate and InitByManual share the value 1.
    /// </summary>
    public enum InventoryUpdateFlags
    {
        Auto = 0,
        InitByManualDealUpdate = 1,
        InitByManual = 1,
        DealNoUpdate = 2,
    }

    /// <summary>
    /// None is 9 and further members follow it, so None is not a count of the members before it.
    /// MCTPList follows the same pattern, with None at 30.
    /// </summary>
    public enum LayoutType
    {
        CapitalOEM = 0,
        ObberaOEM = 1,
        RenraRexOEM = 2,
        LansaBexOEM = 3,
        ConcordOEM = 4,
        TallaLioOEM = 5,
        PSOEM = 6,
        Almedor = 7,
        CTA = 8,
        None = 9,
        YuantaOEM = 10,
        DahChangOEM = 11,
        JihSunOEM = 12,
    }

    public enum LogDetailFlag
    {
        Less = 0,
        Normal = 1,
        Detail = 2,
        MoreDetail = 3,
        All = 4,
    }

    public enum MCTPList
    {
        CapitalMCTP = 0,
        CFMCTP = 1,
        CFSpeedyMCTP = 2,
        CFSGXMCTP = 3,
        YFMCTP = 4,
        ObberaMCTP = 5,
        PMFSpeedyMCTP = 6,
        RenraRexMCTP = 7,
        LansaBexMCTP = 8,
        DCMCTP = 9,
        MivelioMCTP = 10,
        CHMCTP = 11,
        CHHTSMCTP = 12,
        MLHTSMCTP = 13,
        CyvemexMCTP = 14,
        IBTSMCTP = 15,
        DollarPit = 16,
        XFutureMCTP = 17,
        TCMCTP = 18,
        SorsMCTP = 19,
        KGIMCTP = 20,
        RHCTPMCTP = 21,
        SPMCTP = 22,
        PSMCTP = 23,
        HNMCTP = 24,
        ConcordMCTP = 25,
        TallaLioMCTP = 26,
        MCTPPresident = 27,
        CTA = 28,
        MCTPMG = 29,
        None = 30,
        YuantaMCTP = 31,
        CathayMCTP = 32,
    }

    public enum MatchRptType
    {
        Summary = 0,
        Single = 1,
    }

    /// <summary>
    /// The values fall into groups: 0 to 4 are plain levels, 0x10 to 0x13 are connection levels,
    /// and 0x20 to 0x22 are application levels. Error equals ApError (0x22), ConnectMessage equals
    /// ConnectReady, and ApMessage equals ApInformation.
    /// </summary>
    public enum MessageLevel
    {
        Information = 0,
        Warning = 1,
        DataInvalid = 2,
        DebugMsg = 3,
        LogMsg = 4,
        Error = 0x22,
        ConnectMessage = 0x10,
        ConnectReady = 0x10,
        ConnectBroken = 0x11,
        ConnectFail = 0x12,
        ConnectRetrying = 0x13,
        ApMessage = 0x20,
        ApInformation = 0x20,
        ApWarning = 0x21,
        ApError = 0x22,
    }

    public enum MktBetterAfter
    {
        DoNothing = 0,
        RptDealOnSubmitted = 1,
        ChgPriToMarket = 2,
        CancelOrder = 3,
    }

    public enum NewSymbolAction
    {
        Cancel = 0,
        ApplyAndSave = 1,
        OnlyThisTime = 2,
    }

    /// <summary>
    /// Count, 17, is one past the last member. From 8 onward, each category takes three values in
    /// the order open, close yesterday, close today. StockGn and StockInvGn carry the same
    /// Description text.
    /// </summary>
    public enum OrderEType
    {
        [Description("當沖")]
        DayTrade = 0,
        [Description("新倉")]
        Entry = 1,
        [Description("平倉")]
        Exit = 2,
        [Description("自動")]
        Auto = 3,
        [Description("現股(集保)")]
        StockGn = 4,
        [Description("現股(集保)")]
        StockInvGn = 5,
        [Description("融資")]
        StockCr = 6,
        [Description("融券")]
        StockDb = 7,
        [Description("投機新倉")]
        SpcOpen = 8,
        [Description("投機平昨")]
        SpcCloseYesterday = 9,
        [Description("投機平今")]
        SpcCloseToday = 10,
        [Description("套利新倉")]
        ArbOpen = 11,
        [Description("套利平昨")]
        ArbCloseYesterday = 12,
        [Description("套利平今")]
        ArbCloseToday = 13,
        [Description("套保新倉")]
        HdgOpen = 14,
        [Description("套保平昨")]
        HdgCloseYesterday = 15,
        [Description("套保平今")]
        HdgCloseToday = 16,
        Count = 17,
    }

    public enum OrderEntryType
    {
        Entry = 1,
        Exit = 2,
    }

    public enum OrderPType
    {
        Market = 0,
        Stop = 1,
        Limit = 2,
        StopLimit = 3,
    }

    public enum OrderSide
    {
        Buy = 0,
        Sell = 1,
    }

    public enum OrderTIF
    {
        IOC = 0,
        ROD = 1,
        FOK = 2,
    }

    public enum OthersMapSymbol
    {
        NewSymbolDialog = 0,
        UseMCSymbol = 1,
        RejectOrder = 2,
    }

    /// <summary>
    /// Each letter's value is its month number, from 1 for F through 12 for Z.
    /// </summary>
    public enum RFSymbolMonth
    {
        F = 1,
        G = 2,
        H = 3,
        J = 4,
        K = 5,
        M = 6,
        N = 7,
        Q = 8,
        U = 9,
        V = 10,
        X = 11,
        Z = 12,
    }

    /// <summary>
    /// Internal roll-over status; the Description attribute holds the status text, and Idle has
    /// none.
    /// </summary>
    internal enum RollOverSt
    {
        Idle = 0,
        [Description("轉倉中...")]
        Processing = 1,
        [Description("轉倉:開倉中...")]
        ProcessingNew = 2,
        [Description("轉倉:處理完畢!")]
        Processed = 3,
        [Description("轉倉:處理失敗!")]
        ProcessedError = 4,
        [Description("數量0,不用轉倉")]
        Qty0 = 5,
        [Description("找不到模組")]
        NoModule = 6,
        [Description("找不到舊約年月")]
        NoDeliveryMonth = 7,
        [Description("不支援轉倉")]
        NotSupport = 8,
        [Description("一般交易日")]
        Normal = 9,
        [Description("今日為轉倉日")]
        RollOverDay = 10,
        [Description("已超過轉倉日")]
        RollOverDay2 = 11,
        [Description("今日為新約開始日")]
        NewStart = 12,
    }

    public enum SMARTOCO_OrderState
    {
        None = 0,
        VirtualSubmitted = 1,
        Sending = 2,
        Rejected = 3,
        RealSubmitted = 4,
        PartialFilled = 5,
        Filled = 6,
        Canceled = 7,
    }

    public enum SMARTOCO_OrderType
    {
        Upper = 0,
        Lower = 1,
        Send = 2,
    }

    /// <summary>
    /// The values skip 3, so OCOOrderSN is 4.
    /// </summary>
    public enum SMART_OCO_SortedType
    {
        Price = 0,
        Quantity = 1,
        EntryType = 2,
        OCOOrderSN = 4,
    }

    public enum SendInventoryKind
    {
        Connect = 0,
        Filled = 1,
    }

    public enum SpecificBrokerEnum
    {
        ALL = 0,
        VelroRex = 1,
        QuataVo = 2,
        EvteTec = 3,
        LansaBex = 4,
        Concord = 5,
        PS = 6,
        TallaLio = 7,
        Mega = 8,
        MLKLink = 9,
        NULL = -1,
    }

    /// <summary>
    /// AllowGroupOrder sits in the low byte, Stock and HasExpited in 0x0F00, and the three stop
    /// behaviours in 0xF000, so each group can be tested by masking.
    /// </summary>
    [Flags]
    public enum SymbolMarketFlags
    {
        None = 0,
        AllowGroupOrder = 0x0001,
        Stock = 0x0100,
        HasExpited = 0x0200,
        StopHold = 0x1000,
        StopLimit = 0x2000,
        StopMarket = 0x4000,
    }

    internal enum TickMarket
    {
        TWS = 0,
        TWF = 1,
    }

    public enum enuMailState
    {
        None = 1,
        Sending = 2,
        Susses = 3,
        Cancel = 4,
        Error = 5,
    }

    public enum enunCategoy
    {
        登入問題 = 0,
        行情問題 = 1,
        下單問題 = 2,
        設定問題 = 3,
        其他問題 = 4,
    }
}
