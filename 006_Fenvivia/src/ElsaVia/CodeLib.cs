using System;
using System.Text;

namespace ElsaVia
{
    public static class CodeLib
    {
        /// <summary>
        /// Base64 of the UTF-8 text XORed with the UTF-8 key, the key repeating over the text.
        /// </summary>
        public static string get_SCode(string key, string text)
        {
            byte[] c = XorEncrypt(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(text));
            return Convert.ToBase64String(c);
        }

        /// <summary>
        /// The inverse of get_SCode: XOR is its own inverse, so the same key gives the text back.
        /// </summary>
        public static string get_DCode(string key, string code)
        {
            byte[] c = XorEncrypt(Encoding.UTF8.GetBytes(key), Convert.FromBase64String(code));
            return Encoding.UTF8.GetString(c);
        }

        /// <summary>
        /// Each data byte is XORed with key[i % key.Length].
        /// </summary>
        public static byte[] XorEncrypt(byte[] key, byte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
                result[i] = (byte)(data[i] ^ key[i % key.Length]);
            return result;
        }

        /// <summary>
        /// Rijndael with the MD5 of the UTF-8 key as both key and IV: OEMtools' decrypt.
        /// </summary>
        public static byte[] decrypt(byte[] ciphertext, string key)
        {
            return Fenvivia.OEMtools.decrypt(ciphertext, key);
        }
    }
}
