/*
 * Abstract factories that build broker orders for one symbol market, plus a registry holding at
 * most one factory per market, indexed by the market's Index. The registry finds a factory by
 * market or by a description string, forwards roll-over requests to the account market's default
 * factory, and can build a filtered registry for one account market.
 */
using System;

namespace Fenvivia
{
	public abstract class BrokerOrderCreater
	{
		private SymbolMarket SymbolMarket_;
		/// <summary>
		/// When this returns null, result gives the reason; APOrder.CreateNewBrokerOrder hands it
		/// back to its caller.
		/// </summary>
		public abstract BrokerOrder CreateBrokerOrder( IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri, Int32 qty, OrderEType etype, out CreateBrokerOrderResult result);
		public abstract BrokerOrder CreateRollOverOrder( IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, Int32 newDeliveryYYYYMM, Int32 qtyInventory, InventoryRollOverMethod method, OrderEType exitType);
		public BrokerOrderCreater( SymbolMarket market)
		{
			this.SymbolMarket_ = market;
		}
		public SymbolMarket SymbolMarket { get { return SymbolMarket_; } }
		public override string ToString()
		{
			return SymbolMarket_.ToString();
		}
		public string ShortName { get { return SymbolMarket_.ShortName; } }
		/// <summary>
		/// By default outside orders are refused with NotAllowedNow and null.
		/// </summary>
		public virtual BrokerOrder CreateOutsideOrder( IBrokerOrderOwner owner, string OrigOrderKey, AccRec accRec, BrokerSymbol bsymb, OrderPType ptype, double pri, Int32 qty, OrderEType etype, out CreateBrokerOrderResult result)
		{
			result = CreateBrokerOrderResult.NotAllowedNow;
			return null;
		}
	}
	public abstract class BrokerOrderCreater_NoRollOverOrder : BrokerOrderCreater
	{
		public BrokerOrderCreater_NoRollOverOrder( SymbolMarket market) : base( market )
		{
		}
		/// <summary>
		/// Markets without roll-over always yield null here.
		/// </summary>
		public override BrokerOrder CreateRollOverOrder( IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, Int32 newDeliveryYYYYMM, Int32 qtyInventory, InventoryRollOverMethod method, OrderEType etype)
		{
			return null;
		}
	}
	public class BrokerOrderCreaters
	{
		/// <summary>
		/// Slot i holds the factory of the market whose Index is i; unfilled slots stay null.
		/// </summary>
		BrokerOrderCreater[] OrderCreaters_ = new BrokerOrderCreater[0];
		public BrokerOrderCreaters()
		{
		}
		public bool AddOrderCreater( BrokerOrderCreater creater)
		{
			SymbolMarket mkt = creater.SymbolMarket;
			if (SymbolMarket.IsNullOrInvalid( mkt) )
				return false;
			int index = mkt.Index;
			if ( OrderCreaters_.Length <= index )
			{
				// Grows the array to fit the index, e.g. index 4 on length 2 gives length 5.
				Array.Resize( ref OrderCreaters_, index + 1);
			}
			// The first factory for a market wins. The result is true only when the stored factory
			// is this one, so a second factory for the same market gets false and re-adding the
			// same one gets true.
			if (OrderCreaters_[index] == null)
				OrderCreaters_[index] = creater;

			return (object)OrderCreaters_[index] == (object)creater;
		}

		public bool TryGetValue( string createrName, out BrokerOrderCreater creater)
		{
			return TryGetValue( SymbolMarketManager.GetSymbolMarketByDesp( createrName), out creater);
		}
		public bool TryGetValue( SymbolMarket mkt, out BrokerOrderCreater creater)
		{
			// True for any valid index inside the array, even for an empty slot, so creater can be
			// null on true; CreateRollOverOrder checks for that.
			if (!SymbolMarket.IsNullOrInvalid( mkt) && mkt.Index < OrderCreaters_.Length)
			{
				creater = OrderCreaters_[ mkt.Index];
				return true;
			}
			creater = null;
			return false;
		}
		public BrokerOrderCreater GetOrderCreater( SymbolMarket mkt)
		{
			BrokerOrderCreater creater;
			this.TryGetValue( mkt, out creater);
			return creater;
		}
		public BrokerOrder CreateRollOverOrder( IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, Int32 newDeliveryYYYYMM, Int32 qtyInventory, InventoryRollOverMethod method, AccMarketDesp accMarket, OrderEType exitType)
		{
			BrokerOrderCreater creater;
			if ( ! TryGetValue( accMarket.DefaultSymbolMarket, out creater) || creater == null)
			{
				return null;
			}
			return creater.CreateRollOverOrder( owner, accRec, bsymb, newDeliveryYYYYMM, qtyInventory, method, exitType);
		}
		public BrokerOrderCreaters CreateAccCreaters( AccMarket accMarket)
		{
			BrokerOrderCreaters accCreaters = new BrokerOrderCreaters(); 
			foreach ( BrokerOrderCreater creater in this.OrderCreaters_)
			{
				// Only factories whose market includes the given account market are copied,
				// keeping their indexes.
				if ( null != creater && creater.SymbolMarket.HasAccMarket( accMarket))
				{
					accCreaters.AddOrderCreater( creater);
				}
			}
			return accCreaters;
		}

	}
}
