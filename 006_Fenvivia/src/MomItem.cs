using System;

namespace Fenvivia
{
    /// <summary>
    /// One MOM destination/sub-destination pair, with the message body when it comes from a
    /// received message (null for a subscription or a subscribe result).
    /// </summary>
    public class MomItem
    {
        public MomItem(string destName, string subDestName, string message)
        {
            DestName = destName;
            SubDestName = subDestName;
            Message = message;
        }

        /// <summary>
        /// 訂閱鍵: DestName 與 SubDestName 合成, 同一組只訂閱一次.
        /// </summary>
        public string Key
        {
            get { return DestName + "\u0001" + SubDestName; }
        }

        public string DestName { get; private set; }

        public string SubDestName { get; private set; }

        public string Message { get; private set; }
    }
}
