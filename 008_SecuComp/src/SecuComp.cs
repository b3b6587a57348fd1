/*
 * Declares P/Invoke entry points into the native component, plus helpers around them.
 * BuildFilterString assembles the filter text passed to WebCAQueryState and SelectSignerEx, and
 * the Parse methods turn the JSON strings those calls return into the model types. SecuCompSigner
 * calls InitWeb before each of those calls.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SecuComp
{
    public class SecuComp
    {
        /// <summary>
        /// Loaded by name on the first call to any of the externs; as a 64-bit build it can only be
        /// loaded into a 64-bit process.
        /// </summary>
        public const string SECUCOMP_DLL = "SecuComp_x64.dll";

        /// <summary>
        /// Arguments and the return value are marshaled as BSTRs; the interop layer converts the
        /// returned BSTR into a managed string and frees the native one.
        /// </summary>
        [DllImport(SECUCOMP_DLL, EntryPoint = "WebCAQueryState", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string WebCAQueryState([MarshalAs(UnmanagedType.BStr)]string id, [MarshalAs(UnmanagedType.BStr)]string filter);

        [DllImport(SECUCOMP_DLL, EntryPoint = "WebCAInvoke", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string WebCAInvoke(int width, int height, [MarshalAs(UnmanagedType.BStr)]string webcaURL);

        [DllImport(SECUCOMP_DLL, EntryPoint = "initWeb", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern void InitWeb([MarshalAs(UnmanagedType.BStr)]string orgId, [MarshalAs(UnmanagedType.BStr)]string orgName);

        [DllImport(SECUCOMP_DLL, EntryPoint = "selectSignerEx", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string SelectSignerEx([MarshalAs(UnmanagedType.BStr)]string signerFilter, [MarshalAs(UnmanagedType.BStr)]string userPIN, [MarshalAs(UnmanagedType.BStr)]string compareDate, int signerFlags);

        [DllImport(SECUCOMP_DLL, EntryPoint = "signPkcs1", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string SignPkcs1([MarshalAs(UnmanagedType.BStr)]string plaintext, int signFlags);

        [DllImport(SECUCOMP_DLL, EntryPoint = "signPkcs7", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string SignPkcs7([MarshalAs(UnmanagedType.BStr)]string plaintext, int signFlags);

        /// <summary>
        /// Each dictionary becomes one group of Key=Value pairs, joined by commas in the
        /// dictionary's enumeration order, with the enum member name as key and the value inserted
        /// unescaped; groups are separated and wrapped by "//". Example: ({S_CN:"A", S_O:"B"},
        /// {I_CN:"C"}) gives "//S_CN=A,S_O=B//I_CN=C//". With no dictionaries the result is "",
        /// while one empty dictionary gives "////".
        /// </summary>
        public static string BuildFilterString(params IDictionary<ESecuCompFilterType, string>[] multi_filter)
        {
            string cfilter = "";

            string _delimiter_n;

            foreach (var single_filter in multi_filter)
            {
                _delimiter_n = "";
                foreach (var filter in single_filter)
                {
                    cfilter += string.Format("{0}{1}={2}", _delimiter_n, filter.Key, filter.Value);
                    _delimiter_n = ",";
                }
                cfilter += "//";
            }

            return !string.IsNullOrEmpty(cfilter) ? "//" + cfilter : "";
        }

        /// <summary>
        /// These parse methods throw on malformed JSON, throw ArgumentNullException on a null
        /// reply and return null on an empty reply. Fields missing from the reply keep their
        /// defaults.
        /// </summary>
        public static Model.ISecuComp_QueryStateExResult ParseQueryStateExResult(string result)
        {
            // These three calls differ only in the target type; the signing reply type is shared
            // by the PKCS#1 and PKCS#7 calls.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Model.SecuComp_QueryStateExResult>(result);
        }
        public static Model.ISecuComp_SelectSignerExResult ParseSelectSignerExResult(string result)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Model.SecuComp_SelectSignerExResult>(result);
        }
        public static Model.ISecuComp_SignPKCSResult ParseSignPKCSResult(string result)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Model.SecuComp_SignPKCSResult>(result);
        }
    }
}
