/*
 * Holds a certificate's name, thumbprint, issuer and fingerprint, and treats two instances as
 * equal when their thumbprints match, so both hashing and equality rely on Thumbprint alone.
 */
using System;

namespace FENROBEX.Data.Network.Certificate
{
    public class CertificateObj : IEquatable<CertificateObj>
    {
        private string code;
        /// <summary>
        /// Thumbprint starts as an empty string because hashing and equality read it; the other
        /// properties stay null.
        /// </summary>
        public CertificateObj()
        {
            Thumbprint = string.Empty;
        }
        public CertificateObj(string name, string thumbprint)
        {
            Name = name;
            Thumbprint = thumbprint;
        }
        public CertificateObj(string name, string thumbprint, string issuerName)
        :this(name,thumbprint)
        {
            IssuerName = issuerName;
        }
        public string Name { get; set; }
        public string Thumbprint { get; set; }
        public string IssuerName { get; set; }
        public string FingerPrint { get; set; }
        public override int GetHashCode()
        {
            return Thumbprint.GetHashCode();
        }

        public bool Equals(CertificateObj other)
        {
            return Thumbprint.Equals(other.Thumbprint);
        }
    }
}
