/*
 * Serializable connection settings (host, port, account, password, refresh period and two flags),
 * plus the logon string built from them. LoadFromStorage reads the settings file from the parent
 * of the common application data folder, runs it through CodeLib.decrypt with a fixed key and
 * deserializes it. A missing file or any failure yields defaults on port 443 with a refresh of
 * 250.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace ElsaVia
{
    [Serializable]
    public class ConnectionParams
    {
        /// <summary>
        /// Empty host, so IsEmpty is true; refresh 0 is raised to 250.
        /// </summary>
        public ConnectionParams() : this( "", (Int16)0, "", "", 0, false, true)
        {
        }
        const string StoredDataFileName = "fenvivia_settings.cfg";
        const string pws_key = "SETTINGS_KEY_PLACEHOLDER";

		public string ip, account, pws;
		public Int16 port, refresh;
        public bool IsUptStatusLine;
        public bool IsTWMinute;

        public ConnectionParams(string _ip, Int16 _port, string _account, string _pws, Int16 _refresh, bool isUptStatusLine, bool isTWMinute) : this(_ip, _port, _account, _pws, _refresh, "", isUptStatusLine, isTWMinute)
        {
        }

        public ConnectionParams(string _ip, Int16 _port, string _account, string _pws, Int16 _refresh, string _client, bool isUptStatusLine, bool isTWMinute)
        {
            ip = _ip;
            port = _port;
            account = _account;
            pws = _pws;
			// Refresh outside 10..1000 becomes 250, e.g. 0 gives 250 and 500 stays.
			refresh = ( 10 <= _refresh && _refresh <= 1000)? _refresh : (Int16) 250;
			// client is static, so a non-empty _client replaces it for every instance; an empty
			// one keeps the current value.
			client = _client == "" ? client : _client;
            IsUptStatusLine = isUptStatusLine;
            IsTWMinute = isTWMinute;
        }

        public static ConnectionParams LoadFromStorage()
        {
            try
            {
                if (File.Exists(SettingsFileName))
                {
                    byte[] stream = File.ReadAllBytes(SettingsFileName);
                    stream = CodeLib.decrypt(stream, pws_key);
                    return Fenvivia.Tools.DeSerializeImpl<ConnectionParams>(stream);
                }
				return new ConnectionParams("quote.feedsvc.example", 443, "", "",250, "", false, true);
                
            }
            catch (Exception)
            {
				return new ConnectionParams("quote.feedsvc.example", 443, "", "", 250, "", false, true);
            }
        }

        public override string ToString()
        {
            // Leaves out the password.
            return "Address=" + Ip + "; Port=" + Port + "; Account=" + Account + "; refresh period=" + refresh + ";";
        }

		public static string client = "MCv1"; 
		public string LogonString
		{
			// Parts are tab-separated; the Client part appears only when client is non-empty.
			get { return "ID=" + Account + "\tPwd=" + Pws + (0 < Client.Length ? "\tClient=" + Client : ""); }
		}


		private string Client
		{
			get { return client; }
		}
 
		public string Pws
		{
			get {return pws;}
		}

		public string Account
		{
			get {return account;}
		}

		public string Ip
		{
			get {return ip;}
		}

		public Int16 Port
		{
			get {return port;}
		}

		public Int16 Refresh_Period
		{
			get {return refresh;}
		}

		private static string _get_dir_name()
		{
			// Uses the parent of CommonAppDataPath and creates it if missing; with no parent the
			// result is empty, so the file name starts with "/".
			DirectoryInfo user_Config_Dir = new DirectoryInfo(Application.CommonAppDataPath);
			user_Config_Dir = user_Config_Dir.Parent;
			if (null != user_Config_Dir)
			{
				if (!user_Config_Dir.Exists)
					user_Config_Dir.Create();
				return user_Config_Dir.FullName;
			}
			return string.Empty;
		}

        public static string SettingsFileName
		{
			get	{ return _get_dir_name() + @"/" + StoredDataFileName; }
		}

        public bool IsEmpty()
        {
            return (0 == Ip.Length);
        }

	}

}
