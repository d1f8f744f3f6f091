/*
 * Encrypts and decrypts strings with AES in CBC mode, turning UTF-8 text into Base64 text and
 * back. A static constructor builds one shared cipher object with a key and IV that it derives
 * once. Each call then creates its own encryptor or decryptor from that object and disposes it
 * when the call ends. Both methods return an empty string for null or empty input and for any
 * failure, so callers cannot tell a failure apart from empty input.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace MinoLix
{
    /// <summary>
    /// AES Algorithm 클래스
    /// </summary>
    public static class AESEncrypter
    {
        /// <summary>
        /// The one cipher object whose mode, padding, key and IV every Encrypt and Decrypt call
        /// uses. The static constructor fills it before the first call.
        /// </summary>
        private static RijndaelManaged _rManaged;
        private static UTF8Encoding _utf8Encoder;

        static AESEncrypter()
        {
            _rManaged = new RijndaelManaged();
            _utf8Encoder = new UTF8Encoding();
            MD5 md5Hash = new MD5CryptoServiceProvider();

            // With a 128-bit block and PKCS7 padding, the output is always padded to the next
            // multiple of 16 bytes. A 5-byte input becomes 16 bytes, which is 24 Base64
            // characters. A 16-byte input becomes 32 bytes, because a full extra padding block is
            // added.
            _rManaged.KeySize = 256;
            _rManaged.BlockSize = 128;
            _rManaged.Mode = CipherMode.CBC;
            _rManaged.Padding = PaddingMode.PKCS7;

            // The key and the IV are each the 16-byte MD5 digest of a fixed UTF-8 string. The same
            // plaintext therefore always gives the same ciphertext, across calls and across runs.
            _rManaged.Key = md5Hash.ComputeHash(_utf8Encoder.GetBytes("<ENCRYPTION_KEY>"));
            _rManaged.IV = md5Hash.ComputeHash(_utf8Encoder.GetBytes("<ENCRYPTION_IV>"));
        }

        /// <summary>
        /// 문자열을 AES 암호화 알고리즘으로 암호화 한다.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Encrypt(string val)
        {
            string strRet = string.Empty;
            /// convert the clear text to bytes.
            byte[] bbTrn = null;

            /// AESEncrypter.
            using ICryptoTransform useEnCryptor = _rManaged.CreateEncryptor();

            try
            {
                // Null or empty input skips the cipher and yields an empty string.
                if (!string.IsNullOrEmpty(val))
                {
                    bbTrn = _utf8Encoder.GetBytes(val);
                    // Text is encoded as UTF-8, encrypted in one TransformFinalBlock call, and
                    // Base64-encoded so the result can be stored as a string.
                    strRet = Convert.ToBase64String(useEnCryptor.TransformFinalBlock(bbTrn, 0, bbTrn.Length));
                }
                else
                {
                    strRet = string.Empty;
                }
            }
            catch
            {
                // Any exception from encoding or encryption is swallowed and reported only as an
                // empty result.
                strRet = string.Empty;
            }
            
            return strRet;
        }

        /// <summary>
        /// 문자열을 AES 알고리즘으로 복호화 한다.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Decrypt(string val)
        {
            string strRet = string.Empty;
            byte[] bbRet = null;
            byte[] bbEncT = null;

            /// AESEncrypter.
            using ICryptoTransform useDeCryptor = _rManaged.CreateDecryptor();

            try
            {
                if (!string.IsNullOrEmpty(val))
                {
                    // Input that is not valid Base64, has the wrong length, or has bad padding
                    // throws here or in the next call. The catch below turns that into an empty
                    // string.
                    bbEncT = Convert.FromBase64String(val);
                    bbRet = useDeCryptor.TransformFinalBlock(bbEncT, 0, bbEncT.Length);
                    strRet = _utf8Encoder.GetString(bbRet);
                }
                else
                {
                    strRet = string.Empty;
                }
            }
            catch
            {
                strRet = string.Empty;
            }
            
            return strRet;
        }

    } // end class
}
