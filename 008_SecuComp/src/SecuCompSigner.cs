/*
 * Wraps the native calls in per-operation methods bound to one organization. Each public method
 * builds a single S_CN filter from the certificate CN. Then, inside a process-wide lock, it calls
 * InitWeb with the stored org ID and name, followed by the native operation, and parses the JSON
 * reply into a model. The signing methods make two native calls in one locked block: signer
 * selection with the PIN, then the PKCS#1 or PKCS#7 sign.
 */
using System;
using System.Collections.Generic;

namespace SecuComp
{
    public class SecuCompSigner
    {
        #region Members
        /// <summary>
        /// Static, so every instance shares it and all native calls in the process run one at a
        /// time, whichever organization each signer holds.
        /// </summary>
        private static Object _SECUCOMP_LOCK = new Object();
        private string _orgId = "";
        private string _orgName = "";

        public string OrgID { get { return _orgId; } }
        public string OrgName { get { return _orgName; } }
        #endregion

        #region Constructor
        public SecuCompSigner(string orgId, string orgName)
        {
            this._orgId = orgId;
            this._orgName = orgName;
        }
        #endregion

        #region Methods
        //QueryCertState
        public Model.ISecuComp_QueryStateExResult QueryCertState(string id, string certCN)
        {
            var _filters = new Dictionary<ESecuCompFilterType, string>
            {
                {ESecuCompFilterType.S_CN, certCN}
            };

            var _fileter_str = SecuComp.BuildFilterString(_filters);

            lock (_SECUCOMP_LOCK)
            {
                // InitWeb runs on every call inside the lock, so each operation uses this
                // instance's organization even when other instances with different values ran just
                // before.
                SecuComp.InitWeb(this.OrgID, this.OrgName);
                return SecuComp.ParseQueryStateExResult(SecuComp.WebCAQueryState(id, _fileter_str));
            }
        }
        //SelectCert
        public Model.ISecuComp_SelectSignerExResult SelectCert(string certCN, string certPwd, int signerFlags = 12)
        {
            var _filters = new Dictionary<ESecuCompFilterType, string>
            {
                {
                    ESecuCompFilterType.S_CN,
                    certCN
                }
            };

            var _fileter_str = SecuComp.BuildFilterString(_filters);

            lock (_SECUCOMP_LOCK)
            {
                SecuComp.InitWeb(this.OrgID, this.OrgName);
                return SecuComp.ParseSelectSignerExResult(SecuComp.SelectSignerEx(_fileter_str, certPwd, "", signerFlags));
            }
        }
        //SignPKCS7
        public Model.ISecuComp_SignPKCSResult SignPKCS7(string certCN, string certPwd, string plainText, int signerFlags = 12)
        {
            var _filters = new Dictionary<ESecuCompFilterType, string>
            {
                {ESecuCompFilterType.S_CN, certCN}
            };

            var _fileter_str = SecuComp.BuildFilterString(_filters);

            lock (_SECUCOMP_LOCK)
            {
                SecuComp.InitWeb(this.OrgID, this.OrgName);

                // Selection and signing sit in the same locked block, so no other thread's native
                // call can run between them; the same signerFlags value goes to both calls.
                var _s = SecuComp.ParseSelectSignerExResult(SecuComp.SelectSignerEx(_fileter_str, certPwd, "", signerFlags));

                return SecuComp.ParseSignPKCSResult(SecuComp.SignPkcs7(plainText, signerFlags));
            }
        }
        //SignPKCS1
        public Model.ISecuComp_SignPKCSResult SignPKCS1(string certCN, string certPwd, string plainText, int signerFlags = 12)
        {
            var _filters = new Dictionary<ESecuCompFilterType, string>
            {
                {ESecuCompFilterType.S_CN, certCN}
            };

            var _fileter_str = SecuComp.BuildFilterString(_filters);

            lock (_SECUCOMP_LOCK)
            {
                SecuComp.InitWeb(this.OrgID, this.OrgName);

                var _s = SecuComp.ParseSelectSignerExResult(SecuComp.SelectSignerEx(_fileter_str, certPwd, "", signerFlags));

                return SecuComp.ParseSignPKCSResult(SecuComp.SignPkcs1(plainText, signerFlags));
            }
        }
        #endregion

    }
}
