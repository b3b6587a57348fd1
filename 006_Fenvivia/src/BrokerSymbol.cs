/*
 * BrokerSymbol describes one tradable instrument: a symbol ID with an optional delivery month, an
 * option kind and strike, and an optional second leg that makes it a spread. Its text form,
 * SymbolSaveStr, is written by InternalGetSymbolSaveStr plus an exchange suffix and read back by
 * the setter, which splits off the exchange, splits the legs and parses each leg with TryParseID.
 * Text with no delivery part goes to SetSymbolStrNoYYMM, which lets handlers of the static events
 * fill the fields and otherwise treats the text as a stock. Ordering, equality and hashing use
 * kind, both symbol IDs, the leg-1 month and the leg-1 strike.
 */
using System;
using System.Runtime.CompilerServices;

namespace Fenvivia {

	#region CS商品符號類別
	public sealed class BrokerSymbol :
		#region Interface
		IComparable
		#endregion
	{

		/// <summary>
		/// SymbolID2_ starts as an empty string, but SymbolID_ stays null until a constructor or
		/// the parser sets it.
		/// </summary>
		string SymbolID_, SymbolID2_ = string.Empty;
		int DeliveryYYYYMM_;
		double StrikePrice_;
		BrokerSymbolKind Kind_;
		/// <summary>
		/// Both legs share this one multiplier, so setting a leg-2 strike also changes how
		/// IntStrikePrice1 is scaled.
		/// </summary>
		int StrikePriceMul_;
		string ExchangeID_;
		SymbolMarket SymbolMarket_;

		BrokerSymbolSide2 Side2_;
		int DeliveryYYYYMM2_;
		double StrikePrice2_;
		BrokerSymbolKind Kind2_;
		#region Property

		/// <summary>商品代碼</summary>
		public string SymbolID { get { return this.SymbolID_; } }

		/// <summary>交割類別</summary>
		public BrokerSymbolKind Kind1 { get { return this.Kind_; } }

		/// <summary>到期日</summary>
		public int DeliveryYYYYMM1 { get { return this.DeliveryYYYYMM_; } }

		/// <summary>履約價</summary>
		public double StrikePrice1 { get { return this.StrikePrice_; } }

		/// <summary>將履約價做乘積後的整數值</summary>
		public int IntStrikePrice1 {
			get {
				// Math.Round uses banker's rounding here, so with a multiplier of 0 or 1 a strike
				// of 850.5 gives 850 and 851.5 gives 852.
				return (int)Math.Round(this.StrikePriceMul_ > 1 ? this.StrikePrice_ * this.StrikePriceMul_ : this.StrikePrice_);
			}
		}

		/// <summary>履約價乘數. mul大於1時, IntStrikePrice 為 履約價*mul 取整數, 例如850.10的mul=100則為85010; mul為0或1則不相乘</summary>
		public int StrikePriceMul { get { return this.StrikePriceMul_; } set { this.StrikePriceMul_ = value; } }

		/// <summary>交易所代號</summary>
		public string ExchangeID { get { return this.ExchangeID_; } set { this.ExchangeID_ = value; } }

		/// <summary>指定商品所屬訂牌之市場</summary>
		public SymbolMarket SymbolMarket { get { return this.SymbolMarket_; } set { this.SymbolMarket_ = value; } }

		/// <summary>是否有交割月(會到期的商品, 如期貨、選擇權); 市場依此分出期貨與現貨</summary>
		public bool HasExpired {
			get {
				// Only the month digits are checked: 201409 gives 9 and counts as expiring, while
				// 0 (a stock) or 201400 does not.
				int mm = this.DeliveryYYYYMM_ % 100;
				return 1 <= mm && mm <= 12;
			}
		}

		/// <summary>是否為選擇權商品</summary>
		public bool IsOption {
			get {
				BrokerSymbolKind kind = this.Kind_;
				return kind == BrokerSymbolKind.Call || kind == BrokerSymbolKind.Put;
			}
		}

		/// <summary>判斷是否有 leg2(是否為複式商品)</summary>
		public bool HasLeg2 { get { return this.Side2_ != BrokerSymbolSide2.None; } }
		/// <summary>複式商品: 如何拆解</summary>
		public BrokerSymbolSide2 Side2 { get { return this.Side2_; } }

		/// <summary>到期日</summary>
		public int DeliveryYYYYMM2 { get { return this.DeliveryYYYYMM2_; } }

		/// <summary>履約價</summary>
		public double StrikePrice2 { get { return this.StrikePrice2_; } }

		/// <summary>將履約價做乘積後的整數值</summary>
		public int IntStrikePrice2 {
			get {
				return (int)Math.Round(this.StrikePriceMul_ > 1 ? this.StrikePrice2_ * this.StrikePriceMul_ : this.StrikePrice2_);
			}
		}

		/// <summary>交割類別</summary>
		public BrokerSymbolKind Kind2 { get { return this.Kind2_; } }

		/// <summary>複式商品: 引腳一的商品代碼. 若是空白: 表示引腳一、二是相同商品代碼: 例如同一代碼的跨月價差。
		/// 若是交叉(履約價或日期相同，但SymbolID不同): 則必須填入.</summary>
		public string SymbolID2 { get { return this.SymbolID2_; } }

		/// <summary>商品鍵值(同 SymbolSaveStr)</summary>
		public string SymbolKey { get { return this.SymbolSaveStr; } }
		#endregion

		/// <summary>商品代碼(不含交易所代號)</summary>
		public BrokerSymbol(string symbolID) {
			// The text goes through the SymbolSaveStr setter and is fully parsed, so "C.1409"
			// becomes a future for 201409 rather than a bare ID.
			this.SymbolSaveStr = symbolID;
		}

		/// <summary>不含交易所代號</summary>
		public BrokerSymbol(string symbolID, int deliveryYYYYMM) {
			this.SymbolID_ = symbolID;
			this.DeliveryYYYYMM_ = deliveryYYYYMM;
			// Strike and multiplier stay 0, so the saved string has the form "ID.MMMM".
			this.Kind_ = BrokerSymbolKind.Future;
		}
		public BrokerSymbol(string symbolID, int deliveryYYYYMM, BrokerSymbolKind kind, double strikePrice, int mul) {
			this.SymbolID_ = symbolID;
			this.DeliveryYYYYMM_ = deliveryYYYYMM;
			this.StrikePrice_ = strikePrice;
			this.StrikePriceMul_ = mul;
			this.Kind_ = kind;
		}

		/// <summary>
		/// Every field, including the exchange, market and second leg, is copied first; only the
		/// leg-1 ID is then replaced.
		/// </summary>
		public BrokerSymbol(BrokerSymbol bsymb, string newSymbID) {
			this.CopyFrom(bsymb);
			this.SymbolID_ = newSymbID;
		}

		public BrokerSymbol(BrokerSymbol bsymb, string newSymbID, string newSymbID2) {
			this.CopyFrom(bsymb);
			this.SymbolID_ = newSymbID;
			this.SymbolID2_ = newSymbID2;
		}

		public BrokerSymbol(BrokerSymbol bsymb) {
			this.CopyFrom(bsymb);
		}
		void CopyFrom(BrokerSymbol bsymb) {
			this.SymbolID_ = bsymb.SymbolID_;
			this.DeliveryYYYYMM_ = bsymb.DeliveryYYYYMM_;
			this.StrikePrice_ = bsymb.StrikePrice_;
			this.StrikePriceMul_ = bsymb.StrikePriceMul_;
			this.Kind_ = bsymb.Kind_;
			this.ExchangeID_ = bsymb.ExchangeID_;
			this.SymbolMarket = bsymb.SymbolMarket;

			this.SymbolID2_ = bsymb.SymbolID2_;
			this.Side2_ = bsymb.Side2_;
			this.DeliveryYYYYMM2_ = bsymb.DeliveryYYYYMM2_;
			this.StrikePrice2_ = bsymb.StrikePrice2_;
			this.Kind2_ = bsymb.Kind2_;
		}

		#region ToString(), SymbolSaveStr
		public override string ToString() {
			return this.SymbolSaveStr;
		}

		/// <summary>指定履約價與小數點偏移(偏移值: F.3=FixPoint.Decimal3 ; F.2=FixPoint.Decimal2 ; F.5=FixPoint.Decimal5)</summary>
		/// <param name="strikePrice">履約價</param>
		/// <param name="mul">履約價乘數 : mul大於1時, IntStrikePrice 為 履約價*mul 取整數, 例如850.10的mul=100則為85010; mul為0或1則不相乘</param>
		public bool SetStrikePrice1(double strikePrice, int mul) {
			// A strike can be set only on a Call or Put leg; for any other kind nothing changes
			// and false is returned.
			switch (this.Kind_) {
				case BrokerSymbolKind.Call:
				case BrokerSymbolKind.Put:
					this.StrikePriceMul_ = mul;
					this.StrikePrice_ = strikePrice;
					return true;
			}
			return false;
		}
		/// <summary>指定履約價與小數點偏移(偏移值: F.3=FixPoint.Decimal3 ; F.2=FixPoint.Decimal2 ; F.5=FixPoint.Decimal5)</summary>
		/// <param name="strikePrice">履約價</param>
		/// <param name="mul">履約價乘數 : mul大於1時, IntStrikePrice 為 履約價*mul 取整數, 例如850.10的mul=100則為85010; mul為0或1則不相乘</param>
		public bool SetStrikePrice2(double strikePrice, int mul) {
			switch (this.Kind2_) {
				case BrokerSymbolKind.Call:
				case BrokerSymbolKind.Put:
					// This writes the shared multiplier, which also rescales IntStrikePrice1.
					this.StrikePriceMul_ = mul;
					this.StrikePrice2_ = strikePrice;
					return true;
			}
			return false;
		}
		string InternalGetSymbolSaveStr() {
			// Without a delivery month the string is just the ID, and no second leg is written
			// even if one is set.
			if (this.DeliveryYYYYMM_ <= 0)
				return this.SymbolID_;
			string rtnStr;
			switch (this.Kind_) {
				case BrokerSymbolKind.Call:
				case BrokerSymbolKind.Put:
					// The kind value is written as a character, and the year is cut to four
					// digits: 201409 with strike 850.1 and multiplier 100 gives "C.1409 C
					// 850.1*100".
					if (this.StrikePriceMul_ > 1)
						rtnStr = string.Format("{0}.{1:D4} {2} {3}*{4}", this.SymbolID_, this.DeliveryYYYYMM_ % 10000, (char)this.Kind_, this.StrikePrice_, this.StrikePriceMul_);
					else
						rtnStr = string.Format("{0}.{1:D4} {2} {3}", this.SymbolID_, this.DeliveryYYYYMM_ % 10000, (char)this.Kind_, this.StrikePrice_);
					break;
				default:
					rtnStr = string.Format("{0}.{1:D4}", this.SymbolID_, this.DeliveryYYYYMM_ % 10000);
					break;
			}

			// The separator records how the spread is split: ':' for SameSide, '-' for SideIsLeg1
			// and '/' for SideIsLeg2. Without a second leg the string ends here.
			switch (this.Side2_) {
				case BrokerSymbolSide2.SameSide:
					rtnStr += ':';
					break;
				case BrokerSymbolSide2.SideIsLeg1:
					rtnStr += '-';
					break;
				case BrokerSymbolSide2.SideIsLeg2:
					rtnStr += '/';
					break;
				default:
					return rtnStr;
			}

			// The leg-2 ID is written only when it differs from the leg-1 ID; otherwise leg 2
			// inherits the leg-1 ID.
			if (!string.IsNullOrEmpty(this.SymbolID2_) && this.SymbolID_ != this.SymbolID2_)
				rtnStr += this.SymbolID2_ + '.';

			switch (this.Kind2_) {
				case BrokerSymbolKind.Call:
				case BrokerSymbolKind.Put:
					// No multiplier is written for leg 2. On reading, the one multiplier comes
					// from leg 1.
					rtnStr += string.Format("{0:D4} {1} {2}", this.DeliveryYYYYMM2_ % 10000, (char)this.Kind2_, this.StrikePrice2_);
					break;
				default:
					rtnStr += string.Format("{0:D4}", this.DeliveryYYYYMM2_ % 10000);
					break;
			}
			return rtnStr;
		}

		/// <summary>商品儲存資訊: 若存入自定義資料檔: 請用此屬性: 可存入後再用 this.SymbolSaveStr = value 恢復.
		/// <para>設定: 可接受的格式有:</para>
		/// <para>商品代碼[.到期日[ {C/P} 履約價[*偏移倍數]]][:/-商品代碼.到期日[ {C/P} 履約價[*偏移倍數]]][.交易所代碼]</para>
		/// <para>範例一: 小麥期貨 SIDE 201409       : C.201409       </para>
		/// <para>範例二: 小麥期貨 SIDE 201409 C 850 : C.201409 C 850 </para>
		/// <para>範例三: 小麥期貨 SIDE 201409 C 850.10 * 100 : C.201409 C 850.10 * 100 </para>
		/// <para>範例四: 301C4中粉400CF3500只能 人工 建立 SymbolSaveStr="WHEAT901C4:WHEAT903C3500" 或 SymbolSaveStr="WHEAT去除空白901C4:指定給我商品代碼WHEAT去除空白903C3500.901" </para>
		/// </summary>
		public string SymbolSaveStr {
			get {
				string rtnStr = InternalGetSymbolSaveStr();
				if (string.IsNullOrEmpty(this.ExchangeID_))
					return rtnStr;
				// For example, "TX.1409" with exchange "TAIFEX" gives "TX.1409.TAIFEX".
				return rtnStr + "." + this.ExchangeID_;
			}
			set {
				// The leg-1 numbers, the exchange and the spread link are cleared so that parts
				// missing from the text read as empty. The kind and the leg-2 fields are set later
				// by whichever path runs.
				value = value.Trim();
				this.DeliveryYYYYMM_ = 0;
				this.StrikePrice_ = 0;
				this.StrikePriceMul_ = 0;
				this.ExchangeID_ = null;
				this.Side2_ = BrokerSymbolSide2.None;
				int dotIndex = value.IndexOf('.');
				if (dotIndex < 0) {
					this.SetSymbolStrNoYYMM(value);
					return;
				}
				{	// 找 SymbolStrNoYYMM 時, 會有交易所的代號 ex: TC9007.WSE
					// Scans back from the end to the last dot. If every character after it is a
					// letter or '_', that tail is the exchange. "TC9007.WSE" yields "WSE" with i
					// equal to dotIndex, so it takes the no-month path. "C.201409 C 850" ends in a
					// digit, so it has no exchange.
					int i = value.Length;
					char ch;
					bool hasExchange = true;
					while (i > dotIndex) {
						ch = value[--i];
						if (ch == '.') {	// 存在有 . 表示有交易所區分
							break;
						}
						if (!char.IsLetter(ch) && ch != '_') {	// 最後一段不是交易所代號
							hasExchange = false;
							break;
						}
					}
					if (hasExchange) {
						this.ExchangeID_ = value.Substring(i + 1);
						value = value.Substring(0, i);
						if (i == dotIndex) {
							this.SetSymbolStrNoYYMM(value);
							return;
						}
					}
				}
				// Everything before the first dot is the leg-1 ID, and the rest holds the month,
				// option and spread parts.
				this.SymbolID_ = value.Substring(0, dotIndex).Trim();
				value = value.Substring(dotIndex + 1).Trim();
				if (string.IsNullOrEmpty(this.ExchangeID_))
					this.ExchangeID_ = Tools.GetExchangeID(this.SymbolID_);

				// 找 複式商品的 拆解方式: :表示價平勾稽, -表示價升, /表示價降.
				char[] finds = new char[] { ':', '/', '-' };
				dotIndex = value.IndexOfAny(finds);
				if (dotIndex < 0) {	// 不是複式商品
					this.Kind_ = TryParseID(value, out this.DeliveryYYYYMM_, out this.StrikePrice_, out this.StrikePriceMul_);
				} else {
					string leg2 = value.Substring(dotIndex + 1).TrimStart();
					// Leg 2 is parsed first. For "TX.1409/MTX.1410", leg 2 is "MTX.1410", which
					// fails as it stands, so the part before its dot becomes SymbolID2 ("MTX") and
					// "1410" parses as a future for 201410.
					this.Kind2_ = TryParseID(leg2, out this.DeliveryYYYYMM2_, out this.StrikePrice2_, out this.StrikePriceMul_);
					int dot2;
					if (this.Kind2_ == 0 && (dot2 = leg2.IndexOf('.')) > 0) {
						this.Kind2_ = TryParseID(leg2.Substring(dot2 + 1), out this.DeliveryYYYYMM2_, out this.StrikePrice2_, out this.StrikePriceMul_);
						if (this.Kind2_ != 0)
							this.SymbolID2_ = leg2.Substring(0, dot2).Trim();
					}
					// 如果 leg2 不是善良的商品則整個商品就不是複式
					if (this.Kind2_ == 0) {
						// If leg 2 cannot be parsed, the whole symbol is marked unknown, and the
						// remaining text is folded back into the ID further down.
						this.Kind_ = BrokerSymbolKind.Unknow;
					} else {
						// Leg 1 is parsed last, so its multiplier overwrites the one left by leg
						// 2. The spread side is set only if leg 1 parses too.
						this.Kind_ = TryParseID(value.Substring(0, dotIndex), out this.DeliveryYYYYMM_, out this.StrikePrice_, out this.StrikePriceMul_);
						if (this.Kind_ != BrokerSymbolKind.Unknow) {
							switch (value[dotIndex]) {
								case ':':
									this.Side2_ = BrokerSymbolSide2.SameSide;
									break;
								case '/':
									this.Side2_ = BrokerSymbolSide2.SideIsLeg2;
									break;
								case '-':
									this.Side2_ = BrokerSymbolSide2.SideIsLeg1;
									break;
							}
						}
					}
				}
				if (this.Kind_ == BrokerSymbolKind.Unknow) {
					// Unparsable text is kept in the ID, trimmed, as "ID.rest". The exchange found
					// earlier stays separate.
					this.SymbolID_ += "." + value;
				}
			}
		}

		static BrokerSymbolKind TryParseID(string value, out int deliveryYYYYMM, out double strikePrice, out int strikePriceMul) {
            // Leading dots are dropped so that "MTX.1410"-style remainders and ".850" strikes
            // still parse.
            value = value.TrimStart('.');
            BrokerSymbolKind rev;
			// The month ends at the first 'C', 'P', space or dot. So "1409C850" and "1409 C 850"
			// both split after "1409".
			int indexC = value.IndexOfAny(new char[] { 'C', 'P', ' ', '.' });
			strikePrice = 0;
			strikePriceMul = 0;
			if (indexC < 0) {
				if (!int.TryParse(value, out deliveryYYYYMM))
					return BrokerSymbolKind.Unknow;
				rev = BrokerSymbolKind.Future;
			} else {
				// A month that is not an integer makes the leg Unknow. Strike and multiplier are
				// already set to 0.
				if (!int.TryParse(value.Substring(0, indexC).Trim(), out deliveryYYYYMM))
					return BrokerSymbolKind.Unknow;
				// If no C or P follows the month, any trailing text is ignored and the leg is a
				// future.
				indexC = value.IndexOfAny(new char[] { 'C', 'P' }, indexC);
				if (indexC < 0)
					rev = BrokerSymbolKind.Future;
				else {
					rev = (BrokerSymbolKind)value[indexC];
					// "201409 C 850.10*100" gives kind 'C', multiplier 100 and strike 850.1. A
					// strike or multiplier that fails to parse is left as 0 without an error.
					string strikeValue = value.Substring(indexC + 1).Trim().TrimStart('.');
					if ((indexC = strikeValue.IndexOf('*')) >= 0) {
						int.TryParse(strikeValue.Substring(indexC + 1), out strikePriceMul);
						strikeValue = strikeValue.Substring(0, indexC);
					}
					double.TryParse(strikeValue, out strikePrice);
				}
			}
			// YYYYMM / 201409 / 1409 都能被Parse
			// 轉成 YYYYMM 格式 (如果是 1409 格式... 會變成 201409)
			if (deliveryYYYYMM < 9999) { 
				// Four-digit months are expanded: 1409 becomes 201409.
				deliveryYYYYMM += 200000;
			}
			return rev;
		}
		#endregion

		#region SymbolStrNoYYMMParser, SetSymbolStrNoYYMM()
		/// <summary>處理 SymbolSaveStr 沒有 YYYMM 時的解析.沒有註冊則會被當成 Stock</summary>
		public static event SymbolStrNoYYMMParser SymbolStrNoYYMMParser;

		/// <summary>在SymbolStrNoYYMMParser之後觸發. 若有重新決定複式腳，則可在此改變.</summary>
		public static event SymbolStrNoYYMMParser AfterSymbolStrNoYYMMParser;

		bool SetSymbolStrNoYYMM(string value) {
			// The second event runs only when the first has a handler, and both see the same args.
			if(SymbolStrNoYYMMParser != null) {
				SymbolStrNoYYMMParserArgs args = new SymbolStrNoYYMMParserArgs();
				SymbolStrNoYYMMParser(value, args);
				if (AfterSymbolStrNoYYMMParser != null) {
					AfterSymbolStrNoYYMMParser(value, args);
				}
				// The args are used only if a handler set a valid market. Every leg field is then
				// copied; the exchange keeps what the setter found.
				if (!Fenvivia.SymbolMarket.IsNullOrInvalid(args.SymbolMarket_)) {
					this.SymbolID_ = args.SymbolID_;
					this.DeliveryYYYYMM_ = args.DeliveryYYYYMM_;
					this.StrikePrice_ = args.StrikePrice_;
					this.StrikePriceMul_ = args.StrikePriceMul_;
					this.Kind_ = args.Kind_;
					this.SymbolID2_ = args.SymbolID2_;
					this.Side2_ = args.Side2_;
					this.DeliveryYYYYMM2_ = args.DeliveryYYYYMM2_;
					this.StrikePrice2_ = args.StrikePrice2_;
					this.Kind2_ = args.Kind2_;
					this.SymbolMarket_ = args.SymbolMarket_;
					return true;
				}
			}
			// With no handler, or no valid market, the whole text is the ID of a stock with no
			// market.
			this.Kind_ = BrokerSymbolKind.Stock;
			this.SymbolID_ = value;
			this.SymbolMarket_ = null;
			return false;
		}
		#endregion

		#region IComparable
		public int CompareTo(object obj) {
			BrokerSymbol bsymb = obj as BrokerSymbol;
			if (bsymb != null)
				return this.CompareTo(bsymb);
			// Any argument that is not a BrokerSymbol, null included, sorts after this one, so
			// Equals returns false for it.
			return -1;
		}
		public int CompareTo(BrokerSymbol obj) {
			int rev;
			// The order of comparison is kind, leg-1 ID, leg-2 ID, leg-1 month and leg-1 strike.
			// Side2, the leg-2 month and strike, the multiplier and the exchange do not take part.
			if ((rev = (int)this.Kind_ - (int)obj.Kind_) == 0)
				if ((rev = this.SymbolID_.CompareTo(obj.SymbolID_)) == 0)
					if ((rev = this.SymbolID2_.CompareTo(obj.SymbolID2_)) == 0)
						if ((rev = this.DeliveryYYYYMM_.CompareTo(obj.DeliveryYYYYMM_)) == 0)
							rev = this.StrikePrice_.CompareTo(obj.StrikePrice_);
			return rev;
		}

		/// <summary>
		/// Equality follows CompareTo, so two spreads that differ only in their leg-2 months are
		/// equal.
		/// </summary>
		public override bool Equals(object obj) { return this.CompareTo(obj) == 0; }
		public override int GetHashCode() {
			// The hash is taken from the same fields that CompareTo compares.
			return ((int)this.Kind_ * 31 + (this.SymbolID_ == null ? 0 : this.SymbolID_.GetHashCode()))
				^ (this.SymbolID2_ == null ? 0 : this.SymbolID2_.GetHashCode())
				^ this.DeliveryYYYYMM_ ^ this.StrikePrice_.GetHashCode();
		}
		#endregion
	}
	#endregion
}
