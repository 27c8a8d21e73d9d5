using System;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.PQZxml;
using Xunit;

namespace FENROBEX.Tasks.Tests
{
    /// <summary>
    /// The Unit Maintenance add-in on a unit that speaks PQZ over http://{ip}/rpqz/xml (<see cref="RpqzUnit"/>): it asks the
    /// server for the unit's address and credentials, opens a session on the unit and sends its work in that session
    /// (the names of the PQZ protocol map, <repo>/bin/FENROBEX/Configurations/ProtocolMapping, travel as codes).
    /// </summary>
    public class UnitMaintenanceTaskTests
    {
        private static readonly Guid Component = new Guid("5d1c7a3e-2b4f-4e8a-9c6d-1f2e3a4b5c6d"), Session = Guid.NewGuid();

        [Fact]
        public void ConfigurationFileIsSetOnTheUnitInItsSession()
        {
            var file = new ConfigurationParameterAndValueContainer();
            file.AddParamWithValue(StandardConfigurationEnum.STD_VIRTUAL_NAME, "Feeder 3");
            var update = new FENROBEXRequest();
            update.AddRecord(new SetInstantConfigurationRecord(null, file));
            string path = Path.Combine(Path.GetTempPath(), "unit-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, PQZxmlWriter.WriteMessage(update, false));

            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE, "EDECU");
            configuration.AddParamWithValue(StandardConfigurationEnum.ConfigurationFilePath, path);
            using (var unit = new RpqzUnit(r => UnitAnswer(r, "1.0.4.0")))
            {
                ITaskState state = Run(unit, configuration);

                Assert.True(state.StateCode == TaskStateCode.FinishedSuccessfully, state.StateCode + ": " + state.Description);
                var set = unit.Requests.Single(r => r.Item2 is SetInstantConfigurationRecord);
                Assert.Equal(Session, set.Item1);
                Assert.Equal("Feeder 3", ((SetInstantConfigurationRecord)set.Item2).ConfigurationParameters.GetConfigurationValue<string>(StandardConfigurationEnum.STD_VIRTUAL_NAME));
            }
        }

        [Fact]
        public void CertificateIsNotSentToAUnitOlderThan104()
        {
            var configuration = new ConfigurationParameterAndValueContainer();
            configuration.AddParamWithValue(new CustomConfiguration(CustomConfigurationEnum.CertificateFilePath, FENROBEXType.STRING), "unit.pfx");
            using (var unit = new RpqzUnit(r => UnitAnswer(r, "1.0.3.9")))
            {
                ITaskState state = Run(unit, configuration);

                Assert.Equal(TaskStateCode.FinishedWithErrors, state.StateCode);
                Assert.Contains("Supported only in 1.0.4.0 and greater", state.Description);
                Assert.DoesNotContain(unit.Requests, r => (r.Item2 as OperationRequestRecord)?.OperationType == OperationType.UPLOAD_CERTIFICATE_FILE);
            }
        }

        /// <summary>Runs the task on the component, the server answering with the unit's address (its port included) and credentials.</summary>
        private static ITaskState Run(RpqzUnit unit, ConfigurationParameterAndValueContainer configuration)
        {
            Environment.SetEnvironmentVariable("SCADA_ENV", "development");
            string folder = Path.Combine(Path.GetTempPath(), "maintenance-" + Guid.NewGuid().ToString("N"));
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, folder);
            configuration.AddParamWithValue(StandardConfigurationEnum.BaseDirectoryForOutputFiles, folder);
            configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS,
                TaskXMLUtility.WriteTaskComponentsAndTags(new TaskSelectedComponentsAndTags(new[] { new ComponentMeasurementPoint(Component, 0) }), false));
            var host = new TaskHost
            {
                Answer = r =>
                {
                    if (!(r is GetInstantConfigurationRecord get) || get.ObjectID != Component)
                    {
                        return null;
                    }
                    var component = new ConfigurationParameterAndValueContainer();
                    component.AddParamWithValue(StandardConfigurationEnum.IP, unit.Address);
                    component.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE, "Https");
                    component.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_USER_NAME, "admin");
                    component.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_PASSWORD, "secret");
                    return new InstantConfigurationRecord(get.ObjectID, component);
                }
            };
            return host.Run(host.Create("UnitMaintenance"), configuration);
        }

        /// <summary>The unit's answers: a session for admin/secret, its version, and what it is set to.</summary>
        private static FENROBEXRecordBase UnitAnswer(FENROBEXRecordBase request, string version)
        {
            var result = new ConfigurationParameterAndValueContainer();
            switch (request)
            {
                case OperationRequestRecord open when open.OperationType == OperationType.OPEN_SESSION
                        && open.OperationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME) == "admin":
                    result.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, Session.ToString());
                    return new OperationResponseRecord(null, open.OperationType, PQZStatus.OK, result);
                case GetInstantConfigurationRecord get:
                    result.AddParamWithValue(StandardConfigurationEnum.PQVersion, version);
                    return new InstantConfigurationRecord(null, result);
                case SetInstantConfigurationRecord set:
                    return new InstantConfigurationRecord(null, set.ConfigurationParameters);
                default:
                    return new ErrorRecord(request.ObjectID, PQZStatus.INVALID_VALUE);
            }
        }
    }
}
