/*
 * Wraps an add-on details record for display. The display name and installed version are copied
 * once at construction. Status, uninstall eligibility, update availability and group name are read
 * from the wrapped record each time they are requested, and the base class receives an empty name
 * that is replaced straight afterwards.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.AddOns;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class AddonViewModel : BaseNamedViewModel
    {
        AddOnDetails _details;
        public AddonViewModel(AddOnDetails item)
            : base("")
        {
            // Rejecting null here matters because every getter below dereferences _details.
            if (item == null)
                throw new ArgumentNullException("item");
            _details = item;
            DisplayName= item.DisplayName;
            // The version is captured once, unlike the other properties, which re-read _details on
            // every access.
            AddonVersion = _details.AddOnVersion;
        }

        public AddonStatus Status
        {
            get
            {
                // Only a valid license yields Enabled; any other license state shows as Disabled.
                if (_details.IsLicenseValid)
                    return AddonStatus.Enabled;
                return AddonStatus.Disabled;
            }
        } 
        public bool CanBeUninstalled
        {
            get { return !_details.IsEmbedded; }
        }

        public bool IsUpdateAvailable
        {
            get { return _details.IsUpdateAvailable;  }
        }
        public string GroupName
        {
            // The group is the text name of the add-on type enum member.
            get { return _details.AddOnType.ToString(); }
        }
        public Version AddonVersion
        {
            get;
            private set;
        }

        public AddOnDetails Details
        {
            get
            {
                return _details;
            }
        }
      
    }
   
}
