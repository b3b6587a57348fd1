/*
 * Shows timestamped log lines in a list box, newest first, and can also append them to a daily
 * UTF-8 file. AddLogMessage moves calls from other threads onto the UI thread, trims the list, and
 * opens a new file when the date changes. OpenLogFile builds the file name from PreFileName_,
 * LogPath_ and the current date. SetCommonSettings supplies the line limit and the path. Closing
 * by the user only hides the form, so logging keeps working.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Fenvivia
{
    public partial class LogForm : Form
    {
        int LogLines_ = 200;
        string LogPath_ = string.Empty;
        string PreFileName_ = string.Empty;

        public LogForm(string preFileName)
        {
            InitializeComponent();
            // Forces the window handle to exist, so InvokeRequired and BeginInvoke work for
            // threads that log before the form is ever shown.
            this.CreateHandle();
            this.PreFileName_ = preFileName;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A close by the user only hides the form; every other close reason passes through and
            // lets it close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Visible = false;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Starts at DateTime's default value, so the first message always has a different date and
        /// opens the log file.
        /// </summary>
        DateTime LastLogTime_;
        FileStream LogFile_;
        /// <summary>
        /// 加入Log訊息。
        /// </summary>
        public void AddLogMessage(MessageLevel MessageType, string Text)
        {
            try
            {
                DateTime now = DateTime.Now;


                //----- 如果是在其他執行緒，轉換到UI執行緒 -----
                MethodInvoker m = null;
                // A call from another thread queues itself on the UI thread and returns at once.
                // The queued call prefixes its capture time, then the UI-thread pass puts the full
                // date stamp in front of that.
                if (this.InvokeRequired)
                {
                    if (m == null)
                        m = delegate()
                        {
                            Text = now.ToString("HH:mm:ss:ffffff ") + Text;
                            AddLogMessage(MessageType, Text);
                        };
                    BeginInvoke(m);
                    return;
                }


                //----- 寫入控制項 -----
                Text = now.ToString("yyyy/MM/dd HH:mm:ss:ffffff ") + Text;

                int n = lbLog.Items.Count;
                // Trims only after 50 extra lines have built up, removing from the end where the
                // oldest lines are. With LogLines_ 200 and 251 items, 51 are removed, and the
                // insert below brings the count to 201.
                if (n > LogLines_ + 50)
                {
                    lbLog.BeginUpdate();
                    while (n > LogLines_)
                        lbLog.Items.RemoveAt(--n);
                    lbLog.EndUpdate();
                }

                // Index 0 keeps the newest line on top. After this, a date different from
                // LastLogTime_ makes OpenLogFile start the new day's file, which logs a version
                // line itself. OpenLogFile sets LastLogTime_ to now first, so that nested call
                // does not reopen the file again.
                lbLog.Items.Insert(0, Text);

                //----- 寫入檔案 -----
                if (LastLogTime_.Date != now.Date)
                    OpenLogFile();
                else
                    LastLogTime_ = now;

                // Writes go through the FileStream's buffer, so lines may wait in memory until
                // logFlush or CloseLogFile. With no file open, they go only to the list.
                if (LogFile_ != null)
                {
                    byte[] bt = Encoding.UTF8.GetBytes(Text + "\r\n");
                    LogFile_.Write(bt, 0, bt.Length);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 將Log檔緩衝寫入檔案。
        /// </summary>
        public void logFlush()
        {
            if (LogFile_ != null)
                LogFile_.Flush();
        }

        void CloseLogFile()
        {
            try
            {
                if (LogFile_ != null)
                {
                    // Disposing flushes and closes the stream. Setting it to null makes later
                    // writes skip the file.
                    LogFile_.Dispose();
                    LogFile_ = null;
                }
            }
            catch
            {
            }
        }

        void OpenLogFile()
        {
            LastLogTime_ = DateTime.Now;

            CloseLogFile();

            // An empty LogPath_ means file logging is off; the earlier file has already been
            // closed above.
            if (string.IsNullOrEmpty(LogPath_))
                edLogPath.Text = "**不寫檔**";
            else
            {
                var log_file = string.Empty;
                // The name includes the date, for example "MyCTA_yyyyMMdd.log" for MyCTA and
                // "ABCMCTP_yyyyMMdd.log" for a prefix ABC.
                if (PreFileName_ == "MyCTA")
                    log_file = Path.Combine(LogPath_, string.Format("{0}_{1:yyyyMMdd}.log", PreFileName_, LastLogTime_));
                else
                    log_file = Path.Combine(LogPath_, string.Format("{0}MCTP_{1:yyyyMMdd}.log", PreFileName_, LastLogTime_));

                edLogPath.Text = log_file;

                try
                {
                    // Creates the folder if it is missing. FileMode.Append then creates the file,
                    // or continues an existing one for the same day.
                    Directory.CreateDirectory(LogPath_);

                    LogFile_ = new FileStream(log_file, FileMode.Append, FileAccess.Write, FileShare.Read); //.NET 的預設; Mono 寫檔預設不共用, Log上傳就讀不到

                    lbLog.Items.Insert(0, string.Format("{0:yyyy/MM/dd HH:mm:ss} Log file Opened: {1}",
                        LastLogTime_, LogFile_.Name));
                }
                catch (Exception e)
                {
                    // On failure LogFile_ stays null from CloseLogFile, so later messages reach
                    // only the list.
                    lbLog.Items.Insert(0, string.Format("{0:yyyy/MM/dd HH:mm:ss} Open Log file error: {1}",
                        LastLogTime_, e.Message));
                }
            }

            System.Reflection.AssemblyName aName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            Version Ver = aName.Version;

            // Goes through AddLogMessage, so the version line is also the first line written into
            // a newly opened file.
            AddLogMessage(MessageLevel.Information, string.Format("版本: {0} {1} {2} ",
                aName.Name, Ver, "Release"));
        }

        public void SetCommonSettings(CommonSettings commonSettings)
        {
            // The new limit is stored inside the label's format call.
            lbLogLines.Text = string.Format("Log最多保留行數: {0}", LogLines_ = commonSettings.LogLines);

            // Turning file writing off yields an empty path, which closes the file. The file is
            // reopened only when this effective path changes.
            var path = commonSettings.IsLogWriteToFile ? commonSettings.LogPath : string.Empty;
            if (path != LogPath_)
            {
                LogPath_ = path;
                OpenLogFile();
            }
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            lbLog.Items.Clear();
            // Leaves a marker line so the emptied list shows when it was cleared.
            lbLog.Items.Add("Cleared at " + DateTime.Now.ToString());
        }

        private void btnCopyAll_Click(object sender, EventArgs e)
        {
            string text = string.Empty;
            // Builds one CRLF-separated text from every item, in the displayed order with the
            // newest first.
            foreach (var o in lbLog.Items)
                text += o + "\r\n";

            MethodInvoker m = null;
            try
            {
                if (InvokeRequired)
                {
                    if (m == null)
                        m = delegate()
                        {
                            // Passing true keeps the text on the clipboard after the application
                            // exits.
                            Clipboard.SetDataObject(text, true);
                        };
                    Invoke(m);
                }
                else
                    Clipboard.SetDataObject(text, true);
            }
            catch
            {
            }
        }
    }
}
