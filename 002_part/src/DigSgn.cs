/*
 * Signs broker orders through a certificate component and queries and parses futures inventory
 * over a SOR client. DigSgnCreater's CreateSigner checks the user's certificate and keeps the
 * signer and user id. The two Sign methods then build a comma-separated order string and sign it
 * with PKCS#7, unless the base class already holds a signature. QueryAgent sends one inventory
 * request per futures market in the account's market flags, tagging each with a five-character
 * prefix. ParseQueryResult later reads that prefix to choose the parser that turns result rows
 * into inventory entries on the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;

using SecuComp;
using SecuComp.Model;

using Fenvivia;

using TwLoader = Almedor.PELRATOR.TW.MarketLoader;

public class DigSgnCreater : DefaultDigSgnCreater
{

    /// <summary>
    /// Data-contract shape of a JSON-RPC style request; the Params property is serialized under the
    /// name "params".
    /// </summary>
    [DataContract()]
    class SignStr
    {
        [DataMember()]
        public string jsonrpc { get; set; }

        [DataMember()]
        public string id { get; set; }

        [DataMember()]
        public string Method { get; set; }

        [DataMember(Name = "params")]
        public SignContent Params { get; set; }
    }

    [DataContract()]
    class SignContent
    {
        [DataMember()]
        public string subject { get; set; }

        [DataMember()]
        public string signature { get; set; }

        [DataMember()]
        public string ip { get; set; }

        [DataMember()]
        public string source { get; set; }
    }

    private SecuCompSigner TallaLioSigner;

    /// <summary>
    /// Built with an empty string array and handed out unchanged by the Signer property.
    /// </summary>
    private Fenvivia.Signer Signer_ = new Fenvivia.Signer(new string[0]);
    private string UID_;
    private string certCN;
    private string orgName = "ENTRUST";
    private string orgID = "YOUR_ORG_ID";

    /// <summary>
    /// Holds the reason for the last failed certificate check and is exposed through LastErr.
    /// </summary>
    private string lastErr_ = string.Empty;

    public DigSgnCreater() { }

    /// <summary>
    /// Must run before either Sign method, because it creates TallaLioSigner and sets UID_, the
    /// signer identity; without it the signer field is null.
    /// </summary>
    public override bool CreateSigner(string subjectName, string userid, AccRec accRec)
    {
        //取得憑證之CommonName

        Dictionary<ESecuCompFilterType, string> dic = new Dictionary<ESecuCompFilterType, string>();
        dic.Add(ESecuCompFilterType.UID, userid);
        dic.Add(ESecuCompFilterType.CN, subjectName);

        // The filter combines the user id (UID) and the subject common name (CN) so the component
        // can find that user's certificate.
        certCN = SecuComp.SecuComp.BuildFilterString(dic);    

        TallaLioSigner = new SecuCompSigner("YOUR_ORG_ID", "ENTRUST");
        ISecuComp_QueryStateExResult nRet = TallaLioSigner.QueryCertState(userid, certCN);
        UID_ = userid;

        if (!nRet.IsCertExist)
        {
            lastErr_ = string.Format("{0}憑證不存在", userid);
            return false;
        }

        bool good = false;
        // Only "None" gives true; "Apply" and "Renew" set an error message, and any other value
        // also returns false but leaves lastErr_ as it was.
        switch (nRet.SuggestAction)
        {
            case "Apply":
                lastErr_ = string.Format("{0} SuggestAction:{1},請申請憑證", userid, nRet.SuggestAction);
                good = false;
                break;
            case "Renew":
                lastErr_ = string.Format("{0} SuggestAction:{1},請更新憑證", userid, nRet.SuggestAction);
                good = false;
                break;
            case "None":
                good = true;
                break;
        }
        return good;
    }

    public override string LastErr
    {
        get { return lastErr_; }
    }

    //產生新單電子簽章
    public override string SignNewBrokerOrder(BrokerOrder border, BrokerSymbol outSymbol, OrderPType ptype, char poType, char tif, int shUnit)
    {
        // A non-empty value from the base class means this order was already signed, so the stored
        // signature is reused and no new signature is made.
        string signature = base.GetPreDigsgn();
        if (!string.IsNullOrEmpty(signature))
        {//已經算過
            return signature;
        }

        // "New,symbol,acc,side,ptype,price,qty,poType,tif", the quantity in shUnit lots.
        string val = string.Format("New,{0},{1},{2},{3},{4},{5},{6},{7}"
            , border.BrokerSymbolKey, border.AccRec.AccKey, border.Side, ptype, border.OrigPrice, border.OrigQuantity / shUnit, poType, tif);

        //呼叫元件裡的PKCS方法來进行簽章
        ISecuComp_SignPKCSResult nRet = TallaLioSigner.SignPKCS7(UID_, UID_, val, 12);

        signature = nRet.Signature;
        return signature;
    }

    //產生電子簽章
    public override string SignChgBrokerOrder(BrokerOrder border, BrokerSymbol outSymbol, int qtyDel, int shUnit)
    {
        // Same reuse check as for new orders: a stored signature skips signing.
        string signature = base.GetPreDigsgn();;
        if (!string.IsNullOrEmpty(signature))
        {//已經算過
            return signature;
        }

        // A qtyDel of 0 marks a delete, so the string starts with "Del"; a qtyDel of 5 gives
        // "Chg:5", then symbol, account, order number and amend key.
        string val = string.Format("{0},{1},{2},{3},{4}"
            , (qtyDel == 0 ? "Del" : "Chg:" + qtyDel.ToString()), border.BrokerSymbolKey, border.AccRec.AccKey, border.OrderNo, border.AmendOrderKey);

        //呼叫元件裡的PKCS方法來进行簽章
        ISecuComp_SignPKCSResult nRet = TallaLioSigner.SignPKCS7(UID_, UID_, val, 12);

        signature = nRet.Signature;
        return signature;
    }

    public override Signer Signer
    {
        get { return Signer_; }
    }
}

public class QueryAgent : SorApi.SorApiQryAgent
{
    TTwfInvParser TwfInvParser_ = new TTwfInvParser();
    TFrfInvParser FrfInvParser_ = new TFrfInvParser();

    public void SendQueryInventoryStr(AccRec accRec, SorApi.SorClient sorcli, string taskName, string myid)
    {
        // Fields are separated by \x01; the myid tag ("qinv:" or "finv:") followed by the account
        // key comes right after the leading dashes.
        string proccmd = "-----" + myid + accRec.AccKey
            + "\x01" + taskName + "\u0001bkno=" + accRec.BrokerNo + "\x01ivac=" + accRec.AccNo;
        if (!String.IsNullOrEmpty(accRec.SubNo))
        {
            proccmd = proccmd + "\x01subac=" + accRec.SubNo;
        }
        // Only the foreign futures request carries the connection's USER_ID.
        if (myid == "finv:")
        {
            proccmd = proccmd + "\x01USER_ID=" + accRec.BrokerConnection.ConnectionParam.UserID;
        }

        sorcli.SendSorRequest(128, proccmd);
    }


    /// <summary>
    /// Returns -1 when the account market equals the stock market, which is not queried; otherwise
    /// returns how many requests were sent, from 0 to 2.
    /// </summary>
    public override int QueryInventory(AccRec accRec, SorApi.SorClient sorcli)
    {
        if (accRec.AccMarket == TwLoader.TwStkAccMarket.AccMarket) //證券不查
            return -1;

        int nQryCount = 0;
        // The bitwise test succeeds only when every bit of the futures market value is set in the
        // account's market flags, so one account can trigger both requests.
        if (TwLoader.TwFutAccMarket != null && (accRec.AccMarket & TwLoader.TwFutAccMarket.AccMarket) == TwLoader.TwFutAccMarket.AccMarket)
        {
            ++nQryCount;
            SendQueryInventoryStr(accRec, sorcli, "QINV", "qinv:");
        }

        if (TwLoader.FrFutAccMarket != null && (accRec.AccMarket & TwLoader.FrFutAccMarket.AccMarket) == TwLoader.FrFutAccMarket.AccMarket)
        {
            ++nQryCount;
            SendQueryInventoryStr(accRec, sorcli, "sgtp.account.openPositions", "finv:");
        }
        return nQryCount;
    }

    public override bool ParseQueryResult(BrokerConnection conn, SorApi.SorTaskResult taskResult)
    {
        string workID = taskResult.WorkID;
        // A WorkID shorter than five characters makes Substring throw; the text after the prefix
        // is passed on as the account key.
        string prefix = workID.Substring(0,5);
        if (prefix.CompareTo("qinv:")==0)
        {
            TwfInvParser_.ParseInv(conn, taskResult, workID.Substring(5));
            return true;
        }
        else if (prefix.CompareTo("finv:") == 0)
        {
            FrfInvParser_.ParseInv(conn, taskResult, workID.Substring(5));
            return true;
        }
        // False tells the caller this result was not an inventory reply.
        return false;
    }

    abstract class TInvParser
    {
        protected TQtys fldBQtys = new TQtys();
        protected TQtys fldSQtys = new TQtys();

        /// <summary>
        /// Add hides the List method so null fields, which NameField returns for a missing column,
        /// are dropped when added through this type.
        /// </summary>
        protected class TQtys : List<SorApi.SorField>
        {
            public void Add(SorApi.SorField fld)
            {
                if (fld != null)
                    base.Add(fld);
            }
            /// <summary>
            /// Sums the integer values of the listed fields in one row; any value that does not
            /// parse adds nothing.
            /// </summary>
            public int SumQty(SorApi.SorTable table, uint rowL)
            {
                int ret = 0;
                int qty;
                foreach (var fld in this)
                    if (int.TryParse(table.RecordField(rowL, fld), out qty))
                        ret += qty;
                return ret;
            }

        }
        /// <summary>
        /// Subclasses return false to skip a table, and may use this call to look up the columns
        /// they will read for that table's rows.
        /// </summary>
        protected abstract bool OnBeforeTable(BrokerConnection conn, SorApi.SorTable table, AccRec acc);
        protected abstract bool OnGetInvRec(SorApi.SorTable table, uint rowL, out string symbid, out int qty);

        public void ParseInv(BrokerConnection conn, SorApi.SorTaskResult taskResult, string acckey)
        {
            // An unknown account key ends parsing with nothing recorded.
            AccRec accRec = AccRec.TryGetAccRec(acckey);
            if (accRec == null) return;

            // Shared across all tables of one result, so a symbol id seen in an earlier table is
            // reused and reported as not new.
            SortedList<string, BrokerSymbol> symbols = new SortedList<string, BrokerSymbol>();


            for (uint nTabL = taskResult.TablesCount, iTab = 0; iTab < nTabL; ++iTab)
            {
                SorApi.SorTable table = taskResult.IndexTable(iTab);
                uint nRecL = table.RecordsCount;
                if (nRecL == 0) continue;
                if (!OnBeforeTable(conn, table, accRec))
                    continue;

                for (uint iRec = 0; iRec < nRecL; iRec++)
                {
                    string symbid;
                    int qty;
                    // Rows rejected by the subclass or with an empty symbol id are skipped.
                    if (!OnGetInvRec(table, iRec, out symbid, out qty)
                    || String.IsNullOrEmpty(symbid))
                        continue;

                    bool bNewSymbol;
                    BrokerSymbol symbol;
                    // The assignment records whether the lookup failed, so the symbol is created
                    // and flagged as new only on its first appearance.
                    if (bNewSymbol = !symbols.TryGetValue(symbid, out symbol))
                        symbols.Add(symbid, symbol = new BrokerSymbol(symbid));

                    conn.AddInventory(accRec, symbol, qty, bNewSymbol);
                }

            }
        }
    }

    class TTwfInvParser : TInvParser
    {
        SorApi.SorField fldSymb;
        SorApi.SorField fldbid;
        SorApi.SorField fldask;

        protected override bool OnBeforeTable(BrokerConnection conn, SorApi.SorTable table, AccRec acc)
        {
            SorApi.SorFields flds = table.Fields;
            // A table with only one column is treated as an error reply, and its first cell is
            // logged as the message.
            if (flds.Count == 1)
            {
                conn.WriteLogMsg(MessageLevel.Warning, string.Format("twf庫存查詢失敗:{0}:{1}", acc.ToString(), table.RecordIndexField(0u, 0u)));
                return false;
            }

            if ((fldSymb = flds.NameField("FutNo")) == null)
                return false;
            fldbid = flds.NameField("TotalBid");
            fldask = flds.NameField("TotalAsk");
            return true;
        }

        protected override bool OnGetInvRec(SorApi.SorTable table, uint rowL, out string symbid, out int qty)
        {
            symbid = table.RecordField(rowL, fldSymb);

            int qbid = 0, qask=0;
            int.TryParse(table.RecordField(rowL, fldbid), out qbid);
            int.TryParse(table.RecordField(rowL, fldask), out qask);
            // Net position is bid minus ask; for example TotalBid 5 and TotalAsk 2 give 3. A value
            // that fails to parse counts as 0, and the row is always accepted.
            qty = qbid - qask;

            return true;
        }
    }

    class TFrfInvParser : TInvParser
    {
        SorApi.SorField fldCOMNO;
        SorApi.SorField fldExg;
        SorApi.SorField fldQty;

        protected override bool OnBeforeTable(BrokerConnection conn, SorApi.SorTable table, AccRec acc)
        {
            SorApi.SorFields flds = table.Fields;
            if (flds.Count == 1)
            {
                conn.WriteLogMsg(MessageLevel.Warning, string.Format("frf庫存查詢失敗:{0}:{1}", acc.ToString(), table.RecordIndexField(0u, 0u)));
                return false;
            }

            // Without a SYMBOL column the table is skipped.
            if ((fldCOMNO = flds.NameField("SYMBOL")) == null)
                return false;
            fldBQtys.Add(flds.NameField("BKNO"));
            fldBQtys.Add(flds.NameField("IVAC"));
            fldQty = flds.NameField("LONG");
            return true;
        }

        protected override bool OnGetInvRec(SorApi.SorTable table, uint rowL, out string symbid, out int qty)
        {
            symbid = table.RecordField(rowL, fldCOMNO);
            // Rows whose LONG value is not an integer are rejected and not added to inventory.
            return int.TryParse(table.RecordField(rowL, fldQty), out qty);
        }
    }
}
