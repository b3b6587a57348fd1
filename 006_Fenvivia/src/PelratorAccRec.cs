/*
 * Keeps one shared AccRec per account key of the form broker-account-sub in a static sorted list,
 * so fetching by fields or by a persisted string yields the same instance, and the first insertion
 * raises AccRecCreated. Each AccRec rebuilds its key, persistent string and display string
 * whenever its market or name changes, then raises DataChanged. AccRecs creates records from keys
 * through that shared list and attaches order creaters for each record's market.
 * DefaultDigSgnCreater leaves signing to subclasses and adds a round-robin pool of pre-signed
 * strings.
 */
namespace Fenvivia {
    using System;
    using System.Collections.Generic;

#region AccRec
    public sealed class AccRec : IAccRec {
#region global repository
        private static SortedList<string, AccRec>   GlobalAccRecs_ = new SortedList<string, AccRec>();
        public  static event AccRecCreatedHandler   AccRecCreated;
        /// <summary>
        /// The candidate is always built first and kept only when its key is new. An existing
        /// record is updated only while it has no BrokerConnection and the candidate names a
        /// market. For example, stored "1-B-A-S-Old" fetched with "2-B-A-S-New" takes market 2 and
        /// name New and raises DataChanged. A candidate parsed from "B-A-S" has market None, so the
        /// stored values stay.
        /// </summary>
        private static AccRec FetchAccRec(AccRec refAccRec) {
            AccRec accRec;
            if(GlobalAccRecs_.TryGetValue(refAccRec.AccKey, out accRec)) {
                if(accRec.BrokerConnection_ == null  &&  refAccRec.AccMarket_ != AccMarket.None) {
                    if(accRec.AccMarket_ != refAccRec.AccMarket_  ||
                        accRec.AccName_ != refAccRec.AccName_) {
                        accRec.AccMarket_   = refAccRec.AccMarket_;
                        accRec.AccName_     = refAccRec.AccName_;
                        accRec.OnDataChanged();
                    }
                }
                return accRec;
            } else {
                // The record is added before the event fires, so handlers can already find it
                // through TryGetAccRec.
                GlobalAccRecs_.Add(refAccRec.AccKey, refAccRec);
                if(AccRecCreated != null) AccRecCreated(refAccRec);
                return refAccRec;
            }
        }
        public static AccRec FetchAccRec(string persistentString) {
            return FetchAccRec( new AccRec(persistentString) );
        }
        public static AccRec FetchAccRec(AccMarket type,
            string brokerNo, string accNo, string subNo, string accName) {
            return FetchAccRec( new AccRec(type, brokerNo, accNo, subNo, accName) );
        }
        public static AccRec TryGetAccRec(string brokerNo, string accNo, string subNo) {
            // This format must match the key built in OnDataChanged, or lookups by parts will
            // miss.
            return TryGetAccRec(string.Format("{0}-{1}-{2}", brokerNo, accNo, subNo));
        }
        public static AccRec TryGetAccRec(string accKey) {
            AccRec accRec;
            GlobalAccRecs_.TryGetValue(accKey, out accRec);
            return accRec;
        }
        public static IList<AccRec> AccList {
            // SortedList.Values is a live view ordered by key, so it grows as records are fetched.
            get {return GlobalAccRecs_.Values;}
        }
#endregion

#region class implementation
        private AccRec(AccMarket type, string brokerNo, string accNo, string subNo, string accName) {
            AccMarket_  = type;
            BrokerNo_   = brokerNo;
            AccNo_      = accNo;
            SubNo_      = subNo;
            AccName_    = accName;
            OnDataChanged();
        }
        /// <summary>
        /// A five-part string "market-broker-acc-sub-name" carries everything; segments after the
        /// fifth are ignored, so a name containing '-' keeps only its first piece.
        /// </summary>
        private AccRec(string persistentString) {
            string[] segs = persistentString.Split('-');
            if(segs.Length >= 5) {
                int i;
                // A non-numeric first segment falls back to None instead of throwing.
                AccMarket_  = int.TryParse(segs[0], out i) ? (AccMarket)i : AccMarket.None;
                BrokerNo_   = segs[1];
                AccNo_      = segs[2];
                SubNo_      = segs[3];
                AccName_    = segs[4];
            } else if(segs.Length >= 3) {
                AccMarket_  = AccMarket.None;
                BrokerNo_   = segs[0];
                AccNo_      = segs[1];
                SubNo_      = segs[2];
                AccName_    = segs.Length > 3 ? segs[3] : string.Empty;
            } else {
                // Two segments mean no sub-account; a string without any '-' leaves every field
                // empty, giving the key "--".
                if(segs.Length == 2) {
                    AccMarket_  = AccMarket.None;
                    BrokerNo_   = segs[0];
                    AccNo_      = segs[1];
                    SubNo_      = string.Empty;
                    AccName_    = string.Empty;
                } else {
                    AccMarket_  = AccMarket.None;
                    BrokerNo_   = string.Empty;
                    AccNo_      = string.Empty;
                    SubNo_      = string.Empty;
                    AccName_    = string.Empty;
                }
            }
            OnDataChanged();
        }
        /// <summary>
        /// Broker, account and sub numbers have no setters, so the key stays fixed after
        /// construction and the entry in the shared list remains valid; only the market and the
        /// name can change the derived strings.
        /// </summary>
        private void OnDataChanged() {
            AccKey_             = string.Format("{0}-{1}-{2}", BrokerNo_, AccNo_, SubNo_);
            PersistentStr_      = string.Format("{0}-{1}-{2}", (int)AccMarket_, AccKey_, AccName_);
            DisplayStr_         = string.Empty;
            if(AccMarket_ != AccMarket.None) {
                for(int count = AccMarketManager.AccMarketCount, i = 0; i < count; i++) {
                    AccMarketDesp desp = AccMarketManager.GetAccMarketDesp(i);
                    // A descriptor matches when all of its flag bits are set in this market, so a
                    // combined market collects several short names, concatenated in descriptor
                    // index order.
                    if(desp != null  &&  (desp.AccMarket & AccMarket_) == desp.AccMarket) {
                        DisplayStr_     = DisplayStr_ + desp.ShortName;
                    }
                }
            }
            // With market None the prefix is empty, so the display string starts with '-', e.g.
            // "-B-A-S-Name".
            DisplayStr_     = string.Format("{0}-{1}-{2}", DisplayStr_, AccKey_, AccName_);
            if(DataChanged != null) DataChanged(this, EventArgs.Empty);
        }
        public event EventHandler       DataChanged;
        /// <summary>
        /// Orders are ignored while AccOrders_ is null; TryGetBrokerOrder likewise returns null
        /// then.
        /// </summary>
        internal void AddBrokerOrder(BrokerOrder border) {
            if(AccOrders_ != null) AccOrders_.AddBrokerOrder(border);
        }
        public BrokerOrder TryGetBrokerOrder(int tdayYYYYMMDD, string ordkey) {
            return AccOrders_ == null ? null : AccOrders_.TryGetBrokerOrder(tdayYYYYMMDD, ordkey);
        }
        public override string ToString() {
            return DisplayStr_;
        }

        public AccMarket AccMarket {
            get {return AccMarket_;}
            set {AccMarket_=value; OnDataChanged();}
        }
        public string BrokerNo {
            get {return BrokerNo_;}
        }
        public string AccNo {
            get {return AccNo_;}
        }
        public string SubNo {
            get {return SubNo_;}
        }
        public string AccName {
            get {return AccName_;}
            set {AccName_=value; OnDataChanged();}
        }
        public string AccKey {
            get {return AccKey_;}
        }
        public string PersistentString {
            get {return PersistentStr_;}
        }

        private AccMarket               AccMarket_;
        private string                  BrokerNo_;
        private string                  AccNo_;
        private string                  SubNo_;
        private string                  AccName_;
        private string                  AccKey_;
        private string                  DisplayStr_;
        private string                  PersistentStr_;
        /// <summary>
        /// Stays null until assigned from within the assembly.
        /// </summary>
        internal AccOrders              AccOrders_;
#endregion

#region BrokerConnection / BrokerOrderCreater
        public AccOrders                    AccOrders                   {get {return AccOrders_;}}
        public BrokerOrderCreaters          OrderCreaters               {get {return OrderCreaters_;} set {OrderCreaters_ = value;}}
        public BrokerConnection             BrokerConnection            {get {return BrokerConnection_;} set {BrokerConnection_ = value;}}
        public IBOrderDigSgnCreater         DigSgnCreater               {get {return DigSgnCreater_;} set {DigSgnCreater_ = value;}}
        /// <summary>
        /// clsName is expected as "ClassName:subject"; a colon missing or at index 0 returns false
        /// with the creater cleared. For "Pkg.Signer:CN=x" the class "Pkg.Signer" is created and
        /// "CN=x" passed as subject. True requires both that the object implements
        /// IBOrderDigSgnCreater and that CreateSigner succeeds; if CreateSigner fails, the created
        /// object stays assigned.
        /// </summary>
        public bool LoadDigSgnCreater(string clsName, string userid) {
            DigSgnCreater_          = null;
            int segEnd              = clsName.IndexOf(':');
            if(segEnd <= 0) return false;
            string subject          = clsName.Substring(segEnd+1);
            clsName                 = clsName.Substring(0, segEnd);
            DigSgnCreater_          = Tools.CreateAssemblyObject(clsName) as IBOrderDigSgnCreater;
            return DigSgnCreater_ != null  &&  DigSgnCreater_.CreateSigner(subject, userid, this);
        }
        private BrokerOrderCreaters         OrderCreaters_      = null;
        private BrokerConnection            BrokerConnection_   = null;
        private IBOrderDigSgnCreater        DigSgnCreater_       = null;
#endregion
    }
#endregion

#region AccRecs
    public class AccRecs : AccRecsBase<AccRec> {
        /// <summary>
        /// Because FetchAccRec may return an existing shared record, non-null creaters replace that
        /// record's OrderCreaters for every holder; with null creaters its current ones are kept.
        /// </summary>
        protected override AccRec CreateByAccKey(string accKey, BrokerOrderCreaters creaters) {
            AccRec accRec = AccRec.FetchAccRec(accKey);
            if(creaters != null) accRec.OrderCreaters = creaters.CreateAccCreaters(accRec.AccMarket);
            return accRec;
        }
    }
#endregion

#region DefaultDigSgnCreater
    public abstract class DefaultDigSgnCreater : IBOrderDigSgnCreater {
        public abstract Signer              Signer  {get;}
        public abstract bool                CreateSigner(string subjectName, string userid, AccRec accRec);
        public abstract string              SignNewBrokerOrder(BrokerOrder border, BrokerSymbol outSymbol, OrderPType ptype, char poType, char tif, int shUnit);
        public abstract string              SignChgBrokerOrder(BrokerOrder border, BrokerSymbol outSymbol, int qtyDel, int shUnit);
        public abstract string              LastErr {get;}
        /// <summary>
        /// Signs the strings "1" through count; a count of zero or less keeps any earlier pool. The
        /// index is reset to -1 so the next GetPreDigsgn returns the first entry.
        /// </summary>
        public void PreloadDigSgn(int count) {
            if(count <= 0) return;
            PreDigsgn_                  = new List<string>(count);
            for(int i = 0; i < count; i++) {
                PreDigsgn_.Add( Signer.SignAndEncrypt((i + 1).ToString()) );
            }
            PreDigsgnIdx_               = -1;
        }
        public string GetPreDigsgn() {
            if(PreDigsgn_ == null) return null;
            // Cycles round-robin: with three entries successive calls return entries 0, 1, 2, 0
            // and so on.
            return PreDigsgn_[PreDigsgnIdx_ = (PreDigsgnIdx_+1) % PreDigsgn_.Count];
        }
        public string GetSignerSub() {
            // Returns an empty string when no signer exists.
            return Signer == null ? string.Empty : Signer.Certificate.Subject.ToString();
        }
        protected DefaultDigSgnCreater() {
        }
        private List<string>           PreDigsgn_;
        private int                     PreDigsgnIdx_;
    }
#endregion
}
