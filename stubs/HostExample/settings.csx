// Saves, with the program's own classes, what HostExample reads back from the registry
// (Software\Fenvivia): the connection to the stand-in order server and a default strategy "Host"
// that maps TSMC -> 2330 (TwStk), TXF -> TXFL4 (TwFut) and GRP -> #G1 (buy leg TXFL4 x1, sell leg TXFL4 x1).
// Run: csharp -r:bin/Fenvivia.exe -r:bin/Almedor.PELRATOR.TW.dll stubs/HostExample/settings.csx
using Fenvivia;
string reg = @"Software\Fenvivia";
EMethodCreater_OrigEType.Register();
Almedor.PELRATOR.TW.MarketLoader.Initialize(null, Almedor.PELRATOR.TW.MarketSupport.TwStk | Almedor.PELRATOR.TW.MarketSupport.TwFut);
SymbolMarket stk = SymbolMarketManager.GetSymbolMarketByDesp("TwStk"), fut = SymbolMarketManager.GetSymbolMarketByDesp("TwFut");
BrokerConnectionParams ps = new BrokerConnectionParams();
ps.Add(new BrokerConnectionParam(true, "Sors", "demo", "demo123", "127.0.0.1:7000", "SorQueryAgent#QueryAgent", "", ""));
Console.WriteLine(ps.Save(reg));
TraderStrategyMods mods = new TraderStrategyMods();
TraderStrategy st = new TraderStrategy { StrategyName = "Host", IsDefault = true, IsRptDealOnSubmitted = false, EMethodName = "使用EType",
    Mkt2LimitBetterAfter = MktBetterAfter.DoNothing };
EMethodCreater em = EMethodCreater.GetEMethodCreater("使用EType");
st.SymbolsMap.Add("TSMC", new SymbolOrderKey("2330", stk, em));
st.SymbolsMap.Add("TXF", new SymbolOrderKey("TXFL4", fut, em));
st.SymbolsMap.Add("GRP", new SymbolOrderKey("#G1", fut, em));
mods.Add(st);
SymbolGroup g = mods.SymbolGroupMods.Fetch("G1");
g.SymbolBuy.Add(new SymbolOrderQty("TXFL4", fut, 1));
g.SymbolSell.Add(new SymbolOrderQty("TXFL4", fut, 1));
Console.WriteLine(mods.Save(reg));
