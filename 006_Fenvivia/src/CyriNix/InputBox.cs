using System.ComponentModel;
using System.Windows.Forms;

namespace CyriNix
{
    /// <summary>
    /// 叫出輸入字串
    /// </summary>
    public partial class InputBox : Form
    {
        /// <summary>
        /// 共用不關閉的 InputBox
        /// </summary>
        private static InputBox DefaultDlg;

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        public InputBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 執行 InputBox 訊息請求。不給座標則置中於原 Form
        /// </summary>
        /// <param name="prompt">提示訊息</param>
        /// <param name="title">標題</param>
        /// <param name="defaultResult">原始的輸入值。回傳時為使用者輸入值</param>
        /// <returns>OK or Cancel</returns>
        public static bool Execute(string prompt, string title, ref string defaultResult)
        {
            return Execute(prompt, title, ref defaultResult, -1, -1);
        }

        /// <summary>
        /// 執行 InputBox 訊息請求。不給座標則置中於原 Form
        /// </summary>
        /// <param name="prompt">提示訊息</param>
        /// <param name="title">標題</param>
        /// <param name="defaultResult">原始的輸入值。回傳時為使用者輸入值</param>
        /// <param name="x">視窗顯示時的左上角 X 座標</param>
        /// <param name="y">視窗顯示時的左上角 Y 座標</param>
        /// <returns>OK or Cancel</returns>
        public static bool Execute(string prompt, string title, ref string defaultResult, int x, int y)
        {
            // One instance is reused across calls. ShowDialog only hides the form when it closes,
            // so it can be shown again, and every call resets title, prompt, position and text.
            InputBox dlg = GetDefaultDlg();

            dlg.Text = title;           //訂標題文字
            dlg.lbPrompt.Text = prompt; //訊息文字
            // A negative x or y means centre on the parent, which the three-argument overload
            // requests with -1, -1.
            if (x >= 0 && y >= 0)
            {
                dlg.Left = x;
                dlg.Top = y;
                dlg.StartPosition = FormStartPosition.Manual;
            }
            else
                dlg.StartPosition = FormStartPosition.CenterParent;

            dlg.edText.Text = defaultResult;//預設的輸入值
            // Text is preselected and focused so typing replaces the default value.
            dlg.edText.SelectAll();
            dlg.ActiveControl = dlg.edText; //讓輸入框取得焦點

            // On Cancel or closing the box, defaultResult keeps its old value.
            if (dlg.ShowDialog() != DialogResult.OK)
                return false;
            defaultResult = dlg.edText.Text;

            return true;
        }

        /// <summary>
        /// 取得預設的 InputBox
        /// </summary>
        private static InputBox GetDefaultDlg()
        {
            if (DefaultDlg == null)
                DefaultDlg = new InputBox();
            return DefaultDlg;
        }
    }
}
