/*
 * Declares the operations the system module asks of its controller: saving configurations, turning
 * download, file processing and historical calculation on or off for chosen components, add-on
 * install, update and removal, event definitions, custom tags, line diagrams, database attachment
 * and cleanup, licenses, firmware upgrades, exports and TOU dialogs. Most members take a
 * ServerCompositeKey for the target server and Guids for the components. Outcomes come in mixed
 * forms: void, bool, PQZStatus, SaveConfigurationResultState, a Task<bool>, or returned data.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Events;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.SystemModule.ViewModules;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.TOU.Item;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.TOU;

namespace FENROBEX.Client.SystemModule.Controllers
{
    public interface ISystemController
    {
        void RecalculateData(ServerCompositeKey ParentServerKey, IEnumerable<Guid> componentIDs);
        /// <summary>
        /// The three enable and disable members share one shape, and each of them names its flag
        /// isDownloadEnabled.
        /// </summary>
        void EnableDisableDownload(ServerCompositeKey sk, List<Guid> selectedIDS, bool isDownloadEnabled);
        void EnableDisableFileProcessing(ServerCompositeKey sk, List<Guid> selectedIDS, bool isDownloadEnabled);
        void EnableDisableHistoricalCalculation(ServerCompositeKey sk, List<Guid> selectedIDS, bool isDownloadEnabled);
       
        /// <summary>
        /// Pairs the save outcome with a ConfigurationParameterAndValueContainer rather than
        /// returning a state alone.
        /// </summary>
        Tuple<SaveConfigurationResultState, ConfigurationParameterAndValueContainer> SaveConfigurations(ChangedConfigurationsBase changedConfigutation, bool provideOptionToCancel);

        /// <summary>
        /// Install and update return a SaveConfigurationResultState, while uninstall returns only a
        /// bool.
        /// </summary>
        SaveConfigurationResultState InstallAddonCommand(ServerCompositeKey ds);
        SaveConfigurationResultState UpdateAddonCommand(ServerCompositeKey ds, AddOnDetails details);
        bool UninstallAddon(ServerCompositeKey serverKey, AddOnDetails details);

        /// <summary>
        /// Asynchronous: the result arrives as a Task&lt;bool&gt;.
        /// </summary>
        Task<bool> SetNewEventsDefinitions(ServerCompositeKey sk);
        PQZStatus AddLineDiagram(ServerCompositeKey server);

        
        void ForceFetching(ServerCompositeKey sk, List<Guid> selectedIDS);
        bool DeleteLoggedUser(LoggedUser user, ServerCompositeKey serverKey);
        void UpgradeServer(ServerCompositeKey serverKey);

        PQZStatus ShowFilter(EventLogFilter filter);
        /// <summary>
        /// Takes both the root server key and the target server key, along with the tags to add,
        /// and returns configuration parameters.
        /// </summary>
        IEnumerable<ConfigurationParameterBase> AddTagsToServer(ServerCompositeKey rootServerKey, ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterBase> selectedTags);
        PQZStatus DeleteLineDiagram(BaseNamedViewModel diagram, ServerCompositeKey serverKey);
        PQZStatus DeleteCustomTag(ServerCompositeKey serverKey, ConfigurationParameterBase customTag);
        PQZStatus EditCustomTag(ServerCompositeKey rootServerKey, ServerCompositeKey serverKey, TagConfigurationViewModel customTag, IEnumerable<ConfigurationParameterBase> taggebleParams);
        
        /// <summary>
        /// Takes the tag's FENROBEXType and the values it already has, and returns one new
        /// BaseValue.
        /// </summary>
        BaseValue AddTagValue(FENROBEXType type, IEnumerable<BaseValue> existingVvalues);
        PQZStatus DeleteEventDefinition(ServerCompositeKey serverKey, int eventTypeID);
        PQZStatus EditEventDefinition(ServerCompositeKey serverKey, int eventTypeID, ObservableCollection<EventViewModel> supportedEvents);
        void AttachDatabase(ServerCompositeKey serverKey);
        /// <summary>
        /// cds is optional and defaults to null.
        /// </summary>
        SaveConfigurationResultState SaveComponentAsDefault(ServerCompositeKey serverKey, Guid component, ComponentChangedConfiguration cds = null);
        void DeleteFilesAndFoldersFromDB(ServerCompositeKey rootServerKey, IEnumerable<Guid> selectedComponentsIDs);
        void DeleteDataFromDBInTimeRange(ServerCompositeKey rootServerKey, IEnumerable<Guid> selectedComponentsIDs);
        void ForceScanningCommand(ServerCompositeKey serverKey, List<Guid> selectedIDS);
        /// <summary>
        /// supportedEvents is optional and defaults to null.
        /// </summary>
        PQZStatus CreateUpdateEventDefinition(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations, ObservableCollection<EventViewModel> supportedEvents = null);
        void DeleteComponents(ServerCompositeKey serverKey, IEnumerable<Guid> components, bool deleteDB);
        void ExportData(IEnumerable<IDynamicConfiguration> columns, IEnumerable<IDynamicConfigurationContainer> rows);
        /// <summary>
        /// Identifies the license by a Guid alongside the server key.
        /// </summary>
        void DeactivateLicense(Guid licenseKey, ServerCompositeKey serverKey);
        void AttachServerDatabase(ServerCompositeKey serverKey);
        void ExportToCSV(Infrastructers.Data.Export.IExportSource exportSource);
        /// <summary>
        /// Each selected component is paired with a Version.
        /// </summary>
        void UpgradeComponentsFirmwareCommand(ServerCompositeKey rootServerKey, IEnumerable<Tuple<Guid, Version>> selectedComponentsIDs);
        string NewTOUConfigurationNameDialog(List<string> configurationsNameList, string fileName = "");
        /// <summary>
        /// The caller supplies the removal itself as an asynchronous delegate returning PQZStatus,
        /// together with the configuration name.
        /// </summary>
        SaveConfigurationResultState RemoveTOUConfigurationDialog(Func<Task<PQZStatus>> remove, string confName);
        void CreateLogEvent(ServerCompositeKey serverKey, Guid sourceId);
        /// <summary>
        /// Takes template records and returns a list of RangeData.
        /// </summary>
        List<RangeData> BilligStepsTemplateDialog(List<BaseRecordData> templatesList);
        CertificateObj AddCertificateObject();
    }
}
