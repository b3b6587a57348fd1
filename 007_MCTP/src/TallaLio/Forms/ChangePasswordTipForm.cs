using System;
using System.Windows.Forms;

namespace TallaLioOEMMCTP64.Forms
{
    /// <summary>
    /// 密碼即將到期的提示: OK 表示要去官網修改密碼, Cancel 表示稍後再提醒.
    /// </summary>
    public partial class ChangePasswordTipForm : Form
    {
        public ChangePasswordTipForm()
        {
            InitializeComponent();
        }
    }
}
