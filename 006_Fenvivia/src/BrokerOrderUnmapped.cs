/*
 * Holds an order whose filled quantity, filled amount and canceled quantity are set directly from
 * outside rather than built up here.
 */
namespace Fenvivia
{
    public class BrokerOrderUnmapped:BrokerOrder
    {
        public BrokerOrderUnmapped(int tdayYYYYMMDD, string orderKey) : base(tdayYYYYMMDD, orderKey)
        { 
        }

        public int CanceledQuantity
        {
            get { return base.CanceledQuantity; }
            set { SetTotalCanceledQuantity(value); }
        }
        public int FilledQuantity
        {
            get { return FilledQuantity_; }
            set { FilledQuantity_ = value; }
        }
        public double FilledAmount
        {
            get { return FilledAmount_; }
            set { FilledAmount_ = value; }
        }
        public override string RestorerName
        {
            get { return string.Empty; }
        }

        public void SetMatchSummary(string strTotalMatchQty, string strAvgPrice)
        {
            int tQty_p;
            double amt_p;
            // Turns the summary strings into a total quantity and an amount, which then replace
            // the earlier fill values instead of adding to them.
            CalcMatchAmount(strTotalMatchQty, strAvgPrice, out tQty_p, out amt_p);
            FilledQuantity = tQty_p;
            FilledAmount = amt_p;
        }
        public override BrokerOrder CreateChgPriOrder(uint qty, OrderPType ptype, double newPri)
        {
            // Callers get null, so this order type yields no price-change order.
            return null;
        }
    }
}
