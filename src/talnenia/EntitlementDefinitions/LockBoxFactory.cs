using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace talnenia.EntitlementDefinitions
{
    /// <summary>
    /// Symmetric encryption of a text under a key: AES-256 with a key derived from the key text,
    /// a fresh IV in front of the cipher text, all as Base64.
    /// </summary>
    public class LockBoxFactory
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("talnenia.LockBox");

        public static string EncryptStringToString(string plain, string key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plain ?? string.Empty);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        private static byte[] DeriveKey(string key)
        {
            using (var derive = new Rfc2898DeriveBytes(key ?? string.Empty, Salt, 10000))
            {
                return derive.GetBytes(32);
            }
        }
    }

    /// <summary>
    /// The encoding of the licence, redirect and toaster service payloads: UTF-8 text as Base64.
    /// </summary>
    public static class LockBoxFactoryV3
    {
        public static string EncodeString(string plain)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plain ?? string.Empty));
        }

        public static string DecodeString(string encoded)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encoded.Trim()));
        }
    }
}
