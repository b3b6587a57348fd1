/*
 * Builds broker orders and broker connections. A single static OrderCreaters instance registers
 * one creator per symbol market: a Taiwan futures market, a Taiwan stock market, a China futures
 * market and three foreign futures markets. Each creator first checks that the account's market
 * belongs to its own symbol market. Only then does it build the matching order type; otherwise it
 * returns null. SorsConnectionCreater loads the Taiwan and China markets in Initialize, then makes
 * one SorsConnection per call and passes on the auto-account flag it was built with.
 */
namespace Sors
{
	using System;
	using System.Runtime.InteropServices;
	using Almedor.PELRATOR;
	using Fenvivia;

	/// <summary>
	/// Keeps its creators in the base class's registry; other code reaches the one instance through
	/// the static Creaters field, since the constructor is private.
	/// </summary>
	public class OrderCreaters : BrokerOrderCreaters
	{
		/// <summary>
		/// Built during type initialization, so the constructor reads whatever market objects the
		/// loaders hold at that moment.
		/// </summary>
		public static BrokerOrderCreaters Creaters = new OrderCreaters();

		private OrderCreaters()
		{
			this.AddOrderCreater(new OrderCreaterTwf());
			this.AddOrderCreater(new OrderCreaterTws());
			this.AddOrderCreater(new OrderCreaterCnf());
			// The same foreign futures creator class is registered three times, once per foreign
			// futures market, so each instance checks accounts against its own market and takes
			// its own market's flags.
			this.AddOrderCreater(new OrderCreaterFrf(Almedor.PELRATOR.TW.MarketLoader.FrFutHSymbolMarket));
			this.AddOrderCreater(new OrderCreaterFrf(Almedor.PELRATOR.TW.MarketLoader.FrFutLSymbolMarket));
			this.AddOrderCreater(new OrderCreaterFrf(Almedor.PELRATOR.TW.MarketLoader.FrFutMSymbolMarket));
		}

		private class OrderCreaterTwf : BrokerOrderCreater
		{
			public OrderCreaterTwf() : base(Almedor.PELRATOR.TW.MarketLoader.TwFutSymbolMarket) { }
			/// <summary>
			/// Only the Spread method gives the spread to the new delivery month; the others give a
			/// plain order in the symbol's own month.
			/// </summary>
			public override BrokerOrder CreateRollOverOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM,
				int qtyInventory, InventoryRollOverMethod method, OrderEType etype)
			{
				// Unlike the other two methods, a mismatched account market here yields a bare
				// null with no result code saying why.
				if (!this.SymbolMarket.HasAccMarket(accRec.AccMarket))
					return null;
				// Example: with method Spread the order is given newDeliveryYYYYMM; with any other
				// method it is given 0 in that argument instead.
				return new BOrderTwf(owner, accRec, bsymb, (method == InventoryRollOverMethod.Spread) ? newDeliveryYYYYMM : 0, qtyInventory, etype);
			}
			public override BrokerOrder CreateBrokerOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri,
				int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				// An account whose market is not served by this creator is rejected with
				// AccMarketError and a null order, never an exception.
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					return new BOrderTwf(owner, accRec, bsymb, ptype, pri, qty, etype);
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
			/// <summary>
			/// Same market check and order as CreateBrokerOrder, except that the given origOrderKey
			/// is written onto the order after it is built.
			/// </summary>
			public override BrokerOrder CreateOutsideOrder(IBrokerOrderOwner owner, string origOrderKey,
				AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri,
				int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				BrokerOrder order = null;
				// On a mismatch the origOrderKey is dropped along with the order, and the caller
				// sees only AccMarketError.
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					order = new BOrderTwf(owner, accRec, bsymb, ptype, pri, qty, etype);
					order.OrigOrderKey = origOrderKey;
					return order;
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
		}

		/// <summary>
		/// Creator for the Taiwan stock market, which builds plain and outside orders.
		/// </summary>
		private class OrderCreaterTws : BrokerOrderCreater
		{
			public OrderCreaterTws() : base(Almedor.PELRATOR.TW.MarketLoader.TwStkSymbolMarket) { }
			public override BrokerOrder CreateBrokerOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri,
				int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					return new BOrderTws(owner, accRec, bsymb, ptype, pri, qty, etype);
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
			/// <summary>
			/// Roll-over is not offered for this market: it returns null whatever the account,
			/// quantity or method, and gives no result code.
			/// </summary>
			public override BrokerOrder CreateRollOverOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM,
				int qtyInventory, InventoryRollOverMethod method, OrderEType etype)
			{ return null; }
			public override BrokerOrder CreateOutsideOrder(IBrokerOrderOwner owner, string origOrderKey,
				AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri,
				int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				BrokerOrder order = null;
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					order = new BOrderTws(owner, accRec, bsymb, ptype, pri, qty, etype);
					order.OrigOrderKey = origOrderKey;
					return order;
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
		}

		/// <summary>
		/// China futures; registered in the private constructor beside the others.
		/// </summary>
		private class OrderCreaterCnf : BrokerOrderCreater
		{
			/// <summary>
			/// Its market comes from the China loader rather than the Taiwan one, so that loader
			/// must be initialized too.
			/// </summary>
			public OrderCreaterCnf() : base(Almedor.PELRATOR.CN.MarketLoader.CnFutSymbolMarket) { }
			public override BrokerOrder CreateBrokerOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri,
				int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					return new BOrderCnf(owner, accRec, bsymb, ptype, pri, qty, etype);
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
			/// <summary>
			/// As with the stock creator, roll-over always yields null here.
			/// </summary>
			public override BrokerOrder CreateRollOverOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM,
				int qtyInventory, InventoryRollOverMethod method, OrderEType etype)
			{ return null; }
			/// <summary>
			/// Copies origOrderKey onto the order only when the account market matches; otherwise
			/// it returns null with AccMarketError.
			/// </summary>
			public override BrokerOrder CreateOutsideOrder(IBrokerOrderOwner owner, string origOrderKey,
				AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri,
				int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				BrokerOrder order = null;
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					order = new BOrderCnf(owner, accRec, bsymb, ptype, pri, qty, etype);
					order.OrigOrderKey = origOrderKey;
					return order;
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
		}

		private class OrderCreaterFrf : BrokerOrderCreater
		{
			/// <summary>
			/// The market is supplied by the caller, so this one class serves each foreign futures
			/// market registered in the constructor above.
			/// </summary>
			public OrderCreaterFrf(SymbolMarket mkt) : base(mkt) { }
			/// <summary>
			/// The foreign futures order closes the inventory; the new delivery month is not used.
			/// </summary>
			public override BrokerOrder CreateRollOverOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, int newDeliveryYYYYMM,
				int qtyInventory, InventoryRollOverMethod method, OrderEType etype)
			{
				// The method argument is never consulted here: newDeliveryYYYYMM and qtyInventory
				// go to the order constructor as given, whatever method is requested.
				if (!this.SymbolMarket.HasAccMarket(accRec.AccMarket))
					return null;
				return new BOrderFrf(owner, accRec, bsymb, newDeliveryYYYYMM, qtyInventory, etype);
			}
			public override BrokerOrder CreateBrokerOrder(IBrokerOrderOwner owner,
				AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri,
				int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					// Passes this creator's own market Flags, so orders from each of the three
					// foreign creators carry their respective market's flags.
					return new BOrderFrf(owner, accRec, bsymb, ptype, pri, qty, etype, this.SymbolMarket.Flags);
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
			public override BrokerOrder CreateOutsideOrder(IBrokerOrderOwner owner, string origOrderKey, AccRec accRec,
				BrokerSymbol bsymb, OrderPType ptype, double pri, int qty, OrderEType etype, out CreateBrokerOrderResult result)
			{
				BrokerOrder order = null;
				if (this.SymbolMarket.HasAccMarket(accRec.AccMarket))
				{
					result = CreateBrokerOrderResult.Success;
					// Built with the same Flags as an ordinary order, then stamped with
					// origOrderKey.
					order = new BOrderFrf(owner, accRec, bsymb, ptype, pri, qty, etype, this.SymbolMarket.Flags);
					order.OrigOrderKey = origOrderKey;
					return order;
				}
				result = CreateBrokerOrderResult.AccMarketError;
				return null;
			}
		}
	}

	public class SorsConnectionCreater : IBrokerConnectionCreater
	{
		/// <summary>
		/// Set once in the constructor and handed unchanged to every connection this creator makes.
		/// </summary>
		bool IsServerAutoAcc_;

		/// <summary>
		/// MarshalAs U1 makes the flag marshal as a single byte when this constructor is called
		/// across a native boundary.
		/// </summary>
		public SorsConnectionCreater([MarshalAs(UnmanagedType.U1)]bool isServerAutoAcc)
		{
			this.IsServerAutoAcc_ = isServerAutoAcc;
		}

		public virtual void Initialize(BaseTradingCenter tradingCenter)
		{
			// The Taiwan and China market loaders must be initialized before any creator is used,
			// since the creators read their markets from them.
			Almedor.PELRATOR.TW.MarketLoader.Initialize(tradingCenter, BrokerCreater.TwMarketSupport);
			Almedor.PELRATOR.CN.MarketLoader.Initialize(tradingCenter, BrokerCreater.CnMarketSupport);
		}

		public virtual BrokerConnection CreateBrokerConnection(BrokerConnectionParam param, BaseTradingCenter tradingCenter)
		{
			// Makes a new connection on every call; this creator does not cache or share anything
			// between connections.
			return new SorsConnection(param, tradingCenter, IsServerAutoAcc_);
		}
	}
}
