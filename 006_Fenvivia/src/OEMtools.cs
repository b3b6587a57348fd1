/*
 * Reports the accounts of an OEM connection to a web service. The constructor reads encrypted
 * account and serial values from the registry subkey under HKEY_CURRENT_USER\SOFTWARE named by the
 * OEM path. It decrypts them with the OEM key and builds the base request URL from the account
 * name. BrokerConnection.SetAccReady later calls sentOEMInfo, which appends an encoded pack of the
 * user ID and account list and sends an HTTPS GET. It then decodes the first reply line with the
 * account name and logs the outcome; exceptions are logged rather than thrown.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using ElsaVia;


namespace Fenvivia
{
    /// <summary>
    /// OEM settings held by the trading center. BrokerConnection builds an OEMtools only when
    /// IsSetOEMInfo is true, passing key and path on.
    /// </summary>
    public class OEMInfo
    {
        #region Field
        public bool IsSetOEMInfo = false;
        public string key = string.Empty;
        public string path = string.Empty;
        #endregion

        #region Property
        public string BrokerName{
            set;
            get;
        }
        #endregion
    }

    public class OEMtools
    {
        private BrokerConnection parentConn;

        #region Property session info
        private string mcUsername = string.Empty;
        private string mcSerial = string.Empty;
        private string httpReq = "https://www.vendor-portal.example/DRMManager/http/DRMKeep.aspx?Username=註冊名稱@加密字串";
        #endregion

        #region OEM info
        private string key = string.Empty;
        private string path = string.Empty;
        #endregion

        #region
        public OEMtools(BrokerConnection conn, string dfkey, string dfpath)
        {
            key = dfkey;
            path = dfpath;

            // Registry values are read first because the URL built next embeds the decrypted
            // account name; if reading fails, the name stays empty.
            getOEMInfo();
            parentConn = conn;
            if (conn.TradingCenter != null)
            {
                httpReq = string.Format("https://{0}/DRMManager/http/DRMKeep.aspx?Username={1}@", conn.TradingCenter.DomainName, mcUsername);
            }
            else
            {
                httpReq = string.Format("https://www.vendor-portal.example/DRMManager/http/DRMKeep.aspx?Username={0}@", mcUsername);
            }
        }
        #endregion

        #region
        private void getOEMInfo()
        {
            try
            {
                //Registry
                RegistryKey hkcu = Registry.CurrentUser;
                RegistryKey progrsm = hkcu.OpenSubKey("SOFTWARE", true);

                //OEM
                RegistryKey mc2;
                mc2 = progrsm.OpenSubKey(path);
                byte[] b64OEMMcSerial, b64OEMMcUsername;
                // A missing value yields the default empty string, and casting it as byte[] gives
                // null, so the method returns and the fields stay empty.
                b64OEMMcUsername = mc2.GetValue("Account", "") as byte[];
                b64OEMMcSerial = mc2.GetValue("Password", "") as byte[];


                if (b64OEMMcUsername == null) return;
                Byte[] decyptByte = decrypt(b64OEMMcUsername, key);
                // Encoding.Default is the system's ANSI code page.
                mcUsername = System.Text.Encoding.Default.GetString(decyptByte, 0, decyptByte.Length);

                if (b64OEMMcSerial == null) return;
                Byte[] decyptByte2 = decrypt(b64OEMMcSerial, key);
                mcSerial = System.Text.Encoding.Default.GetString(decyptByte2, 0, decyptByte2.Length);
            }
            catch
            {

            }

        }
        #endregion

        #region
        public void sentOEMInfo(Fenvivia.AccRecs accrecs)
        {
            try
            {
                //no any account now
                if (accrecs.Count == 0 || parentConn.TradingCenter == null)
                    return;

                //generate 
                string pm = string.Format("pm1={0},pm2={1}", parentConn.ConnectionParam.UserID.ToUpper(), accrecs.PersistentString);
                string sPack = CodeLib.get_SCode(mcSerial, pm);
                httpReq += sPack;

                // ServicePointManager is process-wide, so this protocol choice also applies to
                // every later request in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(httpReq);

                using (HttpWebResponse wr = (HttpWebResponse)webReq.GetResponse())
                {
                    // The response's content encoding is used as the charset for reading the text,
                    // falling back to utf-8 when it is empty.
                    string StatusCode = wr.ContentEncoding;
                    if (StatusCode == null || StatusCode.Length < 1)
                        StatusCode = "utf-8";
                    StreamReader sr = new StreamReader(wr.GetResponseStream(), Encoding.GetEncoding(StatusCode));
                    string req = sr.ReadToEnd();

                    //if fail the return (fail),(Reason),(Sign)'
                    //if success the return (success),(message),(Sign)'
                    string[] result = req.Split('\r');
                    // Only the text before the first carriage return is decoded. Its tab-separated
                    // fields give the status, compared with "success", and a message.
                    string mcr = CodeLib.get_DCode(mcUsername, result[0]);
                    result = mcr.Split('\t');
                    if (result[0] == "success")
                    { 
                        //send success or fail
                        parentConn.WriteLogMsg(MessageLevel.Information, string.Format("setOEMInfo[{0}]", result[1]));
                       
                    }
                    else
                    {
                      
                        //send success or fail
                        parentConn.WriteLogMsg(MessageLevel.Information, string.Format("setOEMInfo[{0}][{1}] req={2}", result[0], result[1],httpReq));
                    }
                    sr.Close();
                }
            }
            catch (System.Net.HttpListenerException ex)
            {
                parentConn.WriteLogMsg(MessageLevel.Information, string.Format("OEM http Exception[{0}]", ex.Message));
            }
            catch (Exception ex)
            {
                parentConn.WriteLogMsg(MessageLevel.Information, string.Format("OEM Exception[{0}]", ex.Message));
            }

        }
        #endregion

        #region
        /// <summary>
        /// The MD5 of the UTF-8 key gives 16 bytes, used as both key and IV, so this is Rijndael
        /// with a 128-bit key under the class defaults. TransformFinalBlock throws a
        /// CryptographicException when the padding is invalid, and getOEMInfo catches it.
        /// </summary>
        internal static Byte[] decrypt(Byte[] byte_ciphertext, string _pwd)
        {
            //To decode file from ciphertext, use:
            Byte[] pwdBytes = System.Text.Encoding.UTF8.GetBytes(_pwd);
            MD5CryptoServiceProvider mdg = new MD5CryptoServiceProvider();
            Byte[] md5Key = mdg.ComputeHash(pwdBytes);

            RijndaelManaged RM = new RijndaelManaged();
            ICryptoTransform decryptor = RM.CreateDecryptor(md5Key, md5Key);
            Byte[] byte_plaintext;
            byte_plaintext = decryptor.TransformFinalBlock(byte_ciphertext, 0, byte_ciphertext.Length);
            return byte_plaintext;
        }
        #endregion
    }
}
