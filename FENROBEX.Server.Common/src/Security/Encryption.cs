/*
 * Static helpers that turn strings into Base64 ciphertext and back, using two schemes. The RSA
 * pair shares one RSACryptoServiceProvider bound to a named key container in the machine key
 * store. The static constructor creates it, and each RSA call retries creation if it is still
 * missing. The DES pair builds its key from a constant string and uses a fixed IV, so the same
 * plaintext always gives the same ciphertext. Every method returns an empty string for null or
 * empty input.
 */
using System.Security.Cryptography;


namespace FENROBEX.Server.Common.Security
{
    public static class Encryption
    {
        private const string RSA_PUBLIC_KEY =   "<RSA_PUBLIC_KEY_PLACEHOLDER>";

        private const string RSA_PRIVATE_KEY = "<RSA_PRIVATE_KEY_PLACEHOLDER>";

        /// <summary>
        /// The UTF-8 bytes of this string become the DES key, and DES needs exactly 8 key bytes, so
        /// the string must encode to exactly 8 bytes.
        /// </summary>
        private const string DES_ENCRYPT_KEY = "CHANGEME";
        private static RSACryptoServiceProvider _CryptoProvider = null;
        private static FENROBEX.Logger.SolsaVelLog _Log = FENROBEX.Logger.SolsaVelLog.GetDummyLogInstance();


        /// <summary>
        /// Runs once, before first use. A creation failure is logged rather than thrown, which
        /// leaves _CryptoProvider null.
        /// </summary>
        static Encryption()
        {
            InitEncryption();
        }

        private static void InitEncryption()
        {
            try
            {
                CreateCryptoProvider();
            }
            catch (global::System.Security.Cryptography.CryptographicException ex)
            {
                _Log.Report(FENROBEX.Logger.LogType.Error, "Failed to create CryptoProvider.", FENROBEX.Logger.SolsaVelLog.TagList(FENROBEX.Logger.LogTag.Security), ex);
            }
        }

        private static void CreateCryptoProvider()
        {
            // Create the CspParameters object and set the key container name used to store the RSA key pair.
            CspParameters cspParams = new CspParameters(1);
            // If the named container does not exist yet, the provider generates a new key pair and
            // stores it there. Ciphertext can therefore only be decrypted on a machine whose
            // container holds the same pair.
            cspParams.KeyContainerName = "RSAContainer";

            // Create a new instance of RSACryptoServiceProvider that accesses the key container in the machine key store.
            cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
            cspParams.ProviderName = "Microsoft Strong Cryptographic Provider";
            // Only CryptographicException from this constructor is caught by InitEncryption; other
            // exceptions propagate out of the static constructor.
            _CryptoProvider = new RSACryptoServiceProvider(cspParams);
        }

        /// <summary>
        /// Exports the current key pair as XML: the full pair, with private parameters, to one file
        /// and only the public parameters to another.
        /// </summary>
        static void ___AssignNewRSAKey()
        {

            if (_CryptoProvider == null) throw new System.ArgumentNullException("The RSA Provider is null.");
            // Save the public key created by the RSA to a file. Caution, persisting the key to a file is a security risk.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(@"d:\temp\privatekey.xml");
            string privateKey = _CryptoProvider.ToXmlString(true);
            sw.Write(privateKey);
            sw.Close();
            sw = new System.IO.StreamWriter(@"d:\temp\publickey.xml");
            string publicKey = _CryptoProvider.ToXmlString(false);
            sw.Write(publicKey);
            sw.Close();



        }

        #region RSA

        public static string EncryptDataWithRSA(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;

            // Retries creating the provider when the static constructor could not.
            if (_CryptoProvider == null) InitEncryption();
            // Convert the plainText string into a byte array.
            string cipherText = string.Empty;
            try
            {
                byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

                // Passing false selects PKCS#1 v1.5 padding, which must match the decrypt call.
                // Plaintext longer than the key size in bytes minus 11 raises
                // CryptographicException. That is logged, and an empty string is returned.
                byte[] cipherTextBytes = _CryptoProvider.Encrypt(plainTextBytes, false);
                cipherText = System.Convert.ToBase64String(cipherTextBytes, System.Base64FormattingOptions.None);
            }
            catch (CryptographicException ex)
            {
                // After a logged failure the method returns an empty string, the same result as
                // for empty input.
                _Log.Report(FENROBEX.Logger.LogType.Error, "Failed to encrypt password.", ex);
            }
            return cipherText;
        }

        public static string DecryptDataWithRSA(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return string.Empty;

            if (_CryptoProvider == null) InitEncryption();
            // Convert the cipherText string into a byte array.
            byte[] cipherTextBytes = System.Convert.FromBase64String(cipherText);

            // Needs the private key in the container. Bad Base64 or a failed decryption raises an
            // exception to the caller, because this method has no handler.
            byte[] plainTextBytes = _CryptoProvider.Decrypt(cipherTextBytes, false);
            return System.Text.Encoding.UTF8.GetString(plainTextBytes);
        }

        #endregion

       #region DES

        /// <summary>
        /// Encrypts the passed text using the DES cryptographic algorithm with the DES_ENCRYPT_KEY key
        /// </summary>
        /// <param name="plainText">Text to be encrypted</param>
        /// <returns>Encrypted Text</returns>
        public static string EncryptDataWithDES(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;

            byte[] key = new byte[20];
            // This IV must stay identical to the one in DecryptDataWithDES, or decryption fails.
            byte[] iv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            try
            {
                key = System.Text.Encoding.UTF8.GetBytes(DES_ENCRYPT_KEY);
                System.Security.Cryptography.DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                byte[] plaintextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                // With the default CBC mode and PKCS7 padding, the output is rounded up to the
                // next multiple of 8 bytes. For example, 5 bytes of input give 8, and 8 bytes give
                // 16.
                System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(ms, DES.CreateEncryptor(key, iv), System.Security.Cryptography.CryptoStreamMode.Write);
                cryptoStream.Write(plaintextBytes, 0, plaintextBytes.Length);
                // Writes the final padded block; without it the stream would miss the last block.
                cryptoStream.FlushFinalBlock();

                return System.Convert.ToBase64String(ms.ToArray(), 0, (int)ms.Length, System.Base64FormattingOptions.None);
            }
            catch (global::System.Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Decrypts the specified encryptoin using the DES cryptographic algorithm
        /// </summary>
        /// <param name="encryption">text to be decrypted</param>
        /// <returns>Decrypted text</returns>
        public static string DecryptDataWithDES(string encryption)
        {
            if (string.IsNullOrEmpty(encryption))
                return string.Empty;

            byte[] key = new byte[20];
            byte[] iv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            try
            {
                key = System.Text.Encoding.UTF8.GetBytes(DES_ENCRYPT_KEY);
                System.Security.Cryptography.DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
                // Invalid Base64 raises FormatException here. A wrong key or damaged data usually
                // fails the padding check at FlushFinalBlock with CryptographicException.
                byte[] plaintextBytes = System.Convert.FromBase64String(encryption);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(ms, DES.CreateDecryptor(key, iv), System.Security.Cryptography.CryptoStreamMode.Write);
                cryptoStream.Write(plaintextBytes, 0, plaintextBytes.Length);
                cryptoStream.FlushFinalBlock();
                return System.Text.UTF8Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (global::System.Exception ex)
            {
                throw ex;
            }
        }
  #endregion
    }
}
