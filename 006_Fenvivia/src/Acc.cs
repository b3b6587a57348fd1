/*
 * Keeps a static, index-addressed registry of account markets, where each AccMarketDesp holds an
 * ID, short name, description and flags, plus a single-bit AccMarket flag taken from its slot
 * index. AccMarketManager.AddMarket fills or grows the shared array, and the lookups turn an index
 * or a name back into the descriptor or its flag. Lookups return null or AccMarket.None instead of
 * throwing when nothing matches.
 */
using System;

namespace Fenvivia
{
	//========================================================================================================================
	public class AccMarketDesp
	{
		private int           Index_ ;
		private string        ID_ ;
		private string        ShortName_ ;
		private string        Desp_ ;
		private AccMarketFlags    Flags_ ;
		private AccMarket         AccMarket_ ;
		private SymbolMarket DefaultSymbolMarket_ ;

		public      AccMarketDesp        (       int index, string id, string shortName, string desp, AccMarketFlags flags) 
		{
			Index_       = index ;
			// The flag is the single bit at the descriptor's index, so index 3 gives 1 << 3 = 8. A
			// market's flag therefore stays tied to its slot in AccMarketManager's array.
			AccMarket_    = (AccMarket)(1 << index) ;
			ID_          = id ;
			ShortName_   = shortName ;
			Desp_        = desp ;
			Flags_       = flags ;
		}

		public      int           Index           { get { return Index_ ; } }
		public      string        ID              { get { return ID_  ; } }
		public      string        ShortName       { get { return ShortName_ ; } }
		public      string        Desp            { get { return Desp_  ; } }
		public      AccMarketFlags    Flags           { get { return Flags_ ; } }
		public      AccMarket         AccMarket       { get { return AccMarket_ ; } }
		public      SymbolMarket DefaultSymbolMarket { get { return DefaultSymbolMarket_  ; } set { DefaultSymbolMarket_ = value ; } }

		public override string      ToString        () { return Desp_ ; }
	}
	//========================================================================================================================
	public class AccMarketManager  //為帳號公告Or交易所的設定，用於帳號Market設定
	{
		//=================================================================================
		private static AccMarketDesp[]   AccMarketDesps_ = new AccMarketDesp[0];

		/// <summary>
		/// An existing entry with the same ID is returned unchanged whatever expectIndex says. A
		/// negative expectIndex appends at the end. Otherwise the descriptor goes exactly at
		/// expectIndex.
		/// </summary>
		public static AccMarketDesp AddMarket(int expectIndex, string id, string shortName, string desp, AccMarketFlags flags)
		{
			foreach(AccMarketDesp accMarketDesp in AccMarketDesps_)
			{
				if(accMarketDesp != null && accMarketDesp.ID == id) 
					return accMarketDesp ;
			}

			int idx ;
			if(expectIndex < 0)
			{
				idx = AccMarketDesps_.Length ;
				Array.Resize(ref AccMarketDesps_, idx + 1) ;
			}
			else if(expectIndex < AccMarketDesps_.Length)
			{
				// If the requested slot is already held by a different ID, nothing is added and
				// null is returned. This differs from the duplicate-ID case above, which returns
				// the existing entry.
				if(AccMarketDesps_[expectIndex] != null) return null ;
				idx = expectIndex ;
			}
			else
			{
				idx = expectIndex ;
				// Growing past the end leaves the skipped slots null. For example, length 2 with
				// expectIndex 5 gives length 6 with slots 2 to 4 empty, which is why every lookup
				// checks for null.
				Array.Resize(ref AccMarketDesps_, idx + 1) ;
			}

			AccMarketDesps_[idx] = new AccMarketDesp(idx, id,shortName, desp, flags);
			return AccMarketDesps_[idx] ;
		}
		public       static int                AccMarketCount        { get { return AccMarketDesps_.Length ; } }
		public       static AccMarketDesp      GetAccMarketDesp      (int accMarketIndex) 
		{ if(accMarketIndex < 0 || AccMarketDesps_.Length <= accMarketIndex) return null ; return AccMarketDesps_[accMarketIndex] ; }
		public       static AccMarket          GetAccMarket          (int accMarketIndex) 
		{ 
			AccMarketDesp accMarketDesp = GetAccMarketDesp(accMarketIndex) ;
			return accMarketDesp != null ? accMarketDesp.AccMarket : AccMarket.None ;
		} 
		public       static AccMarket          GetAccMarket          (string id)  
		{ 
			// Compares the string against ID, ShortName and Desp in array order and returns the
			// first match's flag.
			foreach(AccMarketDesp accMarketDesp in AccMarketDesps_)
				if(accMarketDesp != null && (accMarketDesp.ID == id || accMarketDesp.ShortName == id || accMarketDesp.Desp == id))
					return accMarketDesp.AccMarket ;
			return AccMarket.None ;
		} 
	}
}
