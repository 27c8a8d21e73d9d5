/*
 * Converts certificate descriptions to and from '#'-separated strings, and finds or creates a
 * server certificate in the local machine's personal store. The short form carries a name and a
 * thumbprint; the full form adds the issuer and, when set, a fingerprint.
 * BuildCertificateIfNotExist first asks GetCertificateFromIssuer for a usable certificate from
 * IssuerName. Only when none is found does it call BuildCertificateAndAddToStore, which generates
 * an authority and a server certificate and stores them.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Crypto;

namespace FENROBEX.Data.Network.Certificate
{
    public class CertificateUtility
    {
        public static string IssuerName { get; } = "Sapphire";
        private static readonly DateTime CERT_START_TIME_VALID = new DateTime(2020, 8, 1);
        static private char SEPERATOR = '#';
        /// <summary>
        /// Reads "name#thumbprint", and any further fields are ignored. For example, "srv#AB12"
        /// gives Name "srv" and Thumbprint "AB12". Blank input gives an empty object.
        /// </summary>
        public static CertificateObj GetCertificateFromString(string certificateStr)
        {
            if(string.IsNullOrWhiteSpace(certificateStr))
            {
                return new CertificateObj();
            }
            var strArr = certificateStr.Split(SEPERATOR);
            return new CertificateObj { Name = strArr[0], Thumbprint = strArr[1] };
        }
        public static string GetStrFromCertificate(CertificateObj cert)
        {
            return cert.Name + SEPERATOR.ToString() + cert.Thumbprint;
        }

        /// <summary>
        /// Each field is set only if it is present, so "srv#AB12" leaves IssuerName and FingerPrint
        /// null, and any fifth or later field is dropped.
        /// </summary>
        public static CertificateObj GetCertificateFromFullString(string certificateStr)
        {
            if (string.IsNullOrWhiteSpace(certificateStr))
            {
                return new CertificateObj();
            }
            var strArr = certificateStr.Split(SEPERATOR);
            var cert = new CertificateObj();
            cert.Name = strArr[0];
            if (strArr.Length > 1)
            {
                cert.Thumbprint = strArr[1];
            }
            if (strArr.Length > 2)
            {
                cert.IssuerName = strArr[2];
            }
            if (strArr.Length > 3)
            {
                cert.FingerPrint = strArr[3];
            }
            return cert;
        }
        /// <summary>
        /// An empty name, thumbprint or issuer becomes placeholder text, so the result always has
        /// at least three fields, and the fingerprint field is added only when it is set. For
        /// example, Name "srv" with the rest empty gives "srv#No print#No issue". Parsing that
        /// string back stores the placeholders as literal values.
        /// </summary>
        public static string GetFullStrFromCertificate(CertificateObj cert)
        {
            var strBuilder= new StringBuilder(300);
            if (string.IsNullOrEmpty(cert.Name))
            {
                strBuilder.Append("No Name");
            }
            else
            {
                strBuilder.Append(cert.Name);
            }
            strBuilder.Append(SEPERATOR);
            if (string.IsNullOrEmpty(cert.Thumbprint))
            {
                strBuilder.Append("No print");
            }
            else
            {
                strBuilder.Append(cert.Thumbprint);
            }
            strBuilder.Append(SEPERATOR);
            if (string.IsNullOrEmpty(cert.IssuerName))
            {
                strBuilder.Append("No issue");
            }
            else
            {
                strBuilder.Append(cert.IssuerName);
            }
            if (!string.IsNullOrEmpty(cert.FingerPrint))
            {
                strBuilder.Append(SEPERATOR);
                strBuilder.Append(cert.FingerPrint);
            }
            return strBuilder.ToString();
        }
        /// <summary>
        /// Writes the subject, the hash string and the issuer in the same three-field layout that
        /// GetCertificateFromFullString reads.
        /// </summary>
        public static string GetFullStrFromCertificate(X509Certificate certificate)
        {
            return certificate.Subject + SEPERATOR.ToString() +
                    certificate.GetCertHashString() + SEPERATOR.ToString() +
                    certificate.Issuer;
        }
        /// <summary>
        /// Searches LocalMachine\My for issuer-name matches, including invalid certificates. It
        /// returns the first one that expires more than 300 days from now, and it also returns any
        /// certificate whose expiry date fails to parse. It returns null when nothing qualifies or
        /// the store access throws.
        /// </summary>
        public static X509Certificate2 GetCertificateFromIssuer(string issuerName)
        {
            try
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);
                var collection = store.Certificates.Find(X509FindType.FindByIssuerName, issuerName, false);
                store.Close();
                if (collection.Count > 0)
                {
                    var m_iterator = collection.GetEnumerator();
                    while (m_iterator.MoveNext())
                    {
                        var cert = m_iterator.Current;
                        try
                        {
                            var notAfter = DateTime.Parse(cert.GetExpirationDateString());
                            if (DateTime.UtcNow + TimeSpan.FromDays(300) < notAfter)    // 300 days before cert expire!
                            {
                                return cert;
                            }
                        }
                        catch (Exception)
                        {
                            return cert;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        public static X509Certificate2 BuildCertificateIfNotExist()
        {
            var cert = GetCertificateFromIssuer(IssuerName);
            if (cert == null)
            {
                //   if it does not exist build a new one.
                var hostName = Dns.GetHostName();
                // Makes at most two attempts: a failure on the first attempt is swallowed and
                // retried, and a failure on the second is rethrown.
                for (int i = 0; i < 2; i++)
                {
                    try
                    {
                        // The authority is kept out of the Root store. The server certificate goes
                        // to LocalMachine\My by default, which is the store
                        // GetCertificateFromIssuer searches. Validity runs 40 years from the fixed
                        // start time.
                        cert = BuildCertificateAndAddToStore(IssuerName, hostName
                            , CERT_START_TIME_VALID, CERT_START_TIME_VALID.AddYears(40), false);
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (i == 1) throw ex;
                    }
                }
            }
            return cert;
        }
        public static X509Certificate2 BuildCertificateAndAddToStore(string issuedName, string hostName, DateTime notBefore, DateTime notAfter
            ,bool isAddAuthorityToStore, bool isAddSelfSignedToStore = true)
        {
            AsymmetricKeyParameter subjectKeyPair = null;
            // The authority's key pair comes back through subjectKeyPair and is handed to the
            // server-certificate builder, so the authority must be created first.
            var certAuthority = GenerateCertificate.CreateCertificateAuthorityCertificate(issuedName, out subjectKeyPair, notBefore, notAfter);
            if (isAddAuthorityToStore)
            {
                GenerateCertificate.AddCertToStore(certAuthority, StoreName.Root, StoreLocation.LocalMachine);
            }
            var serverCertificate = GenerateCertificate.CreateSelfSignedCertificateBasedOnCertificateAuthorityPrivateKey(hostName, issuedName, notBefore, notAfter, subjectKeyPair);
            if (isAddSelfSignedToStore)
            {
                GenerateCertificate.AddCertToStore(serverCertificate, StoreName.My, StoreLocation.LocalMachine);
            }
            return serverCertificate;
        }
    }
}
