/*
 * Keeps a registry of named factories that turn a symbol key into an order-placing strategy,
 * EMethod. CheckSymbolKey rewrites %-tokens in the key into four-digit year-month codes taken from
 * delivery-month rules. The CreateEMethod overrides use its result to choose the strategy.
 * EMethodArgs carries the signed quantities and the order context passed to
 * EMethod.CreateBrokerOrder, whose result tells the caller whether to keep placing the rest of the
 * split order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenvivia
{
    public abstract class EMethodCreater
    {
        string Name_;
        public abstract EMethod CreateEMethod(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM);

        /// <summary>
        /// Creaters_ finds creators by name; CreaterList_ keeps them in registration order for
        /// CreaterList.
        /// </summary>
        static SortedList<string, EMethodCreater> Creaters_ = new SortedList<string, EMethodCreater>();
        static List<EMethodCreater> CreaterList_ = new List<EMethodCreater>();
        /// <summary>
        /// 以名稱取得EMethodCreater。
        /// </summary>
        public static EMethodCreater GetEMethodCreater(string name)
        {
            EMethodCreater c;
            if (Creaters_.TryGetValue(name, out c))
                return c;

            // Fallbacks for names that are not registered: "Y" maps to the day-trade creator and
            // "N" to the EAuto creator. Any other unknown name yields null.
            if (name == "Y")
                return EMethodCreater_DayTrade.Creater_;

            if (name == "N" && c == null)
                return EMethodCreater_EAuto.Creater_;

            return null;
        }

        /// <summary>
        /// 加入一個 EMethodCreater。
        /// </summary>
        public static void AddEMethodCreater(EMethodCreater creater)
        {
            // A name that is already present is ignored, so the first creator registered under a
            // name wins and both collections stay in step.
            if (Creaters_.ContainsKey(creater.Name) == false)
            {
                Creaters_.Add(creater.Name, creater);
                CreaterList_.Add(creater);
            }
        }

        /// <summary>
        /// 已知的 EMethodCreater 列表。
        /// </summary>
        public static EMethodCreater[] CreaterList { get { return CreaterList_.ToArray(); } }

        /// <summary>
        /// 檢查商品名稱代號，透過 deliveryMods 將其轉為正確的月份進行替換。
        /// ex: TXF%R1 將會被轉成 TXF2403 之類的。
        /// </summary>
        /// <param name="symbolKey">輸入商品英數代號（不換月則不進行替換）。</param>
        public static bool CheckSymbolKey(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            // Without rules nothing is replaced, and symbolKey is returned unchanged.
            if (deliveryMods == null)
                return false;
                
            string mod_name = string.Empty;
            bool isRollOver = false;

            while (true)
            {
                //----- 解析出需要替換的名稱，ex: "%R3_1". -----
                int modns = Tools.GetModName(ref symbolKey, ref mod_name, '%');
                // A negative position means there are no more tokens and ends the loop. Otherwise
                // a date may be inserted at the reported position.
                if (modns < 0)
                    break;

                //----- 解析換月修正用的額外值。 -----
                int extInt = Tools.GetModExtInt(ref mod_name);

                //----- 進行替換。 -----
                InventoryDeliveryMonthMod mod = deliveryMods.Get(mod_name);
                // A token with no matching rule, or with a rule that gives no month today, gets no
                // date inserted and does not count as a rollover.
                if (mod != null)
                {
                    int dateInt;
                    //----- 進行替換。 -----
                    if (mod.GetTodayDeliveryMonth(out dateInt, forceRollOverHHMM))
                    {
                        // extInt shifts the month of the YYMM value, and per is the shifted month
                        // counted from zero. Example: 2411 with +2 gives per = 12, so year 24
                        // becomes 25 and the month becomes 1, giving 2501.
                        if (extInt != 0)
                        {
                            //將月份補正
                            int per = (dateInt % 100) - 1 + extInt;	//計算差異。
                            dateInt /= 100;									//取出年份。

                            // For a negative per, (per - 11) / 12 rounds the year step down,
                            // because C# division truncates. Example: 2401 with -2 gives per = -2,
                            // year 23 and month ((-2 % 12) + 12) % 12 + 1 = 11, so the result is
                            // 2311.
                            if (per >= 0)
                                dateInt = ((dateInt + (per / 12)) * 100) + ((per % 12) + 1);
                            else
                                dateInt = ((dateInt + ((per - 11) / 12)) * 100) + ((((per % 12) + 12) % 12) + 1);
                        }

                        // D4 pads to four digits, so year 5 with month 3 (503) becomes "0503".
                        symbolKey = symbolKey.Insert(modns, dateInt.ToString("D4"));
                        isRollOver = true;
                    }
                }
            }
            return isRollOver;
        }

        /// <summary>
        /// EMethod 名稱。
        /// </summary>
        public string Name { get { return Name_; } }
        /// <summary>
        /// EMethodCreater 初始化。
        /// </summary>
        public EMethodCreater(string name)
        {
            Name_ = name;
        }

        public override string ToString()
        {
            return Name_;
        }

    }

    public class EMethodArgs
    {
        public int QtyLeft;
        public int QtySplit;
        public AccRec AccRec;

        public SNewOrder SOrder;
        public APOrder APOrder;
        public string Result = String.Empty;
        public InventoryTable InvTable;
        public BrokerOrderCreater BrokerOrderCreater;

        public EMethodArgs(int qtySplit, APOrder apOrder, AccRec accRec, ref SNewOrder reqOrder, InventoryTable invTable, BrokerOrderCreater bordCreater)
        {
            SOrder = reqOrder;
            // Side_ Buy counts as a positive quantity, any other side as negative.
            QtyLeft = reqOrder.Side_ == OrderSide.Buy ? reqOrder.Quantity_ : -reqOrder.Quantity_;
            // Sells make QtyLeft negative, so a positive split size is negated to match. Selling
            // 10 with a split of 3 gives QtyLeft -10 and QtySplit -3. A split that is zero or
            // already negative is kept as it is.
            if (QtyLeft < 0 && qtySplit > 0)
                QtySplit = -qtySplit;
            else
                QtySplit = qtySplit;
            APOrder = apOrder;
            AccRec = accRec;

            InvTable = invTable;
            BrokerOrderCreater = bordCreater;
        }
    }

    public abstract class EMethod
    {
        /// <summary>
        /// 這是下單的主要方法。
        /// </summary>
        /// <returns>傳回值決定流程的後續動作
        /// true ：回到PAdder繼續完成未完成的下單分量。
        /// false：不再進行後續處理。
        /// </returns>
        public abstract bool CreateBrokerOrder(APTrader.Symbol apt, EMethodArgs args);
    }

    public class EMethodCreater_EType : EMethodCreater
    {
        protected OrderEType EType_;

        public EMethodCreater_EType(string name, OrderEType etype)
            : base(name)
        {
            EType_ = etype;
        }

        /// <summary>
        /// Fenvivia.EMethod is written out because the nested class EMethod hides that name inside
        /// this type.
        /// </summary>
        public override Fenvivia.EMethod CreateEMethod(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            // A key that was rolled over gets a ClearInv method for net inventory instead of one
            // for EType_.
            if (CheckSymbolKey(ref symbolKey, deliveryMods, forceRollOverHHMM))
                return new EMethodCreater_ClearInv.EMethod(InventoryKind.Net);

            return new EMethod(EType_);
        }

        protected class EMethod : Fenvivia.EMethod
        {
            OrderEType EType_;

            public EMethod(OrderEType etype)
            {
                EType_ = etype;
            }

            public override bool CreateBrokerOrder(APTrader.Symbol apt, EMethodArgs args)
            {
                // Hands the order to the symbol along with the stored EType.
                return apt.CreateBrokerOrder(args, EType_);
            }
        }
    }

    public class EMethodCreater_DayTrade : EMethodCreater_EType
    {
        /// <summary>
        /// 註冊給靜態函數使用。
        /// </summary>
        public static void Register()
        {
            // Registration makes this creator findable under its own name; GetEMethodCreater also
            // returns it for "Y" even without registration.
            AddEMethodCreater(Creater_);
        }

        /// <summary>
        /// The private constructor and the static Creater_ make this one shared instance.
        /// </summary>
        EMethodCreater_DayTrade() : base("當沖", OrderEType.DayTrade) { }

        internal static EMethodCreater_DayTrade Creater_ = new EMethodCreater_DayTrade();

        public override Fenvivia.EMethod CreateEMethod(ref string symbolKey, InventoryDeliveryMonthMods deliveryMods, int forceRollOverHHMM)
        {
            // Rolls the symbol over but ignores the result, so day trading always gets a DayTrade
            // method, unlike the base override. Here new EMethod resolves to the nested class
            // inherited from EMethodCreater_EType.
            CheckSymbolKey(ref symbolKey, deliveryMods, forceRollOverHHMM);
            return new EMethod(EType_);
        }
    }
}
