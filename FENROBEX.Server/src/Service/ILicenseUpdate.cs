/*
 * WCF contract that takes a license update as raw bytes and returns bytes.
 */
using System.ServiceModel;

namespace FENROBEX.Server.Service
{
    [ServiceContract]
    public interface ILicenseUpdate
    {
        [OperationContract]
        byte[] UpdateLicense(byte[] request);
    }
}
