using System;

namespace Fenvivia {

	/// <summary>
	/// SymbolStrNoYYMMParser 的解析結果. 處理者填入各欄位; BrokerSymbol 只在 SymbolMarket_ 有效時採用.
	/// </summary>
	public class SymbolStrNoYYMMParserArgs {
		/// <summary>解析出的市場. 仍為 null 或無效時, 表示還沒有處理者認得此字串.</summary>
		public SymbolMarket SymbolMarket_;

		/// <summary>SymbolID2_ starts empty like BrokerSymbol's, which copies it as is.</summary>
		public string SymbolID_, SymbolID2_ = string.Empty;
		public int DeliveryYYYYMM_, DeliveryYYYYMM2_;
		public int StrikePriceMul_;
		public double StrikePrice_, StrikePrice2_;
		public BrokerSymbolKind Kind_, Kind2_;
		public BrokerSymbolSide2 Side2_;
	}
}
