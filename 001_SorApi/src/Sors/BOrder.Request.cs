using System;
using System.Globalization;
using Fenvivia;

namespace Sors
{
    public abstract partial class BOrder
    {
        /// <summary>
        /// Market 'M' with an empty price; any other type is sent as a limit 'L' at pri.
        /// </summary>
        protected void InitPrice(OrderPType ptype, double pri)
        {
            if (ptype == OrderPType.Market)
            {
                PriceType_ = (sbyte)'M';
                StrPrice_ = string.Empty;
            }
            else
            {
                PriceType_ = (sbyte)'L';
                StrPrice_ = pri.ToString(CultureInfo.InvariantCulture);
            }
            StrPrice2_ = string.Empty;
        }

        /// <summary>
        /// Foreign futures: a stop goes as stop market 'S' at pri and a stop limit as 'T' with the
        /// stop at pri and the limit at stpLmtPri, when the market's flags allow them; otherwise
        /// they are sent as limits at pri.
        /// </summary>
        protected void InitRFPrice(OrderPType ptype, double pri, double stpLmtPri, SymbolMarketFlags marketFlags)
        {
            InitPrice(ptype, pri);
            if (ptype == OrderPType.Stop && (marketFlags & SymbolMarketFlags.StopMarket) == SymbolMarketFlags.StopMarket)
            {
                PriceType_ = (sbyte)'S';
            }
            else if (ptype == OrderPType.StopLimit && (marketFlags & SymbolMarketFlags.StopLimit) == SymbolMarketFlags.StopLimit)
            {
                PriceType_ = (sbyte)'T';
                StrPrice2_ = stpLmtPri.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Copies str (system ANSI code page) into a native buffer of dstSize bytes, cut to fit and
        /// always null-terminated.
        /// </summary>
        public static unsafe void cli_strcpy(string str, sbyte* dst, int dstSize)
        {
            if (dst == null || dstSize <= 0)
                return;
            byte[] bytes = System.Text.Encoding.Default.GetBytes(str ?? string.Empty);
            int len = Math.Min(bytes.Length, dstSize - 1);
            for (int i = 0; i < len; ++i)
                dst[i] = (sbyte)bytes[i];
            dst[len] = 0;
        }

        /// <summary>
        /// Fills and sends a new order (isNew) or a cancel of AmendOrderKey, signed when the account
        /// has a signer; returns the error text, empty when sent.
        /// </summary>
        protected unsafe string SendOrdReq(TSorClient* sorcli, bool isNew, ESorAccMkt mkt, string symbID, string exchgID, sbyte tif)
        {
            TSorOrdReq req = default(TSorOrdReq);
            req.Mkt = mkt;
            cli_strcpy(AccRec.BrokerNo, req.BrkNo, TSorOrdReq.LenBrkNo);
            cli_strcpy(AccRec.AccNo, req.IvacNo, TSorOrdReq.LenAcc);
            cli_strcpy(AccRec.SubNo, req.SubacNo, TSorOrdReq.LenAcc);
            cli_strcpy(symbID, req.Symbol, TSorOrdReq.LenSymbol);
            cli_strcpy(exchgID, req.Exchg, TSorOrdReq.LenExchg);
            cli_strcpy(StrBSCode1_, req.Side, TSorOrdReq.LenCode);
            cli_strcpy(StrBSCode2_, req.Side2, TSorOrdReq.LenCode);
            cli_strcpy(((char)PriceType_).ToString(), req.PriType, TSorOrdReq.LenCode);
            cli_strcpy(StrPrice_, req.Pri, TSorOrdReq.LenPri);
            cli_strcpy(StrPrice2_, req.Pri2, TSorOrdReq.LenPri);
            cli_strcpy(OrigQuantity.ToString(), req.Qty, TSorOrdReq.LenQty);
            cli_strcpy(((char)tif).ToString(), req.TIF, TSorOrdReq.LenCode);
            cli_strcpy(AmendOrderKey, req.OrdKey, TSorOrdReq.LenOrdKey);
            if (AccRec.DigSgnCreater != null)
            {
                string digsgn = isNew
                    ? AccRec.DigSgnCreater.SignNewBrokerOrder(this, Symbol, OrigPType, (char)PriceType_, (char)tif, 1)
                    : AccRec.DigSgnCreater.SignChgBrokerOrder(this, Symbol, 0, 1);
                string errmsg = CheckDigSgn(isNew ? "下單" : "刪單", digsgn, req.DigSgn, TSorOrdReq.LenDigSgn);
                if (errmsg != null)
                    return errmsg;
            }
            string fnName = isNew ? "TSorClient_NewOrder" : "TSorClient_CancelOrder";
            sbyte* fnName_cstr = stackalloc sbyte[32];
            cli_strcpy(fnName, fnName_cstr, 32);
            if (isNew)
            {
                NewReqSeqNo_ = Module1.TSorClient_NewOrder(sorcli, &req);
                return CheckSendRequest(NewReqSeqNo_, fnName_cstr, BrokerResultType.NewOrder);
            }
            return CheckSendRequest(Module1.TSorClient_CancelOrder(sorcli, &req), fnName_cstr, BrokerResultType.AmendResult);
        }
    }
}
