/*
 * Holds SMART_OCO options: an enable switch that is on by default, and a send-all flag and a sort
 * type for each of the trade-through and not-through cases. SMART_OCO itself is an empty abstract
 * base.
 */
namespace Fenvivia
{
    public class SMART_OCO_Setting
    {
        public bool enableSMART_OCO = true;

        public bool TradeThroughSendAll = false;
        public SMART_OCO_SortedType TradeThroughSortedType;

        public bool TradeNotThroughSendAll;
        public SMART_OCO_SortedType TradeNotThroughSortedType;

    }//public class SMART_OCO_Setting

    public abstract class SMART_OCO
    {
        protected SMART_OCO() { }
    }//public abstract class SMART_OCO

}//namespace Fenvivia
