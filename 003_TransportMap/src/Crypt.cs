/*
 * Encrypts strings with AES in ECB mode with PKCS7 padding under a fixed key held as hex text.
 * Encode turns text into UTF-8 bytes, encrypts them and writes the result as lowercase hex; Decode
 * reverses those steps. Both return null for null input. The async variants run the same work on
 * the thread pool. AppItemDatabase.Value decodes its string column through this class.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace TransportMap
{
    class Crypt
    {
        public static string Decode(string value)
        {
            if (value == null)
                return null;

            string result = null;
            
            using (var provider = new AesManaged())
            {
                // The key is parsed from hex on every call.
                provider.Key = HexToBytes(key);
                provider.Mode = CipherMode.ECB;
                provider.Padding = PaddingMode.PKCS7;

                using (var decryptionIntercepter = provider.CreateDecryptor())
                {
                    byte[] toDecrypt = HexToBytes(value);
                    // TransformFinalBlock throws a CryptographicException when the input is not
                    // valid ciphertext for this key and padding.
                    byte[] decripted = decryptionIntercepter.TransformFinalBlock(toDecrypt, 0, toDecrypt.Length);

                    result = Encoding.UTF8.GetString(decripted);
                }
            }

            return result;
        }

        public static async Task<string> DecodeAsync(string value)
        {
            return await Task.Run(() => { return Decode(value); });
        }

        public static byte[] HexToBytes(string hexString)
        {
            if (hexString == null)
                return null;
            // Two hex characters make one byte, and an odd trailing character is ignored, so "abc"
            // gives the single byte 0xab. int.Parse throws on non-hex characters.
            byte[] byteArray = new byte[hexString.Length / 2];
            for (int i = 0; i < byteArray.Length; i++)
            {
                int index = i * 2;
                int byteValue = int.Parse(hexString.Substring(index, 2), System.Globalization.NumberStyles.HexNumber);
                byteArray[i] = Convert.ToByte(byteValue);
            }
            return byteArray;
        }

        public static string Encode(string value)
        {
            if (value == null)
                return null;

            string result = null;

            using (var provider = new AesManaged())
            {
                provider.Key = HexToBytes(key);
                provider.Mode = CipherMode.ECB;
                provider.Padding = PaddingMode.PKCS7;

                using (var encryptionIntercepter = provider.CreateEncryptor())
                {
                    byte[] toEncrypt = Encoding.UTF8.GetBytes(value);
                    byte[] encrypted = encryptionIntercepter.TransformFinalBlock(toEncrypt, 0, toEncrypt.Length);

                    result = BytesToHex(encrypted);
                }
            }

            return result;
        }

        public static async Task<string> EncodeAsync(string value)
        {
            return await Task.Run(() => { return Encode(value); });
        }

        public static string BytesToHex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte byteValue in bytes)
            {
                // "x2" writes two lowercase digits per byte, e.g. 10 becomes "0a", which is the
                // form HexToBytes reads back.
                sb.AppendFormat("{0:x2}", byteValue);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Hex text that HexToBytes turns into the AES key bytes for both directions.
        /// </summary>
        private static string key = "447f613b5b3cfc8495233122df72b7f4";
    }
}
