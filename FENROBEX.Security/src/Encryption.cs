using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CryptSharp;

namespace FENROBEX.Security
{
    public class Encryption
    {
        #region Members and Properties

        private static readonly string TRIPLE_DES_ENCRYPT_KEY = "TRIPLE_DES_KEY_PLACEHOLDER";
        private static readonly int SHA256_HASH_SIZE_IN_BYTES = 32; // For hash only

        #endregion Members and Properties

        #region Public Methods

        /// <summary>
        /// Encrypts the value as a string using FENROBEX encryption classes.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string EncryptWithTripleDES(string value)
        {
            return Encrypt<TripleDESCryptoServiceProvider>(value, TRIPLE_DES_ENCRYPT_KEY, TRIPLE_DES_SALT);
        }

        /// <summary>
        /// Decrypts the value as a string using FENROBEX decryption classes.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string DecryptWithTripleDES(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception("Value to decrypt is missing");
            }

            return Decrypt<TripleDESCryptoServiceProvider>(
                         value,
                         TRIPLE_DES_ENCRYPT_KEY,
                         TRIPLE_DES_SALT);
        }

        private static readonly string TRIPLE_DES_SALT = "username";

        private static readonly string OPEN_SSL_PASSWORD = "example";

        /// <summary>
        /// Encrypts a clear string value using function OpenSSLEncryptStringToBytesAes and base64 encodes the output
        /// </summary>
        /// <param name="value">Clear string</param>
        /// <returns>Base64 encoded encrypted string</returns>
        public static string EncryptWithOpenSSLAES(string value)
        {
            // Generate the salt
            byte[] _salt;
            new RNGCryptoServiceProvider().GetNonZeroBytes(_salt = new byte[8]);

            // Convert password to bytes
            byte[] _key, _iv;

            OpenSSLDeriveKeyAndIV(OPEN_SSL_PASSWORD, _salt, out _key, out _iv);

            // Encrypts the data using the salt
            byte[] _encrypted = OpenSSLEncryptStringToBytesAes(value, _key, _iv);

            // Generate the preambule with the Salt header and the complete salt
            byte[] _magicSalted = new byte[_salt.Length + _encrypted.Length + 8];
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("Salted__"), 0, _magicSalted, 0, 8);
            Buffer.BlockCopy(_salt, 0, _magicSalted, 8, _salt.Length);
            Buffer.BlockCopy(_encrypted, 0, _magicSalted, _salt.Length + 8, _encrypted.Length);

            return Convert.ToBase64String(_magicSalted);
        }

        /// <summary>
        /// Decrypts the value as a string using FENROBEX decryption classes.
        /// </summary>
        /// <param name="value">Base64 encoded encrypted string</param>
        /// <returns>Clear string</returns>
        public static string DecryptWithOpenSSLAES(string value)
        {
            // Decode the value to encrypted
            byte[] _encryptedArray = Convert.FromBase64String(value);

            // Extract the salt
            byte[] _salt = new byte[8];
            // The first 8 bytes are the "Salted__" preamble so the salt is present from index 8 to 16
            byte[] _encryptedWithoutPreambuleAndSalt = new byte[_encryptedArray.Length - _salt.Length - 8];

            Buffer.BlockCopy(_encryptedArray, 8, _salt, 0, _salt.Length);
            Buffer.BlockCopy(_encryptedArray, _salt.Length + 8, _encryptedWithoutPreambuleAndSalt, 0, _encryptedWithoutPreambuleAndSalt.Length);

            // Decryption part
            byte[] _key, _iv;
            OpenSSLDeriveKeyAndIV(OPEN_SSL_PASSWORD, _salt, out _key, out _iv);

            return OpenSSLDecryptStringFromBytesAes(_encryptedWithoutPreambuleAndSalt, _key, _iv);
        }

        #endregion Public Methods

        #region Private Methods

        private static string Encrypt<T>(
          string value,
          string password,
          string salt)
          where T : SymmetricAlgorithm, new()
        {
            DeriveBytes _rgb =
              new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));

            SymmetricAlgorithm _symmetricalgorithm = new T();
            byte[] _key = _rgb.GetBytes(_symmetricalgorithm.KeySize >> 3);
            byte[] _iv = _rgb.GetBytes(_symmetricalgorithm.BlockSize >> 3);

            ICryptoTransform _encryptortransform =
              _symmetricalgorithm.CreateEncryptor(_key, _iv);
            using (
              MemoryStream _buffer = new MemoryStream())
            {
                using (
                  CryptoStream _stream =
                    new CryptoStream(_buffer, _encryptortransform, CryptoStreamMode.Write))
                {
                    using (
                      StreamWriter _writer =
                        new StreamWriter(_stream, Encoding.Unicode))
                    {
                        _writer.Write(value);
                    }
                }
                return Convert.ToBase64String(_buffer.ToArray());
            }
        }

        private static string Decrypt<T>(
          string text,
          string password,
          string salt)
          where T : SymmetricAlgorithm, new()
        {
            DeriveBytes _rgb =
              new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));

            SymmetricAlgorithm _symmetricalgorithm = new T();
            byte[] _key = _rgb.GetBytes(_symmetricalgorithm.KeySize >> 3);
            byte[] _iv = _rgb.GetBytes(_symmetricalgorithm.BlockSize >> 3);

            try
            {
                ICryptoTransform _decryptortransform =
                  _symmetricalgorithm.CreateDecryptor(_key, _iv);
                using (
                  MemoryStream _buffer =
                    new MemoryStream(Convert.FromBase64String(text)))
                using (
                  CryptoStream _stream =
                    new CryptoStream(_buffer, _decryptortransform, CryptoStreamMode.Read))
                using (
                  StreamReader _reader =
                    new StreamReader(_stream, Encoding.Unicode))
                {
                    return _reader.ReadToEnd();
                }
            }
            catch
            {
                _symmetricalgorithm.Padding = PaddingMode.Zeros;

                // Second try necessary to support the crypted version using zeros of the existing version with pkcs7 padding which failed
                ICryptoTransform _decryptortransform =
                  _symmetricalgorithm.CreateDecryptor(_key, _iv);
                using (
                  MemoryStream _buffer =
                    new MemoryStream(Convert.FromBase64String(text)))
                using (
                  CryptoStream _stream =
                    new CryptoStream(_buffer, _decryptortransform, CryptoStreamMode.Read))
                using (
                  StreamReader _reader =
                     new StreamReader(_stream, Encoding.ASCII)) // We need to read in ascii instead of unicode because in zeros mode we will read too far.
                {
                    return CutString(_reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// This derive key and IV function is a replica of OpenSSL EVP_BytesToKey. Copied and improved from https://stackoverflow.com/questions/415468/anybody-know-how-to-apply-openssl-and-rijndael-for-encryption-and-decryption.
        /// </summary>
        private static void OpenSSLDeriveKeyAndIV(string passphrase, byte[] salt, out byte[] key, out byte[] iv)
        {
            List<byte> concatenatedHashes = new List<byte>(48);

            byte[] password = Encoding.UTF8.GetBytes(passphrase);
            byte[] currentHash = new byte[0];
            MD5 md5 = MD5.Create();
            bool enoughBytesForKey = false;
            // See http://www.openssl.org/docs/crypto/EVP_BytesToKey.html#KEY_DERIVATION_ALGORITHM
            while (!enoughBytesForKey)
            {
                // This is NOT using a PRF
                byte[] preHash = new byte[currentHash.Length + password.Length + salt.Length];

                Buffer.BlockCopy(currentHash, 0, preHash, 0, currentHash.Length);
                Buffer.BlockCopy(password, 0, preHash, currentHash.Length, password.Length);
                Buffer.BlockCopy(salt, 0, preHash, currentHash.Length + password.Length, salt.Length);

                currentHash = md5.ComputeHash(preHash);
                concatenatedHashes.AddRange(currentHash);

                if (concatenatedHashes.Count >= 48)
                    enoughBytesForKey = true;
            }

            key = new byte[32];
            iv = new byte[16];
            concatenatedHashes.CopyTo(0, key, 0, 32);
            concatenatedHashes.CopyTo(32, iv, 0, 16);
            md5.Clear();
            md5 = null;
        }

        /// <summary>
        /// This function is replica of OpenSSL AES_128_CBC, AES_192_CBC and AES_256_CBC to decrypt a string. Copied from https://msdn.microsoft.com/en-us/library/system.security.cryptography.aes(v=vs.110).aspx
        /// </summary>
        private static string OpenSSLDecryptStringFromBytesAes(byte[] cipherText, byte[] key, byte[] iv)
        {
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            string plaintext = null;

            // Create an RijndaelManaged object with the specified key and IV
            using (RijndaelManaged rijAlg = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                KeySize = 256,
                BlockSize = 128, // AES use a 128 bits block size https://en.wikipedia.org/wiki/Advanced_Encryption_Standard
                Key = key,
                IV = iv
            })
            {
                // Create a decrytor to perform the stream transform.
                ICryptoTransform cryptoTransform = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, cryptoTransform, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();

                            srDecrypt.Close();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// This function is replica of OpenSSL AES_128_CBC, AES_192_CBC and AES_256_CBC to encrypt a string. Copied from https://msdn.microsoft.com/en-us/library/system.security.cryptography.aes(v=vs.110).aspx
        /// </summary>
        private static byte[] OpenSSLEncryptStringToBytesAes(string plainText, byte[] key, byte[] iv)
        {
            byte[] encrypted;

            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (iv == null || iv.Length == 0)
                throw new ArgumentNullException("iv");

            // Create an RijndaelManaged object with the specified key and IV
            using (RijndaelManaged rijAlg = new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                KeySize = 256,
                BlockSize = 128, // AES use a 128 bits block size https://en.wikipedia.org/wiki/Advanced_Encryption_Standard
                Key = key,
                IV = iv
            })
            {
                // Create an encryptor to perform the stream transform.
                ICryptoTransform cryptoTransform = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, cryptoTransform, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                            swEncrypt.Flush();
                            swEncrypt.Close();
                        }

                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        private static string CutString(string textToCut)
        {
            int _index = textToCut.IndexOf(char.ConvertFromUtf32(0));

            if (_index > 0)
            {
                textToCut = textToCut.Substring(0, _index);
            }

            return textToCut;
        }

        #endregion Private Methods

        #region New FENROBEX ENCRYPTION

        /// <summary>
        /// Generate salt and generate key based on the salt.
        /// </summary>
        /// <param name="password">The password</param>
        /// <returns></returns>
        public static void GenerateKeyAndSalt(string password, out string key, out string salt)
        {
            salt = Crypter.Blowfish.GenerateSalt(10); // Don't use a cost below 10: http://security.stackexchange.com/questions/17207/recommended-of-rounds-for-bcrypt
            key = Crypter.Blowfish.Crypt(password, salt);
        }

        /// <summary>
        /// Generate a key given a salt (replicate an existing password).
        /// </summary>
        /// <param name="password">The password</param>
        /// <param name="salt">The salt</param>
        /// <returns></returns>
        public static string GenerateKey(string password, string salt)
        {
            return Crypter.Blowfish.Crypt(password, salt);
        }

        /// <summary>
        /// Encrypts a clear static value using TripleDES with key as key and save its result as a string.
        /// </summary>
        /// <param name="key">The key used to encrypt the static value</param>
        /// <returns>Encrypted string</returns>
        public static string EncryptConstWithTripleDESWithKey(string key)
        {
            return Encrypt<TripleDESCryptoServiceProvider>(TRIPLE_DES_ENCRYPT_KEY, key, Encryption.TRIPLE_DES_SALT);
        }

        /// <summary>
        /// Generate a secure hash using SHA256 with a new random salt
        /// </summary>
        /// <param name="plainText">Text to be hashed</param>
        /// <returns>Hashed string</returns>
        public static string ComputeSHA256Hash(string plainText)
        {
            byte[] randomSalt = new byte[16];
            new RNGCryptoServiceProvider().GetBytes(randomSalt);
            return ComputeSHA256Hash(plainText, Convert.ToBase64String(randomSalt));
        }

        /// <summary>
        /// Generate a secure hash using SHA256
        /// </summary>
        /// <param name="plainText">Text to be hashed</param>
        /// <param name="salt">Salt to be added (according to the design documentation, the username).</param>
        /// <returns>Hashed string</returns>
        public static string ComputeSHA256Hash(string plainText, string salt)
        {
            if (plainText == null)
            {
                throw new ArgumentNullException("plainText");
            }
            if (salt == null)
            {
                throw new ArgumentNullException("salt");
            }

            // Convert plain text into a byte array.
            byte[] saltAsByteArray = Encoding.Unicode.GetBytes(salt);
            byte[] plainTextAsByteArray = Encoding.Unicode.GetBytes(plainText);
            byte[] plainTextWithSaltAsByteArray = new byte[plainTextAsByteArray.Length + saltAsByteArray.Length];
            for (int i = 0; i < plainTextAsByteArray.Length; i++)
            {
                plainTextWithSaltAsByteArray[i] = plainTextAsByteArray[i];
            }
            for (int i = 0; i < saltAsByteArray.Length; i++)
            {
                plainTextWithSaltAsByteArray[plainTextAsByteArray.Length + i] = saltAsByteArray[i];
            }

            // compute plain text + salt hash
            byte[] hashAsByteArray = new SHA256Managed().ComputeHash(plainTextWithSaltAsByteArray);
            byte[] hashWithSaltAsByteArray = new byte[hashAsByteArray.Length + saltAsByteArray.Length];

            for (int i = 0; i < hashAsByteArray.Length; i++)
            {
                hashWithSaltAsByteArray[i] = hashAsByteArray[i];
            }

            for (int i = 0; i < saltAsByteArray.Length; i++)
            {
                hashWithSaltAsByteArray[hashAsByteArray.Length + i] = saltAsByteArray[i];
            }

            return Convert.ToBase64String(hashWithSaltAsByteArray);
        }

        /// <summary>
        /// Verify if a text matches a hashed value using SHA256
        /// </summary>
        /// <param name="plainText">Text to match</param>
        /// <param name="hashValue">Hashed string to match (salt is expected to be at the end using base 64 mapping)</param>
        /// <returns>True if test matches (i.e. has the same salt and same password)</returns>
        public static bool VerifySHA256Hash(string plainText, string hashValue)
        {
            if (plainText == null)
            {
                throw new ArgumentNullException("plainText");
            }
            if (hashValue == null)
            {
                throw new ArgumentNullException("hashValue");
            }

            byte[] hashWithSaltAsByteArray = Convert.FromBase64String(hashValue);

            if (hashWithSaltAsByteArray.Length < SHA256_HASH_SIZE_IN_BYTES)
            {
                return false;
            }
            byte[] saltAsByteArray = new byte[hashWithSaltAsByteArray.Length - SHA256_HASH_SIZE_IN_BYTES];
            for (int i = 0; i < saltAsByteArray.Length; i++)
            {
                saltAsByteArray[i] = hashWithSaltAsByteArray[SHA256_HASH_SIZE_IN_BYTES + i];
            }
            string salt = Encoding.Unicode.GetString(saltAsByteArray);

            string generatedHashValue = ComputeSHA256Hash(plainText, salt);
            return (hashValue == generatedHashValue);
        }

        #endregion
    }
}
