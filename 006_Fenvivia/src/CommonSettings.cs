using System;
using Microsoft.Win32;

namespace Fenvivia
{
    /// <summary>
    /// 一般參數設定: stored as values directly under the common registry key.
    /// </summary>
    public class CommonSettings
    {
        private int LastOrderID_;
        public int LastOrderID
        {
            get { return LastOrderID_; }
            set { LastOrderID_ = value; }
        }

        private LogDetailFlag LogDetailFlag_ = LogDetailFlag.Normal;
        public LogDetailFlag LogDetailFlag
        {
            get { return LogDetailFlag_; }
            set { LogDetailFlag_ = value; }
        }

        private int LogLines_ = 200;
        public int LogLines
        {
            get { return LogLines_; }
            set { LogLines_ = value; }
        }

        private string LogPath_ = string.Empty;
        public string LogPath
        {
            get { return LogPath_; }
            set { LogPath_ = value; }
        }

        private bool IsLogWriteToFile_ = true;
        public bool IsLogWriteToFile
        {
            get { return IsLogWriteToFile_; }
            set { IsLogWriteToFile_ = value; }
        }

        private bool IsSendAppMsg_;
        public bool IsSendAppMsg
        {
            get { return IsSendAppMsg_; }
            set { IsSendAppMsg_ = value; }
        }

        private string AppID_ = string.Empty;
        public string AppID
        {
            get { return AppID_; }
            set { AppID_ = value; }
        }

        private bool IsChkOrderBfDisconn_;
        public bool IsChkOrderBfDisconn
        {
            get { return IsChkOrderBfDisconn_; }
            set { IsChkOrderBfDisconn_ = value; }
        }

        private bool IsNotifySubmitted_;
        public bool IsNotifySubmitted
        {
            get { return IsNotifySubmitted_; }
            set { IsNotifySubmitted_ = value; }
        }

        private bool IsDisconnectDeny_;
        public bool IsDisconnectDeny
        {
            get { return IsDisconnectDeny_; }
            set { IsDisconnectDeny_ = value; }
        }

        private bool IsOrderWaitDataFeed_;
        public bool IsOrderWaitDataFeed
        {
            get { return IsOrderWaitDataFeed_; }
            set { IsOrderWaitDataFeed_ = value; }
        }

        private bool IsCheckCloseOrder_;
        public bool IsCheckCloseOrder
        {
            get { return IsCheckCloseOrder_; }
            set { IsCheckCloseOrder_ = value; }
        }

        private bool IsOnlyTradeT_;
        public bool IsOnlyTradeT
        {
            get { return IsOnlyTradeT_; }
            set { IsOnlyTradeT_ = value; }
        }

        private bool IsSMART_OCO_;
        public bool IsSMART_OCO
        {
            get { return IsSMART_OCO_; }
            set { IsSMART_OCO_ = value; }
        }

        private SMART_OCO_Setting SMART_OCO_Setting_ = new SMART_OCO_Setting();
        public SMART_OCO_Setting SMART_OCO_Setting
        {
            get { return SMART_OCO_Setting_; }
            set { SMART_OCO_Setting_ = value; }
        }

        private bool IsCheckWashPrice_;
        public bool IsCheckWashPrice
        {
            get { return IsCheckWashPrice_; }
            set { IsCheckWashPrice_ = value; }
        }

        /// <summary>
        /// A fraction of the order price: 0.1 means 10% above or below.
        /// </summary>
        private double WashPriceRange_ = 0.1;
        public double WashPriceRange
        {
            get { return WashPriceRange_; }
            set { WashPriceRange_ = value; }
        }

        private bool IsWashByOrderSymbol_;
        public bool IsWashByOrderSymbol
        {
            get { return IsWashByOrderSymbol_; }
            set { IsWashByOrderSymbol_ = value; }
        }

        /// <summary>
        /// Never returns null and never throws: values not read keep their defaults, and LogPath
        /// defaults to defaultLogPath.
        /// </summary>
        public static CommonSettings Load(string regKey, string defaultLogPath)
        {
            CommonSettings cs = new CommonSettings();
            // Set before reading, so a missing LogPath value leaves defaultLogPath in place.
            cs.LogPath_ = defaultLogPath;
            // Any exception ends the reading. Values read before it stay, and the rest keep their
            // defaults.
            try
            {
                // OpenSubKey opens read-only and returns null when the key is absent; in that case
                // every value keeps its default.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey);
                if (rk != null)
                {
                    int i = 0;
                    double d;
                    string s = string.Empty;
                    Tools.GetRegistryKeyValue(rk, "LastOrderID", ref cs.LastOrderID_);
                    // Assigned only when the value was read. The int is cast without a range
                    // check, so a number outside LogDetailFlag is kept as it stands.
                    if (Tools.GetRegistryKeyValue(rk, "LogDetailFlag", ref i)) cs.LogDetailFlag_ = (LogDetailFlag)i;
                    // The settings form allows 50 to 1,000,000 lines, but this value is not
                    // checked here.
                    Tools.GetRegistryKeyValue(rk, "LogLines", ref cs.LogLines_);
                    Tools.GetRegistryKeyValue(rk, "LogPath", ref cs.LogPath_);
                    Tools.GetRegistryKeyValue(rk, "IsLogWriteToFile", ref cs.IsLogWriteToFile_);
                    Tools.GetRegistryKeyValue(rk, "IsSendAppMsg", ref cs.IsSendAppMsg_);
                    Tools.GetRegistryKeyValue(rk, "AppID", ref cs.AppID_);
                    Tools.GetRegistryKeyValue(rk, "IsChkOrderBfDisconn", ref cs.IsChkOrderBfDisconn_);
                    Tools.GetRegistryKeyValue(rk, "IsNotifySubmitted", ref cs.IsNotifySubmitted_);
                    Tools.GetRegistryKeyValue(rk, "IsDisconnectDeny", ref cs.IsDisconnectDeny_);
                    Tools.GetRegistryKeyValue(rk, "IsOrderWaitDataFeed", ref cs.IsOrderWaitDataFeed_);
                    Tools.GetRegistryKeyValue(rk, "IsCheckCloseOrder", ref cs.IsCheckCloseOrder_);
                    Tools.GetRegistryKeyValue(rk, "IsOnlyTradeT", ref cs.IsOnlyTradeT_);
                    Tools.GetRegistryKeyValue(rk, "IsSMART_OCO", ref cs.IsSMART_OCO_);
                    // Null when nothing is stored, and then the default SMART_OCO_Setting object
                    // stays.
                    var oco = Tools.GetRegistryKeyObj<SMART_OCO_Setting>(rk, "SMART_OCO_Setting", false);
                    if (oco != null) cs.SMART_OCO_Setting_ = oco;
                    Tools.GetRegistryKeyValue(rk, "IsCheckWashPrice", ref cs.IsCheckWashPrice_);
                    // Stored as text; a value that does not parse leaves the 0.1 default.
                    if (Tools.GetRegistryKeyValue(rk, "WashPriceRange", ref s) && double.TryParse(s, out d)) cs.WashPriceRange_ = d;
                    Tools.GetRegistryKeyValue(rk, "IsWashByOrderSymbol", ref cs.IsWashByOrderSymbol_);
                    rk.Close();
                }
            }
            catch
            {
            }
            return cs;
        }

        /// <summary>
        /// Returns an empty string on success and an error message otherwise.
        /// </summary>
        public string Save(string regKey)
        {
            // err comes from CreateSubKey when the key cannot be made, or from the exception's
            // message.
            string err;
            try
            {
                RegistryKey rk = Tools.CreateSubKey(regKey, out err);
                if (rk != null)
                {
                    Tools.SetRegistryKeyValue(rk, "LastOrderID", LastOrderID_);
                    Tools.SetRegistryKeyValue(rk, "LogDetailFlag", (int)LogDetailFlag_);
                    Tools.SetRegistryKeyValue(rk, "LogLines", LogLines_);
                    Tools.SetRegistryKeyValue(rk, "LogPath", LogPath_);
                    Tools.SetRegistryKeyValue(rk, "IsLogWriteToFile", IsLogWriteToFile_);
                    Tools.SetRegistryKeyValue(rk, "IsSendAppMsg", IsSendAppMsg_);
                    Tools.SetRegistryKeyValue(rk, "AppID", AppID_);
                    Tools.SetRegistryKeyValue(rk, "IsChkOrderBfDisconn", IsChkOrderBfDisconn_);
                    Tools.SetRegistryKeyValue(rk, "IsNotifySubmitted", IsNotifySubmitted_);
                    Tools.SetRegistryKeyValue(rk, "IsDisconnectDeny", IsDisconnectDeny_);
                    Tools.SetRegistryKeyValue(rk, "IsOrderWaitDataFeed", IsOrderWaitDataFeed_);
                    Tools.SetRegistryKeyValue(rk, "IsCheckCloseOrder", IsCheckCloseOrder_);
                    Tools.SetRegistryKeyValue(rk, "IsOnlyTradeT", IsOnlyTradeT_);
                    Tools.SetRegistryKeyValue(rk, "IsSMART_OCO", IsSMART_OCO_);
                    Tools.SetRegistryKeyObj(rk, "SMART_OCO_Setting", SMART_OCO_Setting_, false);
                    Tools.SetRegistryKeyValue(rk, "IsCheckWashPrice", IsCheckWashPrice_);
                    // Written with ToString and read back in Load with double.TryParse.
                    Tools.SetRegistryKeyValue(rk, "WashPriceRange", WashPriceRange_.ToString());
                    Tools.SetRegistryKeyValue(rk, "IsWashByOrderSymbol", IsWashByOrderSymbol_);
                    rk.Close();
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }
            // Reached both when CreateSubKey returns null and when a write throws; an empty return
            // always means every value was written.
            return "Cannot save CommonSettings: " + err;
        }
    }
}
