using System;
using System.IO;
using MCTP.TallaLio;

namespace MCTP
{
    /// <summary>
    /// 看盤軟體(host)呼叫的進入點: 券商登入與 log.
    /// </summary>
    public class BaseImplMCTP
    {
        /// <summary>log 目錄</summary>
        public static string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        /// <summary>授權(DRM)站台; 空白則用登入程式內定的站台</summary>
        public static string DomainName = string.Empty;

        public static void Writelog(string msg)
        {
            try
            {
                Directory.CreateDirectory(LogPath);
                // There is one file per local day. DateTime.Now is read twice, so near midnight a
                // line may land beside the other day's timestamp.
                File.AppendAllText(Path.Combine(LogPath, string.Format("MCTP_{0:yyyyMMdd}.log", DateTime.Now)),
                    string.Format("{0:HH:mm:ss.fff} {1}{2}", DateTime.Now, msg, Environment.NewLine));
            }
            catch
            {
            }
        }

        /// <summary>券商登入: 成功時 mcname/mcpw 為授權名稱與授權碼</summary>
        public bool Login(int serverIndex, string name, string password, out string mcname, out string mcpw)
        {
            using (TallaLioBrokerLogin login = new TallaLioBrokerLogin())
            {
                if (!string.IsNullOrEmpty(DomainName))
                    login.TallaLioDomainName_ = DomainName;
                return login.CheckLogin(serverIndex, name, password, out mcname, out mcpw);
            }
        }
    }
}
