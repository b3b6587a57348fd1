using System;
using System.Collections.Generic;

namespace Fenvivia
{
    /// <summary>
    /// 登入站台回覆的程式元件版本資訊: 以 | 分隔, 每個元件一段 "種類,版本,旗標" (種類 MC/BK/DF).
    /// 旗標 Y: 有新版可更新; F: 必須更新才能登入; 其他: 不需更新.
    /// </summary>
    public class ComponentInfos
    {
        private List<string[]> items = new List<string[]>();

        /// <summary>交給元件更新程式的參數(即站台回覆的元件資訊)</summary>
        public string CallArgs { get; private set; } = string.Empty;

        /// <summary>有元件需要更新, 要啟動元件更新程式</summary>
        public bool IsShowDialog
        {
            // Entries with fewer than three fields count as needing no update here and in
            // VerCheckIsPass.
            get { return items.Exists(i => i.Length > 2 && (i[2] == "Y" || i[2] == "F")); }
        }

        /// <summary>沒有必須更新的元件</summary>
        public bool VerCheckIsPass
        {
            get { return !items.Exists(i => i.Length > 2 && i[2] == "F"); }
        }

        public void setComponetInfo(string componentInfos)
        {
            CallArgs = componentInfos;
            // Clearing first makes each call replace the earlier list.
            items.Clear();
            // For example, "MC,1.0,Y|BK,2.0,N|" gives two entries, because the empty segment after
            // the last | is dropped.
            foreach (string item in componentInfos.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = item.Split(',');
                for (int k = 0; k < fields.Length; k++)
                    fields[k] = fields[k].Trim();
                items.Add(fields);
            }
        }
    }
}
