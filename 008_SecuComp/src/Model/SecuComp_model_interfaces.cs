/*
 * Public read-only views of the reply models. They are the types returned by SecuComp's parse
 * methods and by SecuCompSigner, so callers can read every field while only this assembly's
 * classes set them.
 */
namespace SecuComp.Model
{
    public interface ISecuComp_QueryStateExResult
    {
        string ErrCode { get; }
        string ErrMsg { get; }
        string UserID { get; }
        bool IsCertExist { get; }
        bool IsReadyWebCA { get; }
        /// <summary>
        /// A string, not a bool, so callers receive the component's raw value and must compare it
        /// themselves.
        /// </summary>
        string IsCertMultiType { get; }
        string SuggestAction { get; }
    }
    public interface ISecuComp_SelectSignerExResult
    {
        string ErrCode { get; }
        string ErrMsg { get; }
        string SerialNumber { get; }
        string CN { get; }
        string NotBefore { get; }
        string NotAfter { get; }
        string Issuer { get; }
        string Subject { get; }
        string CertFinger { get; }
        string CertBase64 { get; }
    }
    public interface ISecuComp_SignPKCSResult
    {
        string ErrCode { get; }
        string ErrMsg { get; }
        string Signature { get; }
        string SerialNumber { get; }
        string CN { get; }
        string NotBefore { get; }
        string NotAfter { get; }
        string Issuer { get; }
        string Subject { get; }
        string CertFinger { get; }
        string CertBase64 { get; }
    }

}
