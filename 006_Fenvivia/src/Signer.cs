/*
 * Picks a signing certificate from the current user's personal store and uses it to produce
 * Base64-encoded CMS (PKCS#7) signatures of text. LoadCert must succeed before signing: it stores
 * a CmsSigner that SignAndEncrypt, Sign, Certificate and IncludeOption all read. Failures do not
 * throw out of LoadCert or SignAndEncrypt; they return false or an empty string and leave a
 * message in LastErr.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Fenvivia
{
    public class Signer
    {
        private CmsSigner Signer_;
        private string LastErr_;
        /// <summary>
        /// Detached by default, so the encoded signature omits the message and a verifier must
        /// supply the original bytes itself.
        /// </summary>
        private bool IsDetachContent_ = true;
        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian; a verifier must rebuild the exact same bytes
        /// from the text.
        /// </summary>
        private System.Text.Encoding ClearTextEncoding_ = Encoding.Unicode;

        public Signer(params string[] subjectNames)
        {
            // With no names, no certificate is loaded and LoadCert must be called before signing.
            if (subjectNames.Length > 0)
                LoadCert(subjectNames);
        }
        /// <summary>
        /// Each subject name narrows the previous result, so every name must match. Within one
        /// name, '|' separates alternatives; the first alternative with any match is used. For
        /// names "A", "B|C": filter by A, then "B|C" as a whole, then B, then C.
        /// </summary>
        public virtual bool LoadCert(params string[] subjectNames)
        {
            X509Store store = new X509Store(
            StoreName.My,
            StoreLocation.CurrentUser);

            store.Open(OpenFlags.ReadOnly);
            try
            {
                X509Certificate2Collection certCol = store.Certificates;

                X509FindType findType = X509FindType.FindBySubjectName;

                bool Valid = false;
                foreach (string subjectName in subjectNames)
                {
                    if (certCol.Count <= 0 ) break;
                    string subject_name = subjectName.Trim();
                    // Valid is false, so Find does not filter by chain validity; the date check
                    // below does that part.
                    X509Certificate2Collection filterCol = certCol.Find(findType, subject_name, Valid);
                    if (filterCol.Count <= 0 )
                    {
                        string [] or_names = subject_name.Split(new char []{'|'});
                        if (or_names.Length > 1 )
                        {
                            foreach (string or_subject in or_names)
                            {
                                filterCol = certCol.Find(findType, or_subject.Trim(), Valid);
                                if (filterCol.Count > 0 ) break;
                            }
                        }
                    }
                    // If no alternative matched, this becomes empty and the next iteration stops
                    // the loop.
                    certCol = filterCol;
                }
                if (certCol.Count > 0)
                {
                    X509Certificate2 cert = null;
                    DateTime Now = DateTime.Now;
                    int k = certCol.Count;
                    // Scans from the end for the first certificate whose validity period includes
                    // now.
                    while (k > 0)
                    {
                        X509Certificate2 tmp = certCol[--k];
                        if (tmp.NotBefore <= Now &&
                            Now <= tmp.NotAfter)
                        {
                            cert = tmp;
                            break;
                        }
                    }
                    if (cert != null)
                    {
                        // Continues through the lower indexes, keeping the valid certificate with
                        // the latest NotBefore, which is the most recently issued.
                        while (k > 0)
                        {
                            X509Certificate2 tmp = certCol[--k];
                            if (tmp.NotBefore <= Now &&
                                Now <= tmp.NotAfter &&
                                cert.NotBefore < tmp.NotBefore)
                            {
                                cert = tmp;
                            }
                        }
                        Signer_ = new CmsSigner(cert);
                        Signer_.IncludeOption = X509IncludeOption.EndCertOnly;
                        Signer_.SignerIdentifierType = SubjectIdentifierType.IssuerAndSerialNumber;
                        return true;
                    }
                    // Matches existed but none is currently within its validity period.
                    LastErr_ = "憑證已過期";
                }
                else
                {
                    LastErr_ = "找不到有效憑證";
                }
            }
            catch (System.Exception ex)
            {
                LastErr_ = ex.Message;
            }
            finally
            {
                if (store != null)
                    store.Close();
            }
            return false;
        }
        public string LastErr
        {
            get { return LastErr_; }
        }
        public bool IsDetachContent
        {
            get { return IsDetachContent_; }
            set { IsDetachContent_ = value; }
        }
        /// <summary>
        /// Reads and writes the loaded CmsSigner, so LoadCert must have succeeded first.
        /// </summary>
        public X509IncludeOption IncludeOption
        {
            set { Signer_.IncludeOption = value; }
            get { return Signer_.IncludeOption; }
        }
        public System.Text.Encoding ClearTextEncoding
        {
            get { return ClearTextEncoding_; }
            set { ClearTextEncoding_ = value; }
        }

        /// <summary>
        /// Returns the Base64 of the encoded SignedCms. It returns an empty string both when no
        /// certificate is loaded and when signing fails, but only a failure sets LastErr.
        /// </summary>
        public string SignAndEncrypt(string clearText)
        {
            if (Signer_ == null) return String.Empty;

            string signedAndEncryptedTxt = null;
            try
            {
                byte[] messageBytes = ClearTextEncoding_.GetBytes(clearText);
                byte[] signedBytes = Sign(messageBytes);

                signedAndEncryptedTxt = Base64Encode(signedBytes);

            }
            catch (System.Exception ex)
            {
                LastErr_ = ex.Message;
                return String.Empty;
            }
            return signedAndEncryptedTxt;
        }

        public X509Certificate2 Certificate
        {
            get
            {
                if (Signer_ != null) return Signer_.Certificate;
                return null;
            }
        }

        protected virtual byte[] Sign(byte[] messageBytes)
        {
            ContentInfo contentInfo = new ContentInfo(messageBytes);
            // The second argument controls detachment: with true, the content is left out of the
            // encoded output.
            SignedCms signedCms = new SignedCms(contentInfo, IsDetachContent_);
            signedCms.ComputeSignature(this.Signer_);
            return signedCms.Encode();
        }

        private string Base64Encode(byte[] encoded)
        {
            return Convert.ToBase64String(encoded);
        }
    }
}
