using System;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using Polly;

namespace FENROBEX.Server.Managers.FileFetcher
{
    /// <summary>
    /// Retry policies for talking to a component's device.
    /// </summary>
    internal static class RetryPolicyFactory
    {
        /// <summary>
        /// Retries a failed device operation until the component's FetchDataFromDevice_Attempts
        /// attempts are used (one attempt when it is not configured), waiting 2 s, 4 s, 6 s...
        /// between attempts.
        /// </summary>
        internal static IAsyncPolicy GetStandardComponentConnectivityPolicyFromConfiguration(Guid compGuid)
        {
            byte maximumAttempts;
            FENROBEXPhysicalComponent component;
            if (!SolsaVelsManager.Instance.TryGetPhysicalComponent(compGuid, out component)
                || !component.TryGetLastConfiguration(StandardConfigurationEnum.FetchDataFromDevice_Attempts, out maximumAttempts)
                || maximumAttempts == 0)
            {
                maximumAttempts = 1;
            }

            return Policy.Handle<Exception>()
                         .WaitAndRetryAsync(maximumAttempts - 1, retryAttempt => TimeSpan.FromSeconds(retryAttempt * 2));
        }
    }
}
