/*
 * Encrypts and decrypts strings with the Windows data protection API at machine scope, so the text
 * can be decrypted on the same machine but not on another. Plain text is handled as UTF-16 bytes
 * and the ciphertext as Base64.
 */
using log4net;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    public static class DataProtection
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(DataProtection));

        public static string EncryptString(string input)
        {
            try
            {
                return Convert.ToBase64String(
                ProtectedData.Protect(
                    Encoding.Unicode.GetBytes(input),
                    null,
                    DataProtectionScope.LocalMachine));
            }
            catch (System.Exception e)
            {
                _debugLog.Error(string.Format("Failed to Encrypt password exception: {0}, Stacktrace:{1}", e.Message, e.StackTrace));
                return string.Empty;
            }
        }


        /// <summary>
        /// Invalid Base64, or data protected on another machine, is logged and yields an empty
        /// string, which is the same result as decrypting empty text.
        /// </summary>
        public static string DecryptString(string encryptedData)
        {
            try
            {
                byte[] decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    null,
                    DataProtectionScope.LocalMachine);

                return Encoding.Unicode.GetString(decryptedData);
            }
            catch (System.Exception e)
            {
                _debugLog.Error(string.Format("Failed to Decrypt password exception: {0}, Stacktrace:{1}", e.Message, e.StackTrace));
                return string.Empty;
            }
        }
    }
}
