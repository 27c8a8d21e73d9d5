/*
 * Installs, uninstalls and lists add-ons on a server chosen by ServerCompositeKey; InstallAddon
 * returns nothing and reports progress through its callback, while uninstall returns a PQZStatus.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.AddOns;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.Services
{
    public interface IInstallAddonService
    {
        void InstallAddon(ServerCompositeKey serverKey, string addonFilePath, Action<InstallAddonStage, PQZStatus, double> progressCallback);
        PQZStatus UninstallAddOn(ServerCompositeKey serverKey, AddOnDetails addon);

        IEnumerable<AddOnDetails> GetCurrentlyInstaslledAddons(ServerCompositeKey serverKey);
    }
}
