using System;

namespace Fenvivia
{
	/// <summary>
	/// Trader bound to the one symbol its SymbolOrderKey names; every order goes to that symbol.
	/// </summary>
	public class APTraderSingleSymbol : APTraderSingleSymbolBase
	{
		public APTraderSingleSymbol( BaseTradingCenter tradingCenter, int apTraderID, TraderAdditionalParams additionalParams, TraderStrategy strategy, TraderStrategyMods mods,
			SymbolOrderKey symbolOrderKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM )
			: base( tradingCenter, apTraderID, additionalParams, strategy, mods )
		{
			Symbol_ = new Symbol( symbolOrderKey, mods, deliveryMods, forceRollOverHHMM );

			// 交易條件: the trader reports the order key's symbol and pricing settings.
			SymbolKey_ = symbolOrderKey.SymbolKey;
			SymbolMarket_ = symbolOrderKey.SymbolMarket;
			PriceMultiple_ = symbolOrderKey.PriceMultiple;
			PriceStep_ = symbolOrderKey.PriceStep;
			dBuyVolatility_ = symbolOrderKey.BuyVolatility;
			dSellVolatility_ = symbolOrderKey.SellVolatility;
			dRiskFreeInterestRate_ = symbolOrderKey.RiskFreeInterestRate;
		}

		public override string GetFixedSymbolDesp( out SymbolMarket symbMarket )
		{
			symbMarket = Symbol_.SymbolMarket;
			return Symbol_.BrokerSymbol == null ? null : Symbol_.BrokerSymbol.ToString();
		}

		public override EMethodCreater EMethodCreater
		{
			get
			{
				return Symbol_.EMethodCreater;
			}
		}
	}
}
