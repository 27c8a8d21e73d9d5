using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FENROBEX.DAL.Database;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.RequestResponse.Common;
using Xunit;

namespace FENROBEX.DAL.Tests
{
    /// <summary>
    /// The rows of Scd_JobParameters / EvTrig_JobParameters: the job store turns job parameters into
    /// (name, type, value) rows with FENROBEX.DAL's JobParametersTypeConverters and back again. The
    /// converter is internal to FENROBEX.DAL, so it is reached by reflection.
    /// </summary>
    public class JobParametersStorageTests
    {
        private static readonly Type Converters = typeof(SchedulerJobStore).Assembly
            .GetType("FENROBEX.DAL.DalComponents.Shared.JobParametersTypeConverters", true);

        private static IDictionary ToRows(JobParametersBase parameters)
        {
            return (IDictionary)Converters.GetMethod("GetParametersInDBFormat").Invoke(null, new object[] { parameters });
        }

        private static JobParametersBase FromRows(IDictionary rows, JobTypeEnum jobType)
        {
            return (JobParametersBase)Converters.GetMethod("GetJobParametersFromDBParameters").Invoke(null, new object[] { rows, jobType });
        }

        private static string Field(IDictionary rows, string key, string field)
        {
            object row = rows[key];
            return row.GetType().GetField(field).GetValue(row).ToString();
        }

        [Fact]
        public void NotificationJobParametersAreStoredAsTypedRowsAndReadBack()
        {
            JobNotificationParameters parameters = new JobNotificationParameters();
            parameters.Components.AddRange(new[] { "Node1", "Node2" });
            parameters.Templates.AddRange(new[] { 3, 20 });
            parameters.isMail = true;
            parameters.Subject = "Dip";
            parameters.TimeFrameDetails = new TimeFrameDefinition
            {
                TimeFrameType = TimeFrameDefinition.TimeFrameTypeEnum.Weekly,
                Details = new TimeFrameDefinition.WeeklyTimeFrameDetails(1, TimeSpan.FromHours(8), 5, TimeSpan.FromHours(17))
            };

            IDictionary rows = ToRows(parameters);

            Assert.Equal("Weekly", Field(rows, "TFD_TYPE", "Value"));
            Assert.Equal(TimeSpan.FromHours(8).Ticks.ToString(), Field(rows, "TFD_StartTimeOfDay", "Value"));
            Assert.Equal("Node1,Node2", Field(rows, "Components", "Value"));
            Assert.Equal("StringList", Field(rows, "Components", "Type"));
            Assert.Equal("IntList", Field(rows, "Templates", "Type"));
            Assert.Equal("Bool", Field(rows, "isMail", "Type"));
            // The type column is read back with Enum.Parse, so every stored tag must name a member.
            foreach (DictionaryEntry row in rows)
            {
                Enum.Parse(typeof(JobParameterType), Field(rows, (string)row.Key, "Type"));
            }

            JobNotificationParameters read = (JobNotificationParameters)FromRows(rows, JobTypeEnum.SiteNotificationGeneratorJob);
            Assert.Equal(new[] { "Node1", "Node2" }, read.Components);
            Assert.Equal(new[] { 3, 20 }, read.Templates);
            Assert.True(read.isMail);
            Assert.False(read.isSMS);
            Assert.Equal("Dip", read.Subject);
            TimeFrameDefinition.WeeklyTimeFrameDetails week = (TimeFrameDefinition.WeeklyTimeFrameDetails)read.TimeFrameDetails.Details;
            Assert.Equal(5, week.EndDay);
            Assert.Equal(TimeSpan.FromHours(17), week.EndTimeOfDay);
        }

        [Fact]
        public void ReportParametersArePrefixedAndKeepTheirReportType()
        {
            JobReportParameters parameters = new JobReportParameters();
            parameters.ReportInformation = new ReportInfo { ReportClassTypeFullName = "Reports.Daily", AssemblyPath = "Reports.dll", Code = "D1" };
            parameters.ParameterValues.Add(new ReportParamValue("Threshold", ParameterType.Int, 90));

            IDictionary rows = ToRows(parameters);

            Assert.Equal("Reports.Daily;Reports.dll;D1", Field(rows, "ReportInfo", "Value"));
            Assert.Equal("Int", Field(rows, "REPORT_Threshold", "Type"));
            JobReportParameters read = (JobReportParameters)FromRows(rows, JobTypeEnum.SiteReportGeneratorJob);
            ReportParamValue threshold = Assert.Single(read.ParameterValues);
            Assert.Equal("Threshold", threshold.Name);
            Assert.Equal(ParameterType.Int, threshold.Type);
            Assert.Equal(90, threshold.Value);
            Assert.Equal("D1", read.ReportInformation.Code);
        }

        [Fact]
        public void DoubleReportParameterReadsBackUnderACommaDecimalCulture()
        {
            JobReportParameters parameters = new JobReportParameters();
            parameters.ReportInformation = new ReportInfo { ReportClassTypeFullName = "Reports.Daily", AssemblyPath = "Reports.dll", Code = "D1" };
            parameters.ParameterValues.Add(new ReportParamValue("Limit", ParameterType.Double, 1.5));

            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                JobReportParameters read = (JobReportParameters)FromRows(ToRows(parameters), JobTypeEnum.SiteReportGeneratorJob);
                Assert.Equal(1.5, Assert.Single(read.ParameterValues).Value);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void JobClassNamesMapToTheirJobTypeAndNoRowsGiveNoParameters()
        {
            MethodInfo getClassType = Converters.GetMethod("GetClassType");
            Assert.Equal(JobTypeEnum.SitePQZIPGeneratorJob, getClassType.Invoke(null, new object[] { "FENROBEX.Site.Jobs.PQZIPGeneratorJob, FENROBEX.Site" }));
            Assert.Equal(JobTypeEnum.Undefined, getClassType.Invoke(null, new object[] { "Some.OtherJob" }));

            IDictionary none = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), Converters.GetNestedType("JobParametersDBFormat")));
            Assert.Null(FromRows(none, JobTypeEnum.SiteReportGeneratorJob));
        }
    }
}
