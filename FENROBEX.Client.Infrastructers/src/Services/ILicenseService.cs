/*
 * Contract for server license operations: reading a secret code, sending or installing a license
 * for a server key, checking whether a Server has one installed, validating a license code and
 * requesting a trial. Results come back as PQZStatus values or as FENROBEX result and status
 * pairs.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data;
using System;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface ILicenseService
    {
        FENROBEXResultStatusPair<string> GetSecretCode(ServerCompositeKey serverGuid);

        /// <summary>
        /// Call server to check if the license's format is valid 
        /// </summary>
        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> SendLicenseFileToServer(ServerCompositeKey serverKey, string license);

        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> InstallServerLicence(ServerCompositeKey serverKey, string serverLicenseCode);

        Task<PQZStatus> UpdateServerLicenceInService();

        PQZStatus CheckIfServerHasInstalledLicense(Server server);
        /// <summary>
        /// Despite the Async suffix this returns void, so the outcome arrives only through the
        /// callback.
        /// </summary>
        void ValidateLicenseAsync(Guid licenseCode, Action<PQZStatus> callback);
        Task<PQZStatus> SendRequestForTrialVersion(string fullName, string email, string phone, string country);
    }
}
