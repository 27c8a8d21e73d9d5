using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace FENROBEX.Security.License
{
    /// <summary>
    /// License version to be used
    /// </summary>
    public enum LicenseVersionEnum : byte
    {
        /// <summary>
        /// Old licensing category where the license was encrypted using Triple DES Cryptographic Service Provider
        /// </summary>
        Version1_TripleDES = 1,
        /// <summary>
        /// New licensing category where the license is encrypted using AES using OpenSSL salt based algorithm
        /// </summary>
        Version2_OpenSSLAES = 2,
        /// <summary>
        /// Latest licensing category where the license is encrypted using AES using OpenSSL salt based algorithm
        /// </summary>
        Version3_OpenSSLAES = 3,
        // Names the server and other parts use.
        One = 4
    }

    /// <summary>
    /// Utilities for handling license version
    /// </summary>
    public static class LicenseSecurityUtils
    {
        /// <summary>
        /// Encrypt license data with <paramref name="licenseVersion"/> and prepened version ID before returning
        /// </summary>
        public static string EncryptLicenseData(string license, LicenseVersionEnum licenseVersion)
        {
            // The output is Base64(version byte + inner ciphertext bytes). Versions 2 and 3 give
            // identical bytes apart from the first one. One, and any other value, throws
            // NotSupportedException.
            string licenseEncrypted;
            switch (licenseVersion)
            {
                case LicenseVersionEnum.Version1_TripleDES:
                    licenseEncrypted = Encryption.EncryptWithTripleDES(license);
                    break;
                case LicenseVersionEnum.Version2_OpenSSLAES:
                case LicenseVersionEnum.Version3_OpenSSLAES:
                    licenseEncrypted = Encryption.EncryptWithOpenSSLAES(license);
                    break;
                default:
                    throw new NotSupportedException();
            }
            
            // The inner Base64 is decoded so the version is stored as a raw byte, not as a
            // character of the text.
            byte[] _encryptedWithVersion = Convert.FromBase64String(licenseEncrypted);
            // This buffer is the one that receives the version: it is one byte longer than the
            // inner ciphertext.
            byte[] _encryptedWithoutVersion = new byte[_encryptedWithVersion.Length + 1];
            _encryptedWithVersion.CopyTo(_encryptedWithoutVersion, 1);
            _encryptedWithoutVersion[0] = (byte)licenseVersion;
            return Convert.ToBase64String(_encryptedWithoutVersion);
        }
        /// <summary>
        /// Decrypt license data by detecting the version from prepended byte.
        /// </summary>
        /// <param name="versionAndLicenseEncrypted">prepended version ID, concatened to license encrypted encoded in base64</param>
        public static string DecryptLicenseData(string versionAndLicenseEncrypted)
        {
            byte[] _versionAndLicenseEncrypted = Convert.FromBase64String(versionAndLicenseEncrypted);
            // Empty input throws IndexOutOfRangeException. Any byte value is cast without a range
            // check, so unknown values reach the default case.
            LicenseVersionEnum licenseVersion = (LicenseVersionEnum)_versionAndLicenseEncrypted[0];

            byte[] _licenseEncrypted = new byte[_versionAndLicenseEncrypted.Length - 1];
            Array.Copy(_versionAndLicenseEncrypted, 1, _licenseEncrypted, 0, _versionAndLicenseEncrypted.Length - 1);
            // The inner decryptors take Base64, so the remaining bytes are encoded again.
            string licenseEncrypted = Convert.ToBase64String(_licenseEncrypted);

            string licenseClear = string.Empty;
            switch(licenseVersion)
            {
                case LicenseVersionEnum.Version1_TripleDES:
                    licenseClear = Encryption.DecryptWithTripleDES(licenseEncrypted);
                    break;
                case LicenseVersionEnum.Version2_OpenSSLAES:
                case LicenseVersionEnum.Version3_OpenSSLAES:
                    licenseClear = Encryption.DecryptWithOpenSSLAES(licenseEncrypted);
                    break;

                default:
                    throw new NotSupportedException();
            }
            
            return licenseClear;
        }

        /// <summary>
        /// Get license version from <paramref name="versionAndLicenseEncrypted"/> by detecting the version from prepended byte.
        /// </summary>
        /// <param name="versionAndLicenseEncrypted">prepended version ID, concatened to license encrypted encoded in base64</param>
        public static LicenseVersionEnum GetLicenseVersion(string versionAndLicenseEncrypted)
        {
            byte[] _versionAndLicenseEncrypted = Convert.FromBase64String(versionAndLicenseEncrypted);
            // Only the first byte is read, and the value may not be a defined member of the enum.
            LicenseVersionEnum licenseVersion = (LicenseVersionEnum)_versionAndLicenseEncrypted[0];
            return licenseVersion;
        }
    }
}
