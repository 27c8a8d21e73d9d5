using System;
using System.Collections.Generic;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using TelroLor;
using Xunit;

namespace FENROBEX.Tasks.Tests
{
    /// <summary>
    /// The Notification add-in run by the server for a stored event: it asks the server for the event, the component's
    /// name and the events' names, then for the server's mail settings, and mails the operator.
    /// </summary>
    public class NotificationTaskTests
    {
        private static readonly Guid Component = new Guid("0f4b3c2a-9d1e-4c6b-8a7f-2e5d6c7b8a91");

        [Fact]
        public void EventNotificationIsMailedToTheRecipients()
        {
            using (var smtp = new SmtpListener())
            {
                var host = new TaskHost { Answer = r => Answer(r, smtp.Port) };
                var configuration = new ConfigurationParameterAndValueContainer();
                configuration.AddParamWithValue(StandardConfigurationEnum.EVENT_ID, 42L);
                configuration.AddParamWithValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, Component.ToString());
                var notifications = new TaskRequiredNotifications(false);
                notifications.AddEmail("operator@example.com");
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, TaskXMLUtility.WriteTaskRequiredNotifications(notifications, false));

                ITaskState state = host.Run(host.Create("Notification"), configuration);

                Assert.True(state.StateCode == TaskStateCode.FinishedSuccessfully, state.StateCode + ": " + state.Description);
                Assert.True(smtp.Message.Wait(TimeSpan.FromSeconds(10)));
                string mail = smtp.Message.Result;
                Assert.Contains("operator@example.com", mail);
                Assert.Contains("Event Notification : Feeder unbalance", mail);
                Assert.Contains("Substation 7", mail);
            }
        }

        [Fact]
        public void DataAvailabilityUnderTheThresholdIsMailedToTheRecipients()
        {
            using (var smtp = new SmtpListener())
            {
                var host = new TaskHost { Answer = r => AvailabilityAnswer(r, smtp.Port) };
                var configuration = new ConfigurationParameterAndValueContainer();
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, "en-US");
                configuration.AddParamWithValue(StandardConfigurationEnum.AVAILABLE_TIME_IN_Second, 3600L);
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_DA_THRESHOLD, 80f);
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_DA_DELAY_BETWEEN_CHECKS_IN_SEC, 1);
                configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS,
                    TaskXMLUtility.WriteTaskComponentsAndTags(new TaskSelectedComponentsAndTags(new[] { new ComponentMeasurementPoint(Component, 0) }), false));

                // The task watches the component until it is stopped.
                ITask task = host.Create("DataAvailabilityNotification");
                var run = System.Threading.Tasks.Task.Run(() => host.Run(task, configuration));
                Assert.True(smtp.Message.Wait(TimeSpan.FromSeconds(20)));
                task.Stop();
                Assert.True(run.Wait(TimeSpan.FromSeconds(20)));

                Assert.Contains("Data availability alarm on Substation 7 " + Component, smtp.Message.Result);
                Assert.Contains("from: 03/01/2024 10:00:00 to: 03/01/2024 11:00:00 is 50.00%", smtp.Message.Result);
                Assert.Equal(TaskStateCode.Cancelled, run.Result.StateCode);
            }
        }

        /// <summary>The server's answers: half of the last hour's data is stored.</summary>
        private static FENROBEXRecordBase AvailabilityAnswer(FENROBEXRecordBase request, int smtpPort)
        {
            var result = new ConfigurationParameterAndValueContainer();
            switch (request)
            {
                case OperationRequestRecord operation when operation.OperationType == OperationType.GET_DATA_AVAILABILITY_ACCORDING_TO_TIME_IN_DB:
                    result.AddParamWithValue(StandardConfigurationEnum.DATA_AVALABILITY, 50.0);
                    result.AddParamWithValue(StandardConfigurationEnum.START_TIME, new PQZDateTime(2024, 3, 1, 10, 0, 0));
                    result.AddParamWithValue(StandardConfigurationEnum.END_TIME, new PQZDateTime(2024, 3, 1, 11, 0, 0));
                    return new OperationResponseRecord(operation.ObjectID, operation.OperationType, PQZStatus.OK, result);
                case OperationRequestRecord operation when operation.OperationType == OperationType.GetReportRequiredNotifications:
                    var notifications = new TaskRequiredNotifications(false);
                    notifications.AddEmail("operator@example.com");
                    result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, TaskXMLUtility.WriteTaskRequiredNotifications(notifications, false));
                    return new OperationResponseRecord(null, operation.OperationType, PQZStatus.OK, result);
                case GetInstantConfigurationRecord get when get.ObjectID == Component:
                    result.AddParamWithValue(StandardConfigurationEnum.STD_NAME, "Substation 7");
                    result.AddParamWithValue(StandardConfigurationEnum.COMP_USE_SUMMARY_FLAG, false);
                    return new InstantConfigurationRecord(get.ObjectID, result);
                case GetInstantConfigurationRecord get:
                    return Answer(get, smtpPort);
                default:
                    return null;
            }
        }

        private static FENROBEXRecordBase Answer(FENROBEXRecordBase request, int smtpPort)
        {
            switch (request)
            {
                case GetEventsRecord get:
                    var start = new PQZDateTime(2024, 3, 1, 10, 0, 0);
                    var unbalance = new PQEvent(start, start + PQZTimeSpan.FromSeconds(2), PQZTimeSpan.FromSeconds(2), EventClass.EVENT_CLASSIFICATION_UNBALANCE,
                        1, 0, 7, 3.5f, 2.1f, new int[0], new uint[0], new uint[0], new EventPhases(), "", 0, 42, Component);
                    return new EventsRecord(get.ObjectID, PQZStatus.OK, start.TicksTelroLor, start.TicksTelroLor, EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION_AND_WITH_EVENT_SOURCE,
                        1, new EventsContainer(new List<EventBase> { unbalance }));
                case GetInstantConfigurationRecord get when get.ObjectID == Component:
                    var component = new ConfigurationParameterAndValueContainer();
                    component.AddParamWithValue(StandardConfigurationEnum.STD_NAME, "Substation 7");
                    component.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_SYSTEM_ELECTRICAL_MAP, "");
                    return new InstantConfigurationRecord(get.ObjectID, component);
                case OperationRequestRecord operation when operation.OperationType == OperationType.GetEventNameAndConfigIDFromUnit:
                    var names = new ConfigurationParameterAndValueContainer();
                    names.AddParamWithValue(StandardConfigurationEnum.DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID_AND_NAME, new ListValuesContainer<string>(new[] { "7&Feeder unbalance" }));
                    return new OperationResponseRecord(operation.ObjectID, operation.OperationType, PQZStatus.OK, names);
                case GetInstantConfigurationRecord get:
                    // The server types the values of its settings itself (as FENROBEXNotificationManager reads them).
                    var mail = new ConfigurationParameterAndValueContainer();
                    mail.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_EMAIL_SMTP_GATEWAY, FENROBEXType.STRING), "127.0.0.1");
                    mail.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_EMAIL_SMTP_PORT, FENROBEXType.INT4), smtpPort);
                    mail.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_EMAIL_ENABLE_SSL, FENROBEXType.BOOL), false);
                    mail.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_EMAIL_FROM, FENROBEXType.STRING), "scada@example.com");
                    mail.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_EMAIL_USERNAME, FENROBEXType.STRING), "");
                    mail.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_EMAIL_PASSWORD, FENROBEXType.STRING), "");
                    mail.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.STD_EMAIL_ALLOW_ATTACHMENTS, FENROBEXType.BOOL), false);
                    return new InstantConfigurationRecord(null, mail);
                default:
                    return null;
            }
        }
    }
}
