/*
 * Publishes a certificate through a Prism event; the args carry the certificate in two forms and
 * an Approved flag that subscribers can set.
 */
using System;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Data.Network.Certificate;
using System.Security.Cryptography.X509Certificates;

namespace FENROBEX.Client.Infrastructers.Events.CertificateValidation
{
    public class CertificateValidationArgs : EventArgs
    {
        public bool Approved { get; set; }
        public X509Certificate Certificate { get; set; }
        public CertificateObj CertificateObj { get; set; }
    }
    public class CertificateValidationEvent : CompositePresentationEvent<CertificateValidationArgs>
    {
    }
}
