/*
 * Holds a strategy name and a three-part account. PersistentString round-trips them as
 * "strategy,branch-account-sub", for example "S1,01-234-5", and is left out of XML serialization,
 * while the public fields are serialized.
 */
using System;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;

namespace Fenvivia
{
    /// <summary>
    /// Trader AD Params.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TraderAdditionalParams
    {
        public string StrategyName = string.Empty;
        public string BranchID = string.Empty;
        public string AcNo = string.Empty;
        public string SubAcNo = string.Empty;
        public override string ToString()
        {
            return string.Format("{0},{1}-{2}-{3}",
             StrategyName,
             BranchID,
             AcNo,
             SubAcNo);
        }

        [XmlIgnore]
        public string PersistentString
        {
            get { return ToString(); }
            // A value with no comma leaves StrategyName unchanged. Fewer than three '-' parts
            // leaves the account fields unchanged, and any parts after the third are dropped.
            set
            {
                int idx = value.IndexOf(',');
                if (idx >= 0)
                {
                    this.StrategyName = value.Substring(0, idx);
                    value = value.Substring(idx + 1);
                }
                string[] accParts = value.Split('-');
                if (accParts.Length >= 3)
                {
                    this.BranchID = accParts[0];
                    this.AcNo = accParts[1];
                    this.SubAcNo = accParts[2];
                }
            }
        }

    }
}
