// Stand-in for the charting host's plug-in interface types (assembly ATPluginInterface), which the
// host ships and which can't be had here. Only the members 007_MCTP (MCTPTools.cs) uses, written
// from its callers: the symbol info the host hands over and its category.
using System;

namespace ATPluginInterface
{
    /// <summary>商品類別</summary>
    public enum MTPA_MCSymbolCategories
    {
        Stock,
        StockOption,
        ETFOption,
    }

    /// <summary>商品資訊(基本資訊)</summary>
    public struct MTPA_MCSymbolInfo
    {
        public string SymbolName;
        public string SymbolRoot;
        public string SymbolDescription;
        public string SymbolExchange;
        public MTPA_MCSymbolCategories SymbolCategory;
        public DateTime SymbolExpiry;
    }

    /// <summary>商品資訊(含大點值、跳動單位與履約價)</summary>
    public struct MTPA_MCSymbolInfo2
    {
        public string SymbolName;
        public string SymbolRoot;
        public string SymbolDescription;
        public string SymbolExchange;
        public MTPA_MCSymbolCategories SymbolCategory;
        public DateTime SymbolExpiry;
        public double BigPointValue;
        public int MinMove;
        public double PriceScale;
        public int PutOrCall;
        public double StrikePrice;
    }
}
