/*
 * Concrete reply types that Json.NET fills from the JSON strings returned by the native query,
 * signer-selection and signing calls. Each JsonProperty attribute ties a property to its lowercase
 * wire key, and that attribute is what lets Json.NET assign the internal setters. Callers outside
 * this assembly see the objects read-only, through the public interfaces. Keys absent from a reply
 * leave strings null and booleans false, and keys with no matching property are ignored.
 */
using Newtonsoft.Json;

namespace SecuComp.Model
{
    /// <summary>
    /// Reply to WebCAQueryState, parsed by ParseQueryStateExResult. An absent isCertExist or
    /// isReadyWebCA key deserializes as false, so false here can mean either a negative answer or a
    /// reply that omitted the key; check ErrCode before trusting these flags. IsCertMultiType stays
    /// a string, exposing whatever value the component sends.
    /// </summary>
    internal class SecuComp_QueryStateExResult : ISecuComp_QueryStateExResult
    {
        /// <summary>
        /// 結果代碼(正常:000000)
        /// </summary>
        [JsonProperty(PropertyName = "errCode")]
        public string ErrCode { get; internal set; }
        /// <summary>
        /// 結果資訊(正常:SC95C000)
        /// </summary>
        [JsonProperty(PropertyName = "errMsg")]
        public string ErrMsg { get; internal set; }
        /// <summary>
        /// 元件註冊時的使用者ID
        /// </summary>
        [JsonProperty(PropertyName = "userID")]
        public string UserID { get; internal set; }
        /// <summary>
        /// 使用者系統上是否有符合登入條件的憑證
        /// true - 有
        /// false - 無
        /// </summary>
        [JsonProperty(PropertyName = "isCertExist")]
        public bool IsCertExist { get; internal set; }
        /// <summary>
        /// 證書鑰匙是否可用
        /// true - 可用,已透過webca初始化,未逾時及未被鎖住
        /// false - 不可用,可透過suggestAction來得知建議的動作
        /// </summary>
        [JsonProperty(PropertyName = "isReadyWebCA")]
        public bool IsReadyWebCA { get; internal set; }
        /// <summary>
        /// 是否為多憑證(>1)
        /// </summary>
        [JsonProperty(PropertyName = "isCertMultiType")]
        public string IsCertMultiType { get; internal set; }
        /// <summary>
        /// 建議網頁動作
        /// </summary>
        [JsonProperty(PropertyName = "suggestAction")]
        public string SuggestAction { get; internal set; }
    }
    /// <summary>
    /// Reply to SelectSignerEx, parsed by ParseSelectSignerExResult. The validity dates, issuer,
    /// subject and fingerprint keep the component's own string format, with no parsing or
    /// conversion here, and CertBase64 holds the certificate as the Base64 text that was sent. When
    /// ErrCode is not the success value, the certificate keys may be absent and then read as null.
    /// </summary>
    internal class SecuComp_SelectSignerExResult : ISecuComp_SelectSignerExResult
    {
        /// <summary>
        /// 結果代碼(正常:000000)
        /// </summary>
        [JsonProperty(PropertyName = "errCode")]
        public string ErrCode { get; internal set; }
        /// <summary>
        /// 結果資訊(正常:訊息)
        /// </summary>
        [JsonProperty(PropertyName = "errMsg")]
        public string ErrMsg { get; internal set; }
        /// <summary>
        /// 憑證序號
        /// </summary>
        [JsonProperty(PropertyName = "sn")]
        public string SerialNumber { get; internal set; }
        /// <summary>
        /// 憑證CN
        /// </summary>
        [JsonProperty(PropertyName = "cn")]
        public string CN { get; internal set; }
        /// <summary>
        /// 憑證狀態開始有效日
        /// </summary>
        [JsonProperty(PropertyName = "ntb")]
        public string NotBefore { get; internal set; }
        /// <summary>
        /// 憑證狀態結束有效日
        /// </summary>
        [JsonProperty(PropertyName = "nta")]
        public string NotAfter { get; internal set; }
        /// <summary>
        /// 憑證發行者
        /// </summary>
        [JsonProperty(PropertyName = "issdn")]
        public string Issuer { get; internal set; }
        /// <summary>
        /// 憑證主旨
        /// </summary>
        [JsonProperty(PropertyName = "subdn")]
        public string Subject { get; internal set; }
        /// <summary>
        /// 憑證指紋
        /// </summary>
        [JsonProperty(PropertyName = "certfinger")]
        public string CertFinger { get; internal set; }
        /// <summary>
        /// 憑證內容
        /// </summary>
        [JsonProperty(PropertyName = "certb64")]
        public string CertBase64 { get; internal set; }
    }
    /// <summary>
    /// Reply to SignPkcs1 and SignPkcs7, parsed by ParseSignPKCSResult. It carries the same
    /// certificate fields under the same keys as the selection reply, plus signature. The two
    /// classes share no base type, so a change to a shared wire key has to be made in both.
    /// </summary>
    internal class SecuComp_SignPKCSResult : ISecuComp_SignPKCSResult
    {
        /// <summary>
        /// 結果代碼(正常:000000)
        /// </summary>
        [JsonProperty(PropertyName = "errCode")]
        public string ErrCode { get; internal set; }
        /// <summary>
        /// 結果資訊(正常:訊息)
        /// </summary>
        [JsonProperty(PropertyName = "errMsg")]
        public string ErrMsg { get; internal set; }
        /// <summary>
        /// 簽章內容(Base64)
        /// </summary>
        [JsonProperty(PropertyName = "signature")]
        public string Signature { get; internal set; }
        /// <summary>
        /// 憑證序號
        /// </summary>
        [JsonProperty(PropertyName = "sn")]
        public string SerialNumber { get; internal set; }
        /// <summary>
        /// 憑證CN
        /// </summary>
        [JsonProperty(PropertyName = "cn")]
        public string CN { get; internal set; }
        /// <summary>
        /// 憑證狀態開始有效日
        /// </summary>
        [JsonProperty(PropertyName = "ntb")]
        public string NotBefore { get; internal set; }
        /// <summary>
        /// 憑證狀態結束有效日
        /// </summary>
        [JsonProperty(PropertyName = "nta")]
        public string NotAfter { get; internal set; }
        /// <summary>
        /// 憑證發行者
        /// </summary>
        [JsonProperty(PropertyName = "issdn")]
        public string Issuer { get; internal set; }
        /// <summary>
        /// 憑證主旨
        /// </summary>
        [JsonProperty(PropertyName = "subdn")]
        public string Subject { get; internal set; }
        /// <summary>
        /// 憑證指紋
        /// </summary>
        [JsonProperty(PropertyName = "certfinger")]
        public string CertFinger { get; internal set; }
        /// <summary>
        /// 憑證內容
        /// </summary>
        [JsonProperty(PropertyName = "certb64")]
        public string CertBase64 { get; internal set; }
    }
}
