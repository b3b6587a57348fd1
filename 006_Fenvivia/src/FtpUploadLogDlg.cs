/*
 * Uploads one log file to a fixed FTP folder while a small dialog shows progress. SetFileName must
 * be called first. UploadFile then streams the file in 1 KB chunks and passes each progress update
 * to the UI thread with Invoke. It closes the dialog only after the server's response arrives; a
 * failure is written to the console and leaves the dialog open.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.IO;

namespace Fenvivia
{
    #region FtpUploadLogDlg
    public partial class FtpUploadLogDlg : Form
    {
        private string strLogName_ = "";
        public FtpUploadLogDlg()
        {
            InitializeComponent();

            // A range of 0 to 100 lets the bar take the percentage directly.
            barProgress.Minimum = 0;
            barProgress.Maximum = 100;

        }

        public void SetFileName(string strLogName)
        {
            strLogName_ = strLogName;
        }

        public void UploadFile()
        {
            // An empty name shows a message and sends nothing. A successful upload resets the
            // name, so a second call also ends here.
            if (string.IsNullOrEmpty(strLogName_))
            {
                MessageBox.Show("找不到要上傳的Log檔", "Log上傳");
                return;
            }

            FtpWebResponse response = null;
            Stream stream = null;
            FileStream fs = null;
            try
            {
                string UserName = "FTP_USER_PLACEHOLDER";
                string PassWord = "FTP_PASSWORD_PLACEHOLDER";

                string FtpServerIP = "ftp://hq1.vendor-portal.example/array1/ProductLogs/";
                string _filename = Path.GetFileName(strLogName_);
                // The remote name is the local file name without its folder.
                string FtpURI = FtpServerIP + _filename;
                var reqFTP = (FtpWebRequest)WebRequest.Create(FtpURI);
                // Logon to the server
                reqFTP.Credentials = new NetworkCredential(UserName, PassWord);
                // Specify the command to be executed
                reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
                // Open the file to upload
                stream = reqFTP.GetRequestStream();
                // ReadWrite sharing lets the file open even while another handle holds it open for
                // writing.
                fs = File.Open(strLogName_, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                long total = fs.Length;
                long Current = 0;
                byte[] buff = new byte[1024];//每次传1K 
                int size;
                while ((size = fs.Read(buff, 0, buff.Length)) != 0) //传到文件末尾时，read方法返回0，结束。 
                {
                    stream.Write(buff, 0, size);
                    Current += size;
                    // Example: a 3000-byte file reads 1024 bytes first, giving 34.13, which shows
                    // as 34. An empty file never enters the loop, so there is no division by zero.
                    double dPercentage = ((double)Current / total) * 100;
                    this.Invoke(new MethodInvoker(() => barProgress.Value = (int)dPercentage));

                }
               
                // Truncation can leave the bar short of 100, so it is set to full explicitly.
                this.Invoke(new MethodInvoker(() => barProgress.Value = barProgress.Maximum));
                // The request stream is closed before GetResponse, which completes the upload and
                // returns the server's reply.
                stream.Close();
                strLogName_ = "";

                response = (FtpWebResponse) reqFTP.GetResponse();
                Console.WriteLine("完成上傳檔案.");
                this.Invoke(new MethodInvoker(() => Close()));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace.ToString());
            }
            finally
            {
                if (response != null)
                    response.Close();

                if (stream != null)
                    stream.Close();

                if (fs != null)
                    fs.Close();
            }
        }
    }
    #endregion
}
