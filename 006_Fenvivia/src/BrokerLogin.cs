using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

// 各 OEM 的登入類別 (MCTP.TallaLio.TallaLioBrokerLogin) 覆寫本基底的 internal 成員
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MCTP")]

namespace Fenvivia
{
    /// <summary>
    /// 券商 OEM 登入的基底: 登入驗證(BrokerHttpAuth)、登入流程(CheckLogin)與寫回 registry 的登入資訊
    /// (UpdateLoginInformation) 由各 OEM 實作; 這裡放它們共用的欄位、編碼與 log.
    /// </summary>
    public abstract class BrokerLogin
    {
        /// <summary>訊息視窗標題</summary>
        public static string caption = string.Empty;
        /// <summary>券商代號</summary>
        public static string BrokerNo = string.Empty;

        protected string MCNanme = string.Empty;
        protected string DefProPath = string.Empty;
        protected string ProgID = string.Empty;
        protected string CommonRegKey = string.Empty;
        protected string logPath = string.Empty;
        protected BrokerConnectionParams connParams = new BrokerConnectionParams();
        protected string MainServerAddress = string.Empty;
        protected string SimServerAddress = string.Empty;
        protected string OU = string.Empty;

        // 目前選用的主機
        protected string _serverAddress = string.Empty;
        protected string _brokerName = string.Empty;
        protected string _otheParam1 = string.Empty;

        // 使用者輸入與驗證結果
        protected string _txtname = string.Empty;
        protected string _password = string.Empty;
        protected string timejob = string.Empty;
        protected string BrokerAuthName = string.Empty;
        protected string LicenseCode = string.Empty;
        protected bool checkUpdata;
        protected bool Result;
        protected string Username = string.Empty;
        protected string Password = string.Empty;

        /// <summary>
        /// Internal and abstract, so only an assembly named in InternalsVisibleTo can override it;
        /// a subclass anywhere else cannot be made concrete.
        /// </summary>
        internal abstract bool BrokerHttpAuth(int code, string name, string password);

        public abstract bool CheckLogin(int serverIndex, string txtName, string txtPW, out string mcname, out string mcpw);

        internal abstract void UpdateLoginInformation();

        protected abstract void UpdateLoginInformation(string name, string password);

        /// <summary>
        /// OEMtools.decrypt 的反向: 金鑰與 IV 都是 UTF-8 密碼的 MD5 (AES-128).
        /// </summary>
        public static byte[] encrypt(byte[] byte_plaintext, string _pwd)
        {
            // The same 16 MD5 bytes serve as both key and IV, so the same plaintext and password
            // always give the same ciphertext.
            byte[] md5Key = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(_pwd));
            ICryptoTransform encryptor = new RijndaelManaged().CreateEncryptor(md5Key, md5Key);
            // With the default PKCS7 padding, the output is rounded up to the next 16-byte block:
            // 20 bytes give 32, and 16 bytes also give 32.
            return encryptor.TransformFinalBlock(byte_plaintext, 0, byte_plaintext.Length);
        }

        /// <summary>src 逐位元組與 key 循環 XOR; 再做一次即還原.</summary>
        public static byte[] XorEncrypt(byte[] key, byte[] src)
        {
            return ElsaVia.CodeLib.XorEncrypt(key, src);
        }

        /// <summary>get_SCode (Base64(XorEncrypt(UTF-8 key, UTF-8 value))) 的反向.</summary>
        public static string get_DCode(string key, string value)
        {
            return ElsaVia.CodeLib.get_DCode(key, value);
        }

        /// <summary>登入成功後向站台取回使用者的策略; 基底不知有哪個站台, 有策略站台的 OEM 覆寫之.</summary>
        protected virtual void RequestStrategyFromHttp()
        {
        }

        /// <summary>寫入 logPath 下當日的登入 log; 寫不進去就略過.</summary>
        protected void WriteToLog(string msg)
        {
            // Every failure is dropped without notice, so logging can never stop a login.
            try
            {
                // When logPath is empty, no directory is created and the file name alone is used,
                // so the file lands in the current directory.
                if (logPath.Length > 0)
                    Directory.CreateDirectory(logPath);
                // There is one file per day. Each line carries a millisecond time stamp.
                File.AppendAllText(Path.Combine(logPath, string.Format("BrokerLogin_{0:yyyyMMdd}.log", DateTime.Now)),
                    string.Format("{0:HH:mm:ss.fff} {1}{2}", DateTime.Now, msg, Environment.NewLine));
            }
            catch
            {
            }
        }
    }
}
