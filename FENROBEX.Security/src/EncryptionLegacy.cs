/*
 * Wraps two legacy string ciphers, RSA through a machine-level key container and DES with a fixed
 * key and IV, and returns Base64 text from encryption. The static constructor creates the RSA
 * provider once and stores it in the shared static field that both RSA methods use. Those methods
 * re-create it if the field is null. The DES pair builds a fresh provider on each call and needs
 * no setup. Every public method returns an empty string for null or empty input instead of running
 * a cipher.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FENROBEX.Security {
    /// <summary>
    /// EncryptionLegacy
    /// </summary>
    public static class EncryptionLegacy {
        private const string RSA_PUBLIC_KEY = @"<RSAKeyValue><Modulus>xBDm+TQut3gb9DBOWxYG7+ZXqPanI2lNSno2DxtYIZA5YPQp7PvvS1iefzcIjem4UgQh7T9eRd2pVnNaPgp15i2Dj7XpmT4ShnyQuLknphNEynU7wGzvwxFn2F28/0WGUV+I+1M04Xe3sTF+BK6Vog4ahSRfKI4E3XZw/x9qaSs=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private const string RSA_PRIVATE_KEY = @"RSA_PRIVATE_KEY_PLACEHOLDER";

        /// <summary>
        /// DES takes an 8-byte key, so the UTF-8 encoding of this string must be exactly 8 bytes,
        /// or CreateEncryptor and CreateDecryptor throw.
        /// </summary>
        private const string DES_ENCRYPT_KEY = "CHANGEME";

        private static RSACryptoServiceProvider _CryptoProvider;

        /// <summary>
        /// If provider creation fails here, the exception escapes the static constructor. Every
        /// later use of the type then throws TypeInitializationException instead of retrying.
        /// </summary>
        static EncryptionLegacy() {
            _CryptoProvider = null;
            InitEncryption();
        }

        private static void InitEncryption() {
            try {
                CreateCryptoProvider();
            }
            catch (CryptographicException e) {
                throw new Exception("Failed to create CryptoProvider.", e);
            }
        }

        private static void CreateCryptoProvider() {
            // The key pair is kept in the machine-level container with this name, so any process
            // on the same machine that opens it gets the same pair. Ciphertext made on one machine
            // only decrypts where that container holds the same key.
            CspParameters persistParams = new CspParameters(1);
            persistParams.KeyContainerName = "RSAContainer";
            persistParams.Flags = CspProviderFlags.UseMachineKeyStore;
            persistParams.ProviderName = "Microsoft Strong Cryptographic Provider";

            _CryptoProvider = new RSACryptoServiceProvider(persistParams);
        }

        /// <summary>
        /// 密码(明文）
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string EncryptDataWithRSA(string plainText) {
            if (string.IsNullOrEmpty(plainText)) {
                return string.Empty;
            }
            if (_CryptoProvider == null) {
                InitEncryption();
            }
            string cipherText = string.Empty;
            try {
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(plainText);
                // Passing false selects PKCS#1 v1.5 padding, which limits input to the key size in
                // bytes minus 11. With a 1024-bit key that is 128 − 11 = 117 UTF-8 bytes; longer
                // input throws and is wrapped here.
                cipherText = Convert.ToBase64String(_CryptoProvider.Encrypt(toEncryptArray, false));
            }
            catch (CryptographicException e) {
                throw new Exception("Failed to encrypt password.", e);
            }

            return cipherText;
        }

        /// <summary>
        /// 加密密文（密文）
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        public static string DecryptDataWithRSA(string cipherText) {
            if (string.IsNullOrEmpty(cipherText)) {
                return string.Empty;
            }
            if (_CryptoProvider == null) {
                InitEncryption();
            }
            byte[] toDecryptArray = Convert.FromBase64String(cipherText);
            // Uses the same false padding flag as encryption. There is no catch here, so a bad key
            // or corrupted input surfaces as a raw CryptographicException, and invalid Base64 as a
            // FormatException.
            byte[] aftDecryptArray = _CryptoProvider.Decrypt(toDecryptArray, false);

            return Encoding.UTF8.GetString(aftDecryptArray);
        }

        /// <summary>
        /// 加密字符串
        /// 注意:密钥必须为8位。
        /// </summary>
        /// <param name="plainText">字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string EncryptDataWithDES(string plainText) {
            if (string.IsNullOrEmpty(plainText)) {
                return string.Empty;
            }
            byte[] keyArray = new byte[20];
            // These IV bytes and the key must match those in DecryptDataWithDES byte for byte, or
            // decryption fails or returns different text.
            byte[] ivArray = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            try {
                keyArray = Encoding.UTF8.GetBytes(DES_ENCRYPT_KEY);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputArray = Encoding.UTF8.GetBytes(plainText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(keyArray, ivArray)
                                                                   , CryptoStreamMode.Write);
                cs.Write(inputArray, 0, inputArray.Length);
                // Writes the final PKCS7-padded block, without which the last partial block never
                // reaches the stream. For example, 5 input bytes pad to 8, giving 12 Base64
                // characters, and 13 bytes pad to 16, giving 24.
                cs.FlushFinalBlock();

                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="encryption">加密字符串</param>
        /// <returns>解密后字符串</returns>
        public static string DecryptDataWithDES(string encryption) {
            if (string.IsNullOrEmpty(encryption)) {
                return string.Empty;
            }
            byte[] keyArray = new byte[20];
            byte[] ivArray = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            try {
                keyArray = Encoding.UTF8.GetBytes(DES_ENCRYPT_KEY);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputArray = Convert.FromBase64String(encryption);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(keyArray, ivArray)
                                                                    , CryptoStreamMode.Write);
                cs.Write(inputArray, 0, inputArray.Length);
                // Flushing removes the padding. A wrong key or truncated input makes this line
                // throw CryptographicException.
                cs.FlushFinalBlock();

                return Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception ex) {
                throw ex;
            }
        }
    }
}
