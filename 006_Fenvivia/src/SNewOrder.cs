/*
 * Gathers what one new order needs (account, symbol, side, price type, prices, quantity, entry
 * kind and source entry order ID) into a mutable struct with public fields.
 */
namespace Fenvivia
{
    public struct SNewOrder
    {
        public AccRec Acc_;
        public SymbolOrderKey Symbol_;
        public string APSymbolID_;
        public OrderSide Side_;
        public OrderPType PType_;
        public double Price_;
        public double StopLimitPrice_;
        public int Quantity_;
        public OrderEType EType_;
        public int FromEntryAPOrderID_;
        public OrderEntryType EntryType_;
        public double StrikePrice;
        public bool WashOrderFlag;
        public double PriceStep;
    }
}
