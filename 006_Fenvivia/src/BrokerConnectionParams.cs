/*
 * Keeps a list of broker connection entries together with four shared options, stores them under a
 * registry key of the current user, and turns enabled entries into live connections. Load reads
 * each option, and a newline-joined string of entries through Tools.GetRegistryKeyEncryptString,
 * into a new object. Save writes the same values back and reports failure as a message string
 * instead of throwing. BrokerConnectionCreaters maps an API name to a creator. CreateConnections
 * asks the matching creator to build a connection for each enabled entry and collects the results
 * into a disposable BrokerConnections list, which can report whether all its connections share a
 * state or have finished querying.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Fenvivia
{
    #region --- BrokerConnectionParams ---

    public class BrokerConnectionParams : List<BrokerConnectionParam>
    {
        private bool NeedReconn_;
        public bool NeedReconn
        {
            get { return NeedReconn_; }
            set { NeedReconn_ = value; }
        }

        /// <summary>
        /// Starts at 10. Load passes this field by ref, so the value stays 10 unless the registry
        /// helper assigns it.
        /// </summary>
        private int ReconnInterval_ = 10;
        public int ReconnInterval
        {
            get { return ReconnInterval_; }
            set { ReconnInterval_ = value; }
        }

        /// <summary>
        /// Starts at C:\TEMP. Like the other fields, it is replaced only if the by-ref registry
        /// read assigns it.
        /// </summary>
        private string TestLogPath_ = @"C:\TEMP";
        public string TestLogPath
        {
            get { return TestLogPath_; }
            set { TestLogPath_ = value; }
        }

        private string DefAccount_ = string.Empty;
        public string DefAccount
        {
            get { return DefAccount_; }
            set { DefAccount_ = value; }
        }

        /// <summary>
        /// Returns an object in every case. A missing key, or any exception, which the empty catch
        /// swallows, leaves the defaults and an empty list. For example, if the key is absent,
        /// OpenSubKey returns null, the block is skipped, and ReconnInterval stays 10.
        /// </summary>
        public static BrokerConnectionParams Load(string RegKey)
        {
            BrokerConnectionParams bcp = new BrokerConnectionParams();
            // Starting from CurrentUser makes RegKey a path under HKEY_CURRENT_USER. The variable
            // is then replaced by the opened subkey.
            RegistryKey RegConnection = Registry.CurrentUser;
            try
            {
                RegConnection = RegConnection.OpenSubKey(RegKey);
                if (RegConnection != null)
                {
                    Tools.GetRegistryKeyValue(RegConnection, "NeedReconn", ref bcp.NeedReconn_);
                    Tools.GetRegistryKeyValue(RegConnection, "ReconnInterval", ref bcp.ReconnInterval_);
                    Tools.GetRegistryKeyValue(RegConnection, "TestLogPath", ref bcp.TestLogPath_);
                    Tools.GetRegistryKeyEncryptString(RegConnection, "DefAccount", ref bcp.DefAccount_);

                    string strConnections = string.Empty;
                    // The entry list is rebuilt only when the helper returns true. Otherwise it
                    // stays empty.
                    if (Tools.GetRegistryKeyEncryptString(RegConnection, "Connections", ref strConnections))
                        bcp.PersistentString = strConnections;
                    RegConnection.Close();
                }
            }
            catch
            {
            }
            return bcp;
        }

        /// <summary>
        /// Returns string.Empty on success, and otherwise "Cannot save BrokerConnectionParams: "
        /// plus a reason. That reason comes from CreateSubKey's out parameter when no key is
        /// returned, or from the exception message when a call throws.
        /// </summary>
        public string Save(string RegKey)
        {
            string err;
            try
            {
                RegistryKey RegConnection = Tools.CreateSubKey(RegKey, out err);
                if (RegConnection != null)
                {
                    Tools.SetRegistryKeyValue(RegConnection, "NeedReconn", NeedReconn_);
                    Tools.SetRegistryKeyValue(RegConnection, "ReconnInterval", ReconnInterval_);
                    Tools.SetRegistryKeyValue(RegConnection, "TestLogPath", TestLogPath_);
                    Tools.SetRegistryKeyEncryptString(RegConnection, "DefAccount", DefAccount_);
                    // The entries are written as one string built by PersistentString, so Load can
                    // split it back into the same list.
                    Tools.SetRegistryKeyEncryptString(RegConnection, "Connections", this.PersistentString);
                    RegConnection.Close();
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }
            return "Cannot save BrokerConnectionParams: " + err;
        }

        /// <summary>
        /// The getter appends each entry's own PersistentString followed by '\n', so entries "a"
        /// and "b" give "a\nb\n". The setter clears the list, splits on '\n' and skips empty
        /// pieces. "a\nb\n" splits into "a", "b" and "", which yields two entries. An entry string
        /// that contains '\n' would not round-trip.
        /// </summary>
        private string PersistentString
        {
            get
            {
                string str = string.Empty;
                foreach (BrokerConnectionParam p in this)
                {
                    str += p.PersistentString + "\n";
                }
                return str;
            }
            set
            {
                this.Clear();
                string[] strings = value.Split('\n');
                foreach (string s in strings)
                {
                    if (!string.IsNullOrEmpty(s))
                        this.Add(new BrokerConnectionParam(s));
                }
            }
        }
    }

    #endregion

    #region --- BrokerConnections ---

    /// <summary>
    /// Dispose disposes each connection from last to first, then empties the list.
    /// </summary>
    public class BrokerConnections : List<BrokerConnection>, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
            for (int k = this.Count - 1; k >= 0; --k)
            {
                this[k].Dispose();
            }
            this.Clear();
        }

        #endregion

        /// <summary>
        /// True only when every connection is in state st. An empty list returns true.
        /// </summary>
        public bool IsState(BrokerConnectionState st)
        {
            foreach (BrokerConnection con in this)
            {
                if (con.ConnectionState != st)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same rule as IsState: false as soon as one connection has not finished its query, and
        /// true for an empty list.
        /// </summary>
        public bool IsQueryEnd
        {
            get
            {
                foreach (BrokerConnection con in this)
                {
                    if (!con.IsQueryEnd)
                        return false;
                }
                return true;
            }
        }

    }

    #endregion

    #region --- BrokerConnectionCreaters ---

    /// <summary>
    /// Registry of connection creators keyed by API name, using exact, case-sensitive string
    /// comparison.
    /// </summary>
    public class BrokerConnectionCreaters
    {
        public class Creater
        {
            public string ApiName_;
            public IBrokerConnectionCreater Creater_;

            public Creater(string apiName, IBrokerConnectionCreater creater)
            {
                ApiName_ = apiName;
                Creater_ = creater;
            }

            public override string ToString()
            {
                return ApiName_;
            }
        }

        List<Creater> Creaters_ = new List<Creater>();

        /// <summary>
        /// Returns a new array each time, so changing it does not change the registrations.
        /// </summary>
        public Creater[] CreaterArray
        {
            get { return Creaters_.ToArray(); }
        }

        /// <summary>
        /// Linear search that returns the first creator whose name matches, or null when none does.
        /// </summary>
        public Creater FindCreater(string apiName)
        {
            foreach (Creater creater in Creaters_)
            {
                if (creater.ApiName_ == apiName)
                    return creater;
            }
            return null;
        }

        /// <summary>
        /// The first registration for a name wins. A duplicate returns false and leaves the
        /// existing creator in place.
        /// </summary>
        public bool Add(string apiName, IBrokerConnectionCreater creater)
        {
            Creater obj = FindCreater(apiName);
            if (obj != null) return false;

            Creaters_.Add(new Creater(apiName, creater));
            return true;
        }

        /// <summary>
        /// Skips disabled entries, and entries whose ApiName has no registered creator, without any
        /// error. The result can therefore be shorter than args, but it keeps the order of args.
        /// </summary>
        public BrokerConnections CreateConnections(BrokerConnectionParams args, BaseTradingCenter tradingCenter)
        {
            BrokerConnections connections = new BrokerConnections();
            foreach (BrokerConnectionParam param in args)
            {
                if (param.IsEnabled)
                {
                    Creater creater = FindCreater(param.ApiName);
                    if (creater != null)
                    {
                        connections.Add(creater.Creater_.CreateBrokerConnection(param, tradingCenter));
                    }
                }
            }
            return connections;
        }

    }

    #endregion
}
