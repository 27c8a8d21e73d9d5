/*
 * Prism event announcing a license permission update; its payload holds a single flag saying
 * whether administrator permission is required, set once in the constructor.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.LicenseUpdateEvent
{
    public class LicensePermissionEventArgs : EventArgs
    {
        public LicensePermissionEventArgs(bool adminPermissionRequired)
        {
            AdminPermissionRequired = adminPermissionRequired;
        }

        public bool AdminPermissionRequired { get; private set; }
    }

    public class UpdateLicensePermissionEvent : CompositePresentationEvent<LicensePermissionEventArgs> { }


}
