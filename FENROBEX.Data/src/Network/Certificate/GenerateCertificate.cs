using System;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace FENROBEX.Data.Network.Certificate
{
    /// <summary>
    /// Builds the certificates CertificateUtility installs: a certificate authority with its own
    /// RSA key, and a server certificate for a host name signed with the authority's private key.
    /// Both come back with their private key, ready for an X509Store.
    /// </summary>
    public static class GenerateCertificate
    {
        private const int KEY_STRENGTH = 2048;
        private const string SIGNATURE_ALGORITHM = "SHA256WITHRSA";

        public static X509Certificate2 CreateCertificateAuthorityCertificate(string subjectName, out AsymmetricKeyParameter caPrivateKey,
            DateTime notBefore, DateTime notAfter)
        {
            SecureRandom random = new SecureRandom();
            AsymmetricCipherKeyPair keyPair = GenerateKeyPair(random);

            X509V3CertificateGenerator generator = NewGenerator(random, subjectName, subjectName, notBefore, notAfter, keyPair.Public);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));

            caPrivateKey = keyPair.Private;
            return ToX509Certificate2(generator.Generate(new Asn1SignatureFactory(SIGNATURE_ALGORITHM, keyPair.Private, random)), keyPair.Private, random);
        }

        public static X509Certificate2 CreateSelfSignedCertificateBasedOnCertificateAuthorityPrivateKey(string subjectName, string issuerName,
            DateTime notBefore, DateTime notAfter, AsymmetricKeyParameter issuerPrivateKey)
        {
            SecureRandom random = new SecureRandom();
            AsymmetricCipherKeyPair keyPair = GenerateKeyPair(random);

            X509V3CertificateGenerator generator = NewGenerator(random, subjectName, issuerName, notBefore, notAfter, keyPair.Public);
            generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.IdKPServerAuth));
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.DnsName, subjectName)));

            return ToX509Certificate2(generator.Generate(new Asn1SignatureFactory(SIGNATURE_ALGORITHM, issuerPrivateKey, random)), keyPair.Private, random);
        }

        public static void AddCertToStore(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation)
        {
            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
        }

        private static AsymmetricCipherKeyPair GenerateKeyPair(SecureRandom random)
        {
            RsaKeyPairGenerator keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(new KeyGenerationParameters(random, KEY_STRENGTH));
            return keyPairGenerator.GenerateKeyPair();
        }

        private static X509V3CertificateGenerator NewGenerator(SecureRandom random, string subjectName, string issuerName,
            DateTime notBefore, DateTime notAfter, AsymmetricKeyParameter publicKey)
        {
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(Int64.MaxValue), random));
            generator.SetSubjectDN(new X509Name("CN=" + subjectName));
            generator.SetIssuerDN(new X509Name("CN=" + issuerName));
            generator.SetNotBefore(notBefore);
            generator.SetNotAfter(notAfter);
            generator.SetPublicKey(publicKey);
            return generator;
        }

        /// <summary>
        /// Goes through a PKCS#12 container so the certificate carries its private key.
        /// </summary>
        private static X509Certificate2 ToX509Certificate2(Org.BouncyCastle.X509.X509Certificate certificate, AsymmetricKeyParameter privateKey, SecureRandom random)
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            string alias = certificate.SubjectDN.ToString();
            X509CertificateEntry certificateEntry = new X509CertificateEntry(certificate);
            store.SetCertificateEntry(alias, certificateEntry);
            store.SetKeyEntry(alias, new AsymmetricKeyEntry(privateKey), new[] { certificateEntry });

            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                string password = Guid.NewGuid().ToString();
                store.Save(stream, password.ToCharArray(), random);
                return new X509Certificate2(stream.ToArray(), password, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.MachineKeySet);
            }
        }
    }
}
