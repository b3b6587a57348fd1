/*
 * Declares the contracts that link the trading objects. Broker order owners and trader handlers
 * receive order lifecycle events, and the creator interfaces build connections and brokers against
 * a trading center. IMods lets a settings collection be saved as named strings plus extra registry
 * parameters.
 */
using Microsoft.Win32;

namespace Fenvivia
{
    /// <summary>
    /// Mirrors the events of IBrokerOrderOwner at the APTrader level. Each callback passes the
    /// APOrder, the BrokerOrder and an isAPOrderChanged flag; the fill, cancel and trading-day
    /// callbacks also carry quantity counts.
    /// </summary>
    public interface IAPTraderHandler
    {
        void OnAPTraderDispose(APTrader trader);
        void OnOrderReject(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border);
        void OnOrderSubmitted(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border);
        void OnOrderCanceled(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisCanceled);
        void OnOrderFilled(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisFilled, double thisFilledAmount);
        void OnOrderMessage(APTrader trader, APOrder apOrder, BrokerOrder border, MessageLevel messageLevel, string message);
        void OnOrderTDayChanged(APTrader trader, bool isAPOrderChanged, APOrder apOrder, BrokerOrder border, int thisWorkingQty);
    }

    public interface IApiThrOwner
    {
        BrokerConnection BrokerConnection { get; }
        void SetAccReady(ApiThr sender, AccRecs accRecs);
        void SetConnectionState(ApiThr sender, BrokerConnectionState st, string result);
    }

    public interface IBOrderDigSgnCreater
    {
        bool CreateSigner(string subjectName, string userid, AccRec accRec);
        string SignNewBrokerOrder(BrokerOrder border, BrokerSymbol outSymbol, OrderPType ptype, char poType, char tif, int shUnit);
        string SignChgBrokerOrder(BrokerOrder border, BrokerSymbol outSymbol, int qtyDel, int shUnit);
        string LastErr { get; }
    }

    public interface IBrokerConnectionCreater
    {
        void Initialize(BaseTradingCenter tradingCenter);
        BrokerConnection CreateBrokerConnection(BrokerConnectionParam param, BaseTradingCenter tradingCenter);
    }

    public interface IBrokerCreater
    {
        void Initialize(BrokerConnectionsTradingCenter tradingCenter);
        void LoadMarketConfig();
    }

    public interface IBrokerOrderOwner
    {
        string GetBrokerOrderOwnerID(BrokerOrder border);
        void BrokerOrderReject(BrokerOrder border);
        void BrokerOrderSubmitted(BrokerOrder border);
        void BrokerOrderFilled(BrokerOrder border, int thisFilled, double thisFilledAmount);
        void BrokerOrderCanceled(BrokerOrder border, int thisCanceled);
        void BrokerOrderCanceledForChgPri(BrokerOrder border, int thisCanceled, OrderPType ptype, double newPri);
        void BrokerOrderMessage(BrokerOrder border, MessageLevel messageLevel, string message);
        void BrokerTDayChanged(BrokerOrder border, int thisWorkingQty);
    }

    public interface IConnectForAccs
    {
        bool IsConnected { get; }
        void Connect();
        void Disconnect();
    }

    /// <summary>
    /// Unlike the read-only PersistentString of IAccRec, this one can be both read and set.
    /// </summary>
    public interface IMod
    {
        string PersistentString { get; set; }
    }

    /// <summary>
    /// In InventoryRollOverSetting, GetPersistentString enumerates entries from index 0 and returns
    /// false once the index passes the end, and Add turns each stored name and string back into an
    /// entry. The SaveModsParams and LoadModsParams pair carries settings kept outside the entry
    /// list.
    /// </summary>
    public interface IMods
    {
        void Clear();
        void Add(string modName, string modPersistentString);
        bool GetPersistentString(int idx, ref string modName, ref string modPersistentString);
        void SaveModsParams(RegistryKey rk);
        void LoadModsParams(RegistryKey rk);
    }

    internal interface ITickHelper
    {
        double CheckPrice(double price, string symbolNo);
        double CheckPrice(double price, string symbolNo, bool useHighTickPri);
        double AddTick(double price, string symbolNo, int tickNum);
        bool IsReady { get; }
        string LastMessage { get; }
    }
}
