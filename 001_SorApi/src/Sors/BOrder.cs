using System;
using Fenvivia;

namespace Sors
{
    public abstract partial class BOrder : BrokerOrder
    {
        /// <summary>
        /// The price type is a single native char: 'M' is set for the inventory orders.
        /// </summary>
        protected sbyte PriceType_;
        protected string StrPrice_ = null;
        protected string StrPrice2_ = null;

        /// <summary>
        /// NewReqSeqNo_ is the request number of the new-order request, set when the order is
        /// sent; LastReqSeqNo_ is updated by CheckSendRequest.
        /// </summary>
        public uint NewReqSeqNo { get { return this.NewReqSeqNo_; } }
        protected UInt32 NewReqSeqNo_ = 0;
        public uint LastReqSeqNo { get { return this.LastReqSeqNo_; } }
        protected UInt32 LastReqSeqNo_ = 0;

        public BOrder(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, int qtyInventory, OrderEType etype)
            : base(owner, accRec, bsymb, qtyInventory, etype)
        {
        }
        public BOrder(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, int qtyInventory)
            : base(owner, accRec, bsymb, qtyInventory)
        {
        }
        public BOrder(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, double pri, int qty, OrderEType etype)
            : base(owner, accRec, bsymb, pri, qty, etype)
        {
        }

        public BOrder(IBrokerOrderOwner owner, AccRec accRec, BrokerSymbol bsymb, PersistentSplitter ps)
            : base(owner, accRec, bsymb, ps)
        {
        }

        public abstract unsafe string SendNewOrder(TSorClient* sorcli);
        public abstract unsafe string SendCancel(TSorClient* sorcli);

        /// <summary>
        /// A request number of zero means the send failed; otherwise it becomes the last request
        /// number and the result is Success with an empty message.
        /// </summary>
        protected unsafe string CheckSendRequest(UInt32 reqSeqNo, sbyte* fnName, BrokerResultType resultType)
        {
            string errmsg = null;
            if (reqSeqNo != 0)
            {
                LastReqSeqNo_ = reqSeqNo;
                SetResult(BrokerResultCode.Success, string.Empty, resultType);
                return string.Empty;
            }
            else
            {
                errmsg = string.Format("{0}() 失敗!", new string(fnName));
                SetResult(BrokerResultCode.OtherError, errmsg, resultType);
                return errmsg;
            }
        }

        /// <summary>
        /// Returns an error message when the signature is null or empty, or null after the
        /// signature has been copied into the native buffer.
        /// </summary>
        protected unsafe string CheckDigSgn(string cmdStr, string digsgn, sbyte* digsgn_cstr, int digsgn_len)
        {
            if (string.IsNullOrEmpty(digsgn))
            {
                return string.Format("簽章失敗,無法{0}: {1}", cmdStr, AccRec.DigSgnCreater.LastErr);
            }

            // Line breaks and spaces are stripped before copying, so a wrapped signature text is
            // sent as one line.
            digsgn = digsgn.Replace("\n", "").Replace("\r", "").Replace(" ", "");
            cli_strcpy(digsgn, digsgn_cstr, digsgn_len);
            return null;
        }

    }
}
