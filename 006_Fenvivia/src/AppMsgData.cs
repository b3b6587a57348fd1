using System;
using System.IO;
using System.Net;
using System.Text;
using System.Runtime.Serialization;

namespace Fenvivia
{
    /// <summary>
    /// 跨平台工具: one order report posted by AppMsgSender.SendOrdMsg as JSON; the member names
    /// are the JSON field names.
    /// </summary>
    [DataContract()]
    public class AppOrdData
    {
        [DataMember()]
        public string UserID { get; set; }

        [DataMember()]
        public string brokerID { get; set; }

        [DataMember()]
        public string accNo { get; set; }

        [DataMember()]
        public int orderID { get; set; }

        [DataMember()]
        public string orderKey { get; set; }

        [DataMember()]
        public string orderNo { get; set; }

        [DataMember()]
        public bool DisableOrder { get; set; }

        /// <summary>
        /// "F" 期貨, "S" 證券, "RF" 海外期貨, "RS" 海外證券.
        /// </summary>
        [DataMember()]
        public string Market { get; set; }

        [DataMember()]
        public string symbol { get; set; }

        [DataMember()]
        public string bs { get; set; }

        [DataMember()]
        public string orderPType { get; set; }

        [DataMember()]
        public string limitPrice { get; set; }

        [DataMember()]
        public string stopPrice { get; set; }

        [DataMember()]
        public int orderQty { get; set; }

        [DataMember()]
        public string ordstatus { get; set; }

        [DataMember()]
        public int canceledQty { get; set; }

        [DataMember()]
        public string filledPrice { get; set; }

        [DataMember()]
        public int filledQty { get; set; }

        [DataMember()]
        public string sigleFilledPrice { get; set; }

        [DataMember()]
        public int sigleFilledQty { get; set; }

        [DataMember()]
        public string eType { get; set; }

        /// <summary>
        /// Dates are yyyyMMdd and times HHmmss, as integers.
        /// </summary>
        [DataMember()]
        public int orderDate { get; set; }

        [DataMember()]
        public int orderTime { get; set; }

        [DataMember()]
        public int sendTime { get; set; }

        [DataMember()]
        public int filledDate { get; set; }

        [DataMember()]
        public int filledTime { get; set; }

        [DataMember()]
        public string LastMsg { get; set; }
    }

    /// <summary>
    /// Inventory report posted by AppMsgSender.SendInventMsg.
    /// </summary>
    [DataContract()]
    public class AppInventories
    {
    }

    /// <summary>
    /// One user entry of the list posted by AppMsgSender.SendUserInfoMsg.
    /// </summary>
    [DataContract()]
    public class AppUserInfo
    {
    }

    /// <summary>
    /// The app server's reply.
    /// </summary>
    [DataContract()]
    public class Result
    {
        [DataMember()]
        public ApiReturnCodeEnum code { get; set; }
    }

    /// <summary>
    /// State of one asynchronous web request: the response is read into BufferRead in 1024-byte
    /// chunks and gathered in RequestData.
    /// </summary>
    public class RequestState
    {
        const int BufferSize = 1024;
        public StringBuilder RequestData = new StringBuilder();
        public byte[] BufferRead = new byte[BufferSize];
        public WebRequest Request;
        public Stream ResponseStream;
        public Decoder StreamDecode = Encoding.UTF8.GetDecoder();
    }
}
