using Fenvivia;
using Sors;

public partial class BrokerCreater
{
    /// <summary>
    /// The API name that connection parameters store for connections to the order-routing server.
    /// </summary>
    public const string SorsApiName = "Sors";

    /// <summary>
    /// Registers the order restorers and the connection creater, and loads the markets that the
    /// creaters and FetchAccRec read.
    /// </summary>
    private void InitializeSors(BrokerConnectionsTradingCenter tradingCenter)
    {
        BrokerOrder.AddRestorer(BOrderTwf.PersistentName, (owner, acc, bsymb, ps) => new BOrderTwf(owner, acc, bsymb, ps));
        BrokerOrder.AddRestorer(BOrderTws.PersistentName, (owner, acc, bsymb, ps) => new BOrderTws(owner, acc, bsymb, ps));
        BrokerOrder.AddRestorer(BOrderFrf.PersistentName, (owner, acc, bsymb, ps) => new BOrderFrf(owner, acc, bsymb, ps));
        BrokerOrder.AddRestorer(BOrderCnf.PersistentName, (owner, acc, bsymb, ps) => new BOrderCnf(owner, acc, bsymb, ps));

        Almedor.PELRATOR.TW.MarketLoader.Initialize(tradingCenter, TwMarketSupport);
        Almedor.PELRATOR.CN.MarketLoader.Initialize(tradingCenter, CnMarketSupport);

        // The server reports the user's accounts after login, so the accounts come from it.
        SorsConnectionCreater creater = new SorsConnectionCreater(true);
        creater.Initialize(tradingCenter);
        tradingCenter.BrokerConnectionCreaters.Add(SorsApiName, creater);
    }
}
