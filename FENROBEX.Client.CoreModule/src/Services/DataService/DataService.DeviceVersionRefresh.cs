/*
 * Asks the server for the firmware version of each upgradable component and publishes the ones
 * older than the latest known version for their unit family. Components of the four listed unit
 * types are gathered, then requested one at a time with a pause after each. A single
 * FirmwareUpgradeEvent carries the collected ID-to-version map for the server key. A failure for
 * one component is logged and skipped; a failure outside the loop is logged and no event is
 * published.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.FirmwareUpgrade;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    public partial class DataService : FENROBEXService, IDataService
    {
        #region Fields

        #endregion //Fields

        #region Properties

        #endregion //Properties

        #region Constructors


        #endregion //Constructors

        #region Methods
        #region Private Helpers

        public async Task RefreshDeviceVersion(ServerCompositeKey serverKey)
        {
            // An unknown server key ends the refresh silently, with no event published.
            var server = GetServer(serverKey);
            if (server == null)
            {
                return;
            }

            var allComponents = new List<Component>();
            // Components whose unit type cannot be read are left out, as are any types other than
            // the four listed.
            var allG4G5Components = server.GetAllComponents().Where(c => c.TryGetUnitType(out ComponentUnitTypeEnum type) && (type == ComponentUnitTypeEnum.PQubeG5 || type == ComponentUnitTypeEnum.PQubePure || type == ComponentUnitTypeEnum.PQubeMini || type == ComponentUnitTypeEnum.PQube3) ).ToList();
            if (allG4G5Components != null && allG4G5Components.Count > 0)
            {
                allComponents.AddRange(allG4G5Components);
            }
            else
            {
                // With no matching component the method returns before publishing, so subscribers
                // get no event at all.
                return;
            }

            try
            {
                // Every component in every batch is still sent as its own request.
                var splittedComponentList = SplitComponentList(allComponents, MAX_NUMBER_OF_COMPONENTS_TO_ASK_FROM_SEVER);
                var componetVersions = new Dictionary<Guid, Version>();
                foreach (List<Component> components in splittedComponentList)
                {
                    foreach (var c in components)
                    {
                        try
                        {
                            var request = new FENROBEXRequest(Guid.Empty, server.SessionID);
                            // The operation targets the component's ID; the reply's configuration
                            // result is then read for FIRMWARE_VERSION.
                            var record = new OperationRequestRecord(c.ID, OperationType.GetAllUnitUpBinFilesInServerFolder, new Data.Configurations.ConfigurationParameterAndValueContainer());
                            request.AddRecord(record);

                            // Sent to the root server's URL with the server's session ID; a non-OK
                            // status or null response adds nothing for this component.
                            var resultTask1 = await _communicationService.RequestAsync(
                                    request,
                                    server.RootServer.URL);

                            if (resultTask1.ResponseStatus == PQZStatus.OK && resultTask1.Response != null)
                            {
                                foreach (FENROBEXRecordBase pqsrec in resultTask1.Response.GetRecords())
                                {
                                    if (pqsrec is OperationResponseRecord operationResponseRecord)
                                    {
                                        var version = new Version();
                                        var emptyVersion = new Version();

                                        if (operationResponseRecord.OperationConfigurationResult.TryGetConfigurationValue<string>(Data.Configurations.Enums.StandardConfigurationEnum.FIRMWARE_VERSION, out string versionText))
                                        {
                                            // Text that Version cannot parse throws here and is
                                            // logged by the per-component catch, which skips the
                                            // rest of that reply.
                                            version = new Version(versionText);
                                        }

                                        // Version compares by value, so a missing
                                        // FIRMWARE_VERSION, which leaves 0.0, is skipped, and a
                                        // reported 0.0 is skipped too.
                                        if (version != emptyVersion)
                                        {
                                            // The response's object must still exist on the
                                            // server, but the unit type checked is that of the
                                            // requested component c.
                                            if (server.TryGetComponent(operationResponseRecord.ObjectID.Value, out _) && c.TryGetUnitType(out ComponentUnitTypeEnum unitType))
                                            {
                                                if (unitType == ComponentUnitTypeEnum.PQubeG5)
                                                {
                                                    // Only components behind the latest known version
                                                    // are recorded; for example a G5 reporting 1.2
                                                    // against a latest 1.3 is added, while one at 1.3 is
                                                    // not.
                                                    if (version < FENROBEXClientGlobals.LastVersionG5)
                                                    {
                                                        // Add throws if the same object ID arrives twice;
                                                        // that is logged by the per-component catch and the
                                                        // first version is kept.
                                                        componetVersions.Add(operationResponseRecord.ObjectID.Value, version);
                                                    }
                                                }
                                                else if (unitType == ComponentUnitTypeEnum.PQubePure)
                                                {
                                                    if (version < FENROBEXClientGlobals.LastVersionPure)
                                                    {
                                                        componetVersions.Add(operationResponseRecord.ObjectID.Value, version);
                                                    }
                                                }
                                                else if (unitType == ComponentUnitTypeEnum.PQubeMini || unitType == ComponentUnitTypeEnum.PQube3)
                                                {
                                                    if (version < FENROBEXClientGlobals.LastVersionG4)
                                                    {
                                                        componetVersions.Add(operationResponseRecord.ObjectID.Value, version);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception _exc)
                        {
                            _exc.LogException();
                        }

                        // The three-second pause follows every component, including ones whose
                        // request failed.
                        await Task.Delay(3000);
                    }
                }

                var publishEventArgs = new FirmwareUpgradeEventArgs();
                publishEventArgs.ComponentIdsAndVersions = componetVersions;
                publishEventArgs.Server = serverKey;
                // Published even when no component is behind, so subscribers then receive an empty
                // map for this server.
                _eventAggregator.GetEvent<FirmwareUpgradeEvent>().Publish(publishEventArgs);
                componetVersions = null;

            }
            catch (Exception exc)
            {
                exc.LogException();
            }
        }

        #endregion //Private Helpers
        #endregion //Methods
    }
}
