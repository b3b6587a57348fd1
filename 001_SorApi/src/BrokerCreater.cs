using Fenvivia;
using SorApi;

public partial class BrokerCreater : IBrokerCreater
{
    /// <summary>
    /// Both markets get futures and only Taiwan also gets stock; these flags are read by
    /// LoadMarketConfig, so change them before it runs.
    /// </summary>
    public static Almedor.PELRATOR.TW.MarketSupport TwMarketSupport = Almedor.PELRATOR.TW.MarketSupport.TwFut | Almedor.PELRATOR.TW.MarketSupport.FrFut | Almedor.PELRATOR.TW.MarketSupport.TwStk;
    public static Almedor.PELRATOR.CN.MarketSupport CnMarketSupport = Almedor.PELRATOR.CN.MarketSupport.CnFut;
    public virtual void LoadMarketConfig()
    {
        Almedor.PELRATOR.TW.MarketLoader.Initialize(null, TwMarketSupport);
        Almedor.PELRATOR.CN.MarketLoader.Initialize(null, CnMarketSupport);
    }
    public virtual void Initialize(BrokerConnectionsTradingCenter tradingCenter)
    {
        // All setup is handed to InitializeSors with the same trading center.
        InitializeSors(tradingCenter);
    }
}
