/*
 * Declares the delegate signatures for broker and trading-center events, order restoration, owner
 * lookup, symbol parsing and subscription results.
 */
namespace Fenvivia
{
    public delegate void AppMsgNoticeEvent(string notice);

    /// <summary>
    /// State-change handlers pass the sender and the previous state; the current state is not a
    /// parameter.
    /// </summary>
    public delegate void BrokerConnectionStateChangedEvent(BrokerConnection sender, BrokerConnectionState prevState);

    public delegate BrokerOrder BrokerOrderRestoreHandler(IBrokerOrderOwner borderOwner, AccRec accRec, BrokerSymbol bsymb, PersistentSplitter ps);

    public delegate IBrokerOrderOwner GetBrokerOrderOwnerHandler(string ownerid);

    public delegate void GetSymbolMarketHandler(GetSymbolMarketHandlerArgs e);

    public delegate void NewKeyedBrokerOrder(AccOrders sender, BrokerOrder bord);

    internal delegate void SubscribeResultHandler(MomItem item, bool result);

    public delegate void SymbolStrNoYYMMParser(string symbid, SymbolStrNoYYMMParserArgs e);

    public delegate void TradingCenterStateChangedEvent(BaseTradingCenter sender, BrokerConnectionState prevState);
}
