// Saves, with the program's own classes, what HostExample reads back from the registry
// (Software\Fenvivia): the connection to the stand-in order server and a default strategy "Host"
// that maps TSMC -> 2330 (TwStk), TXF -> TXFL4 (TwFut), GRP -> #G1 (buy leg TXFL4 x1, sell leg TXFL4 x1),
// RB -> rb2705 (CnFut) and RBT -> rb2705 with the exit method 投機平今優先, and takes other symbols as the
// host gives them (使用主圖商品代號).
// Run: csharp -r:bin/Fenvivia.exe -r:bin/Almedor.PELRATOR.TW.dll -r:bin/Almedor.PELRATOR.CN.dll stubs/HostExample/settings.csx
using Fenvivia;
string reg = @"Software\Fenvivia";
EMethodCreater_OrigEType.Register();
Almedor.PELRATOR.TW.MarketLoader.Initialize(null, Almedor.PELRATOR.TW.MarketSupport.TwStk | Almedor.PELRATOR.TW.MarketSupport.TwFut);
Almedor.PELRATOR.CN.MarketLoader.Initialize(null, Almedor.PELRATOR.CN.MarketSupport.CnFut);
SymbolMarket stk = SymbolMarketManager.GetSymbolMarketByDesp("TwStk"), fut = SymbolMarketManager.GetSymbolMarketByDesp("TwFut"), cnf = SymbolMarketManager.GetSymbolMarketByDesp("CnFut");
BrokerConnectionParams ps = new BrokerConnectionParams();
ps.Add(new BrokerConnectionParam(true, "Sors", "demo", "demo123", "127.0.0.1:7000", "SorQueryAgent#QueryAgent", "", ""));
Console.WriteLine(ps.Save(reg));
TraderStrategyMods mods = new TraderStrategyMods();
TraderStrategy st = new TraderStrategy { StrategyName = "Host", IsDefault = true, IsRptDealOnSubmitted = false, EMethodName = "使用EType",
    Mkt2LimitBetterAfter = MktBetterAfter.DoNothing, OthersMapSymbol = OthersMapSymbol.UseMCSymbol };
EMethodCreater em = EMethodCreater.GetEMethodCreater("使用EType");
st.SymbolsMap.Add("TSMC", new SymbolOrderKey("2330", stk, em));
st.SymbolsMap.Add("TXF", new SymbolOrderKey("TXFL4", fut, em));
st.SymbolsMap.Add("GRP", new SymbolOrderKey("#G1", fut, em));
st.SymbolsMap.Add("RB", new SymbolOrderKey("rb2705", cnf, em));
st.SymbolsMap.Add("RBT", new SymbolOrderKey("rb2705", cnf, EMethodCreater.GetEMethodCreater("投機平今優先")));
mods.Add(st);
SymbolGroup g = mods.SymbolGroupMods.Fetch("G1");
g.SymbolBuy.Add(new SymbolOrderQty("TXFL4", fut, 1));
g.SymbolSell.Add(new SymbolOrderQty("TXFL4", fut, 1));
Console.WriteLine(mods.Save(reg));
