/*
 * Sends inventory queries for one account to a SOR client and routes each reply to a parser for
 * its market. QueryInventory sends one request per market the account belongs to, each tagged with
 * a five-character prefix, and returns how many it sent. ParseQueryResult reads the first five
 * characters of the reply's work ID to choose a parser and passes the rest on as the account key.
 * Each parser walks every table in the reply, has its subclass locate columns and read rows, and
 * reports a signed quantity per row to the connection. The parser instances keep their column
 * handles in fields between calls.
 */
using System;
using System.Collections.Generic;

using Fenvivia;

using Almedor.PELRATOR;
using Almedor.PELRATOR.TW;

using SorApi;

public class QueryAgent : SorApi.SorApiQryAgent
{
	//==== Query Replys ====//
	public void SendQueryInventoryStr(AccRec accRec, SorClient sorcli, string taskName, string myid)
	{
		string vars = "-----" + myid + accRec.AccKey + "\u0001"
			+ taskName + "\u0001"
			+ "bkno=" + accRec.BrokerNo + "\u0001"
			+ "ivac=" + accRec.AccNo;

		// The subaccount field is appended only when the account has one.
		if (!string.IsNullOrEmpty(accRec.SubNo))
			vars += ("\u0001" + "subac=" + accRec.SubNo);

		sorcli.SendSorRequest(128u, vars);
	}

	/// <summary>
	/// The stock market must match exactly, while each futures market needs all of its bits set in
	/// the account's market, so one account can trigger several requests. Returns 0 when no market
	/// matches or none is loaded.
	/// </summary>
	public override int QueryInventory(AccRec accRec, SorClient sorcli)
	{
		int taskcnt = 0;

		if (MarketLoader.TwStkAccMarket != null
			&& accRec.AccMarket == MarketLoader.TwStkAccMarket.AccMarket)
		{
			++taskcnt;
			SendQueryInventoryStr(accRec, sorcli, "QINVS", "sinv:");
		}

		if (MarketLoader.TwFutAccMarket != null
			&& ((accRec.AccMarket & MarketLoader.TwFutAccMarket.AccMarket) == MarketLoader.TwFutAccMarket.AccMarket))
		{
			++taskcnt;
			SendQueryInventoryStr(accRec, sorcli, "QINV", "qinv:");
		}
	
		if (MarketLoader.FrFutAccMarket != null
			&& ((accRec.AccMarket & MarketLoader.FrFutAccMarket.AccMarket) == MarketLoader.FrFutAccMarket.AccMarket))
		{
			++taskcnt;
			SendQueryInventoryStr(accRec, sorcli, "QINVF", "finv:");
		}
		return taskcnt;        
	}

	public override bool ParseQueryResult(BrokerConnection conn, SorTaskResult taskResult)
	{
		string taskID = taskResult.WorkID;

		// The work ID must be at least five characters long. The text after the tag is the account
		// key.
		string invType = taskID.Substring(0, 5);
		if (invType.CompareTo("sinv:") == 0)
        {
			TwsInvParser_.ParseInv(conn, taskResult, taskID.Substring(5));
			return true;
        }
		if (invType.CompareTo("qinv:") == 0)
        {
			TwfInvParser_.ParseInv(conn, taskResult, taskID.Substring(5));
			return true;
        }
		if (invType.CompareTo("finv:") == 0)
		{
			FrfInvParser_.ParseInv(conn, taskResult, taskID.Substring(5));
			return true;
        }
		// Returns false when the tag is none of the three.
		return false;
    }

	/// <summary>
	/// These three instances serve every reply, and OnBeforeTable overwrites their column fields
	/// for each table.
	/// </summary>
	private TTwsInvParser TwsInvParser_ = new TTwsInvParser();
	private TTwfInvParser TwfInvParser_ = new TTwfInvParser();
	private TFrfInvParser FrfInvParser_ = new TFrfInvParser();

	/// <summary>
	/// The base class supplies the table and row loop, and subclasses supply column lookup
	/// (OnBeforeTable) and row decoding (OnGetInvRec).
	/// </summary>
	private abstract class TInvParser
    {
		protected abstract bool OnBeforeTable(BrokerConnection conn, SorTable table, AccRec acc);
		protected abstract bool OnGetInvRec(SorTable table, uint rowL, out string symbid, out int qty);
		
		public void ParseInv(BrokerConnection conn, SorTaskResult taskResult, string acckey)
        {
			// If the account key is unknown, the whole reply is dropped.
			AccRec accRec = AccRec.TryGetAccRec(acckey);
			if (accRec == null)
				return;

			// Shared across all tables of one reply, so isinserted is true only the first time a
			// symbol appears in this reply.
			SortedList<string, BrokerSymbol> symbols = new SortedList<string, BrokerSymbol>();

			uint tableslen = taskResult.TablesCount;
			for (uint tableindex = 0; tableindex < tableslen; ++tableindex)
            {
				SorTable table = taskResult.IndexTable(tableindex);

				uint reccnt = table.RecordsCount;
				// A table is skipped when it is empty or when the subclass rejects its columns.
				if (reccnt <= 0 || !OnBeforeTable(conn, table, accRec))
					continue;

				for (uint iR = 0; iR < reccnt; ++iR)
				{
					string symbid;
					int qty;
					// Rows whose quantity fails to parse, or whose symbol is empty, are skipped.
					if (!OnGetInvRec(table, iR, out symbid, out qty))
						continue;
					if (string.IsNullOrEmpty(symbid))
						continue;

					var isinserted = false;
					BrokerSymbol symbol;
					if (!symbols.TryGetValue(symbid, out symbol))
					{
						symbol = new BrokerSymbol(symbid);
						symbols.Add(symbid, symbol);
						isinserted = true;
					}

					conn.AddInventory(accRec, symbol, qty, isinserted);
				}
            }
        }
    }

	private class TTwsInvParser : TInvParser
    {
		SorField fldSymb;
		SorField fldSide;
		SorField fldQty;
		protected override bool OnBeforeTable(BrokerConnection conn, SorTable table, AccRec acc)
        {
			var fields = table.Fields;
			// A table with a single column is treated as an error reply, and its first cell is
			// logged as the reason.
			if (fields.Count == 1)
            {
				conn.WriteLogMsg(MessageLevel.Warning, string.Format("tws庫存查詢失敗:{0}:{1}", acc.ToString(), table.RecordIndexField(0, 0)));
				return false;
            }
			fldSymb = fields.NameField("unikey");
			fldSide = fields.NameField("SIDE");
			fldQty = fields.NameField("OQTY");
			// If any of the three columns is missing, the whole table is skipped.
			if (fldSymb == null || fldSide == null || fldQty == null)
				return false;
			return true;
        }
		protected override bool OnGetInvRec(SorTable table, uint rowL, out string symbid, out int qty)
        {
			symbid = table.RecordField(rowL, fldSymb);
			if (!int.TryParse(table.RecordField(rowL, fldQty), out qty))
				return false;

			// Sell rows count as negative, e.g. OQTY "5" with SIDE "S" gives -5.
			if (table.RecordField(rowL, fldSide).CompareTo("S") == 0)
				qty = -qty;
			return true;
        }
	}

	private class TTwfInvParser : TInvParser
    {
		SorField fldSymb;
		SorField fldSide;
		SorField fldQty;
		protected override bool OnBeforeTable(BrokerConnection conn, SorTable table, AccRec acc)
        {
			var fields = table.Fields;
			if (fields.Count == 1)
            {
				conn.WriteLogMsg(MessageLevel.Warning, string.Format("twf庫存查詢失敗:{0}:{1}", acc.ToString(), table.RecordIndexField(0, 0)));
				return false;
            }
			// The same logic as the stock parser, except the symbol comes from the SYMB column.
			fldSymb = fields.NameField("SYMB");
			fldSide = fields.NameField("SIDE");
			fldQty = fields.NameField("OQTY");
			if (fldSymb == null || fldSide == null || fldQty == null)
				return false;
			return true;
		}
		protected override bool OnGetInvRec(SorTable table, uint rowL, out string symbid, out int qty)
		{
			symbid = table.RecordField(rowL, fldSymb);
			if (!int.TryParse(table.RecordField(rowL, fldQty), out qty))
				return false;
			if (table.RecordField(rowL, fldSide).CompareTo("S") == 0)
				qty = -qty;
			return true;
		}
	}
	
	private class TFrfInvParser : TInvParser
    {
		SorField fldCOMNO;
		SorField fldCOMYM;
		SorField fldCP;
		SorField fldSP;
		SorField fldExg;
		/// <summary>
		/// Null fields are never stored, so absent quantity columns simply drop out of the sum, and
		/// SumQty ignores cells that do not parse.
		/// </summary>
		class TQtys : List<SorField>
        {
			public new void Add(SorField fld)
            {
				if (fld != null)
					base.Add(fld);
            }
			public int SumQty(SorTable table, uint rowL)
            {
				int tol = 0, one;
				foreach (var fld in this)
					if (int.TryParse(table.RecordField(rowL, fld), out one))
						tol += one;
				return tol;
            }
        }
		TQtys fldBQtys = new TQtys();
		TQtys fldSQtys = new TQtys();
		protected override bool OnBeforeTable(BrokerConnection conn, SorTable table, AccRec acc)
        {
			var fields = table.Fields;
			if (fields.Count == 1)
            {
				conn.WriteLogMsg(MessageLevel.Warning, string.Format("frf庫存查詢失敗:{0}:{1}", acc.ToString(), table.RecordIndexField(0, 0)));
				return false;
            }

			// The lists are cleared for each table so that columns from a previous table do not
			// accumulate.
			fldBQtys.Clear();
			fldSQtys.Clear();

			if ((fldCOMNO = fields.NameField("COMNO")) == null)
				return false;
			if ((fldCOMYM = fields.NameField("COMYM")) == null)
				return false;
			if ((fldCP = fields.NameField("CALLPUT")) == null)
				return false;
			if ((fldSP = fields.NameField("STKPRC")) == null)
				return false;
			if ((fldExg = fields.NameField("EXG")) == null)
				return false;
			
			fldBQtys.Add(fields.NameField("BSOPTQTY"));
			fldSQtys.Add(fields.NameField("SSOPTQTY"));
			fldBQtys.Add(fields.NameField("BORDQTY"));
			fldSQtys.Add(fields.NameField("SORDQTY"));
			fldBQtys.Add(fields.NameField("BTRDQTY"));
			fldSQtys.Add(fields.NameField("STRDQTY"));
			fldBQtys.Add(fields.NameField("BOSTQTY"));
			fldSQtys.Add(fields.NameField("SOSTQTY"));
			fldBQtys.Add(fields.NameField("BCOPTQTY"));
			fldSQtys.Add(fields.NameField("SCOPTQTY"));
			
			
			return true;
		}
		protected override bool OnGetInvRec(SorTable table, uint rowL, out string symbid, out int qty)
		{
			// Builds COMNO.COMYM, then appends call/put and strike when both are usable, then
			// .EXG, e.g. "X", "01", "C", 100, "Y" gives "X.01C100.Y".
			symbid = table.RecordField(rowL, fldCOMNO) + '.'
				+ table.RecordField(rowL, fldCOMYM);

			var cp = table.RecordField(rowL, fldCP);
			double sp;
			if (!string.IsNullOrEmpty(cp)
				&& double.TryParse(table.RecordField(rowL, fldSP), out sp))
					symbid = symbid + cp + sp.ToString();

			var exg = table.RecordField(rowL, fldExg);
			if (!string.IsNullOrEmpty(exg))
				symbid = symbid + '.' + exg;

			// Net position is the buy columns minus the sell columns, e.g. buy 3+2 and sell 1
			// gives 4. This method always returns true.
			qty = fldBQtys.SumQty(table, rowL) - fldSQtys.SumQty(table, rowL);
			return true;
		}
	}
}
