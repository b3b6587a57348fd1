/*
 * Three registrable ways of turning a strategy order into broker orders. Each creator is a
 * singleton added to the shared EMethodCreater list by its Register method. Its CreateEMethod
 * returns an EMethod whose CreateBrokerOrder places orders through the given APTrader.Symbol and
 * returns false when a placement fails. The automatic method maps Entry and Exit to Auto, and
 * switches to net-inventory clearing when CheckSymbolKey returns true. The clearing method first
 * offsets opposite positions of its inventory kind and places the rest as Auto. The last method
 * keeps the order's own type.
 */
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Fenvivia
{
    #region class EMethodCreater_EAuto
    public class EMethodCreater_EAuto : EMethodCreater
    {
    #region static function    
        public static void Register()
        {
            EMethodCreater.AddEMethodCreater( Creater_);
        }
        public static EMethodCreater_EAuto Creater_ = new EMethodCreater_EAuto();
    #endregion
    /////////////////////////////////////////////////////////
    #region function
        private EMethodCreater_EAuto():
            base("自動")
        {
        }
    #endregion
    /////////////////////////////////////////////////////////
    #region override function
        public override Fenvivia.EMethod CreateEMethod(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            // CheckSymbolKey may rewrite symbolKey through ref; a true result selects the
            // net-inventory clearing method instead of plain Auto.
            if(EMethodCreater.CheckSymbolKey( ref symbolKey, deliveryMods, forceRollOverHHMM))
                return new EMethodCreater_ClearInv.EMethod( InventoryKind.Net);
            return new EMethod();
        }
    #endregion
    /////////////////////////////////////////////////////////
    #region class EMethod
        public class EMethod : Fenvivia.EMethod
        {
            public override bool CreateBrokerOrder(APTrader.Symbol apt, EMethodArgs args)
            {
                // Nothing left to place counts as success.
                if( args.QtyLeft == 0)
                    return true;
                OrderEType etype = args.SOrder.EType_;
                // Entry and Exit become Auto; every other type passes through unchanged.
                switch( etype)
                {
                case OrderEType.Entry:
                case OrderEType.Exit:
                    etype = OrderEType.Auto;
                    break;
                }
                return apt.CreateBrokerOrder( args, etype);
            }
        }
    #endregion
   }

    #endregion

    #region EMethodCreater for Clear InventoryKind
    public class EMethodCreater_ClearInv : EMethodCreater
    {
    #region static function
        public static void Register()
        {
            EMethodCreater.AddEMethodCreater(Creater_);
        }
    #endregion
    ////////////////////////////////////////////////
    #region variable
        private static EMethodCreater_ClearInv Creater_ = new EMethodCreater_ClearInv("清舊約庫存", InventoryKind.Net);
        /// <summary>
        /// Inventory kind handed to every EMethod this creator builds; the protected constructor
        /// lets subclasses register creators for other kinds.
        /// </summary>
        protected InventoryKind InvKind_;
    #endregion

    ////////////////////////////////////////////////
    #region function
        protected EMethodCreater_ClearInv(string name, InventoryKind invKind):
				base(name )
        {
            InvKind_ = invKind;
		    }
    #endregion

    /////////////////////////////////////////////////////////
    #region override function
        public override Fenvivia.EMethod CreateEMethod(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            // The CheckSymbolKey result is ignored here, so only its effect on symbolKey matters.
            EMethodCreater.CheckSymbolKey( ref symbolKey, deliveryMods, forceRollOverHHMM);
            return new EMethod( InvKind_);
        }
    #endregion

    /////////////////////////////////////////////////////////
    #region class EMethod
        public class EMethod : Fenvivia.EMethod
        {
        #region variable
            protected InventoryKind InvKind_;
        #endregion
        //////////////////////////////////////
        #region function
            public EMethod( InventoryKind invKind)
			{
                InvKind_ = invKind;
			}
        #endregion

        //////////////////////////////////////
        #region static function
            protected static bool CreateBrokerOrder_InvKind( APTrader.Symbol apt, EMethodArgs args
                , InventoryKind invKind, OrderEType etype)
            {
                // Two-leg symbols and zero quantity return success at once, leaving QtyLeft for
                // the caller.
                if( apt.BrokerSymbol.HasLeg2 || args.QtyLeft == 0)
                    return true;
                string accKey = args.AccRec.AccKey;
                int repeatFrom = args.InvTable.FindFirstOfSymbol( accKey, apt.BrokerSymbol.SymbolID);
                // No inventory row for this account and symbol means there is nothing to offset.
                if( repeatFrom < 0)
                    return true;
                for ( ; ; repeatFrom += 1)
                { // clear inv with same InventoryKind
                    InventoryData old = args.InvTable.GetInventoryAt( repeatFrom);
                    // Scans consecutive rows from the first match. It stops at the table end, at a
                    // different account or symbol, or at a later delivery month than the order's,
                    // so rows past that point are never offset.
                    if( old == null || old.AccRec.AccKey != accKey 
                        || old.BrokerSymbol.SymbolID != apt.BrokerSymbol.SymbolID 
                        || old.BrokerSymbol.DeliveryYYYYMM1 > apt.BrokerSymbol.DeliveryYYYYMM1)
                        break;
                    if( invKind != old.InvKind)
                        continue;
                    int invQty = old.LeftQuantity;
                    // A buy (QtyLeft > 0) offsets only short rows, and a sell offsets only long
                    // rows. Example: QtyLeft +5 against -3 gives QtyLeft 2 and a +3 cover order,
                    // and the scan goes on. Against -8, QtyLeft would become -3, so invQty becomes
                    // -5, QtyLeft becomes 0, and a +5 order ends the scan.
                    if( args.QtyLeft > 0)
                    {
                        if( invQty >= 0)
                            continue;
                        // sell shorts
                        if( (args.QtyLeft += invQty) < 0)
                        {
                            invQty -= args.QtyLeft;
                            args.QtyLeft = 0;
                        }
                    }
                    else
                    {
                        if( invQty <= 0)
                            continue;
                        // buy covers
                        if( (args.QtyLeft += invQty) > 0)
                        {
                            invQty -= args.QtyLeft;
                            args.QtyLeft = 0;
                        }
                    }
                    // The cover order uses the old row's symbol, so it closes that delivery month,
                    // and a split of 0 becomes 100. A failed placement returns false with QtyLeft
                    // already reduced by the amounts covered so far.
                    if( !apt.CreateBrokerOrder( args, old.BrokerSymbol, -invQty, args.QtySplit == 0 ? 100 : args.QtySplit
                        , etype))
                        return false;
                    if( args.QtyLeft == 0)
                        return true;
                }
                return true;
            }
        #endregion
        //////////////////////////////////////
        #region override function
            public override bool CreateBrokerOrder( APTrader.Symbol apt, EMethodArgs args)
            {
                // Covering orders use the inventory exit type from the common settings. Only what
                // remains afterwards goes out under the order's own type, with Entry and Exit
                // mapped to Auto.
                if( !CreateBrokerOrder_InvKind( apt, args, InvKind_, args.InvTable.CommonSetting.InventoryExitType))
                    return false;
                if( args.QtyLeft == 0)
                    return true;
                OrderEType etype = args.SOrder.EType_;
                switch( etype)
                {
                case OrderEType.Entry:
                case OrderEType.Exit:
                    etype = OrderEType.Auto;
                    break;
                }
                return apt.CreateBrokerOrder( args, etype);
            }
        #endregion
        }
        #endregion
    }
    #endregion

    #region EMethodCreater_OrigEType
    public class EMethodCreater_OrigEType : EMethodCreater
    {
    #region static function    
        public static void Register()
        {
            EMethodCreater.AddEMethodCreater( Creater_);
        }
        public static EMethodCreater_OrigEType Creater_ = new EMethodCreater_OrigEType();
    #endregion
    /////////////////////////////////////////////////////////
    #region function
        private EMethodCreater_OrigEType():
            base("使用EType") { }
    #endregion
    /////////////////////////////////////////////////////////
    #region override function
        public override Fenvivia.EMethod CreateEMethod(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            return new EMethod();
        }
    #endregion
    /////////////////////////////////////////////////////////
    #region class EMethod
        public class EMethod : Fenvivia.EMethod
        {
            public override bool CreateBrokerOrder( APTrader.Symbol apt, EMethodArgs args)
            {
                // The order's type is used as is, with no zero-quantity check before placing.
                return apt.CreateBrokerOrder( args, args.SOrder.EType_);
            }
        }
    #endregion
    }
    #endregion

}
