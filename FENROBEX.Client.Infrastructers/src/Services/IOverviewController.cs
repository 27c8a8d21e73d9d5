/*
 * Contract for overview-screen dialogs and actions: configuring tags and events, adding or
 * removing real-time parameters, and saving the map configuration.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Data.Common;
using FENROBEX.Data.Map;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface IOverviewController
    {
        Action<Dictionary<ServerCompositeKey, IEnumerable<Guid>>> AddRemoveRTParameters { get; }
        void ShowConfigureTagsDialog(ServerTreeItemViewModel selectedServer, IEnumerable<TreeItemViewModel> rootServers);
        PQZStatus ShowConfigureEventsDialog();
        /// <summary>
        /// Takes a server key and a map from component Guid to parameters, and returns a map of the
        /// same shape.
        /// </summary>
        Func<ServerCompositeKey, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>, Dictionary<Guid, IEnumerable<MeasurementParameterBase>>> AddRemoveElectricalDiagramRTParameters { get; }
        /// <summary>
        /// Receives the save operation as a delegate and returns a SaveConfigurationResultState for
        /// the dialog's outcome.
        /// </summary>
        SaveConfigurationResultState SaveMapConfigurationDialog(Func<Task<PQZStatus>> save);
    }
}
