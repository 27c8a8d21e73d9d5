/*
 * Builds a compliance report for one component and reads the configuration values its header and
 * footer need. BuildPQReport creates the master report first. It then walks the parameter
 * summaries in order, adding a sub-report and page breaks for each selected statistic parameter
 * and gathering event parameters. Those events are rendered only after the loop. The
 * isPageBreakFromLastPrm flag is passed by ref, so the page-break state carries over from one call
 * to the next. The configuration helpers share one round trip: build a
 * GetInstantConfigurationRecord request, serialize it to XML, send it through _xmlRequest, parse
 * the reply and read its first record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data;
using FENROBEX.PQZxml;
using System.Threading.Tasks;
using DevExpress.XtraReports.UI;
using FENROBEX.CommonTask;
using FENROBEX.Translator;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Task that builds an compliance flow document based on a compliance
    /// summary result of a requested time range. the base class BaseReportTask provides
    /// logic that is common to both
    /// PQCompanyReportTask and CommonReportTask. the final result of this class is a masterReport object
    /// and this is the document for the compliance flow.
    /// </summary>
    public abstract partial class BaseReportTask : BaseTask, ITask, IDisposable
    {
        /// <summary>
        /// build compliance master report.
        /// </summary>
        protected virtual MasterReportBase BuildPQReport(PQZTimeSpan clientUTCOffset,
         Guid componentPhysicalName,
         string feederName,
         string complianceTypeStr,
         double singleCompProgressOutOfTotal,
         ComplianceParametersSelection complianceParametersSelection,
         FENROBEX.PowerQuality.Results.ComplianceSummary complianceSummaryAllTimeRangeMain,
         string[] footerConfVal,
         List<ComplianceSummary> complianceSummaryAllTimeRangeList,
         Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
         Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData,
         Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData,
         Dictionary<string, FENROBEXResponse> resComplianceScatterData,
         string componentVirualName,
         string componentUnitType,
         ref bool isPageBreakFromLastPrm,
         List<ComplianceBaseParamSummary> complianceEventParamSummaryList,
         double chapterPercentOutOfTotal,
         string reportImagePath
         )
        {

            // The master report is created before any parameter is handled, because every later
            // step adds sub-reports or page breaks to this same object.
            MasterReportBase pqReport = HandleMasterReport(clientUTCOffset,
                     complianceTypeStr,//1-pq, 2-sg, 3 - pq&sg
                     footerConfVal,
                     complianceParametersSelection,
                     complianceSummaryAllTimeRangeMain,
                     componentVirualName,
                     feederName,
                     componentUnitType,
                     reportImagePath);
            // This summary's nominal value is stored in the shared field before the description
            // map is loaded and before any per-parameter call runs in this pass.
            _networkNominal = complianceSummaryAllTimeRangeMain.NetworkNominal;
            LoadPrmDescriptionMap(componentPhysicalName, complianceTypeStr);
            // The loop uses an index rather than foreach because the position i is passed to
            // HandleStatisticPrm along with the summary it came from.
            for (int i = 0; i < complianceSummaryAllTimeRangeMain.ParamsSummaryList.Count; i++)
            {
                FENROBEX.PowerQuality.Results.ComplianceBaseParamSummary paramSummary = complianceSummaryAllTimeRangeMain.ParamsSummaryList[i];

                // Skipped parameters add nothing and leave isPageBreakFromLastPrm unchanged, so
                // they have no effect on where page breaks fall.
                if (paramSummary.ComplianceResultType == ComplianceResultEnum.Ignored ||
                 paramSummary.ComplianceResultType == ComplianceResultEnum.NotConfigured)
                {
                    //not adding anything to the report.
                    continue;
                }
                else
                {
                    // This leading break avoids a double break. If the previous handled parameter
                    // was a statistic, it already ended with a break and set the flag to true, so
                    // no break is added here. If it was an event, the flag was reset to false, so
                    // a break is added before this statistic.
                    if (!isPageBreakFromLastPrm &&
                       paramSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        pqReport.AddPageBreakToMasterReport();
                    }

                    if (paramSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        bool handlePrm;
                        // A parameter is included by default when there is no selection or its
                        // code is absent from the map. Only an entry mapped to false excludes it.
                        if (complianceParametersSelection == null ||
                         (!complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(paramSummary.ParamCode.ToString(), out handlePrm)))
                        {
                            handlePrm = true;
                        }

                        if (handlePrm)
                        {
                            FENROBEXResponse resComplianceScatterDataForPrm = null;
                            // When the scatter dictionary holds exactly one entry, that response
                            // is used for every statistic parameter whatever its key. Otherwise
                            // the response is looked up by ParamCode and stays null when the
                            // dictionary is null or has no match.
                            if (resComplianceScatterData != null && resComplianceScatterData.Count == 1)
                            {
                                resComplianceScatterDataForPrm = resComplianceScatterData.First().Value;
                            }
                            else if (resComplianceScatterData != null)
                            {
                                resComplianceScatterData.TryGetValue(paramSummary.ParamCode, out resComplianceScatterDataForPrm);
                            }
                            
                            StatisticParamReportBase statisticPrmReportBase = HandleStatisticPrm(clientUTCOffset,
                            componentPhysicalName,
                            complianceSummaryAllTimeRangeMain,
                            complianceSummaryAllTimeRangeList,
                             complianceParamNameToPrmData,
                             resComplianceData,
                             complianceChapterAndStatisticChartToResData,
                             resComplianceScatterDataForPrm,
                             i);
                            // A null sub-report adds nothing here, but the trailing page break
                            // further down is still added for this parameter.
                            if (statisticPrmReportBase != null)
                            {
                                pqReport.AddSubReprtToMasterReport(statisticPrmReportBase, false);
                            }
                        }
                    }

                    //event params are displayed before the first statistic param.
                    //the other params also may need the events.
                    if (paramSummary.ComplianceParameterType == ComplianceParameterEnum.Events)
                    {
                        // Event summaries are appended to the caller's list and are not cleared
                        // first. They are rendered after the loop, so statistic sub-reports built
                        // here can run before the events are drawn.
                        complianceEventParamSummaryList.Add(paramSummary);
                    }

                    // This block runs for every statistic parameter, including ones excluded by
                    // the selection map. It reports progress, adds a page break and sets the flag
                    // so the next statistic does not add a second leading break.
                    if (paramSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        isPageBreakFromLastPrm = true;
                        // Progress is reported as a pair: this component's share of the total,
                        // then the chapter's share.
                        HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, chapterPercentOutOfTotal });
                        pqReport.AddPageBreakToMasterReport();

                    }
                    else
                    {
                        // Any handled non-statistic parameter clears the flag, so the next
                        // statistic starts on a new page.
                        isPageBreakFromLastPrm = false;
                    }
                }
            }
            //handle events
            HandleEventsPrms(componentPhysicalName,
           complianceSummaryAllTimeRangeMain,
           clientUTCOffset,
           pqReport,
           complianceEventParamSummaryList);
            // The same report object passed through every step is returned, with all statistic
            // sub-reports, page breaks and event sections already added.
            return pqReport;

        }

        /// <summary>
        /// build compliance summary master report for multiple components.
        /// </summary>
        protected virtual MasterReportBase BuildPQSummaryReportForMultipleComponents(PQZTimeSpan clientUTCOffset,
        Guid componentPhysicalName,
        string feederName,
        string complianceTypeStr,
        double singleCompProgressOutOfTotal,
        ComplianceParametersSelection complianceParametersSelection,
        FENROBEX.PowerQuality.Results.ComplianceSummary complianceSummaryAllTimeRangeMain,
        List<ComplianceSummary> complianceSummaryAllTimeRangeList,
        Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
        FENROBEXResponse resComplianceData,
        FENROBEXResponse resComplianceScatterData,
        string componentVirualName,
        string componentUnitType,
        ref bool isPageBreakFromLastPrm,
        List<ComplianceBaseParamSummary> complianceEventParamSummaryList,
        double chapterPercentOutOfTotal,
        string reportImagePath,
        Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary=null,
        Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null,
        bool isInLandscape = false
        )
        {
            // The multi-component summary is built entirely by
            // HandleMasterReportForPQSummaryWindows. The per component-and-feeder dictionaries
            // default to null, and the portrait layout is used unless isInLandscape is set.
            return HandleMasterReportForPQSummaryWindows(clientUTCOffset,
                complianceTypeStr,//1-pq,2-sg, 3- pq&sg
                complianceParametersSelection,
                complianceSummaryAllTimeRangeList,
                componentVirualName,
                feederName,
                componentUnitType,                
                reportImagePath,
                compFeederToComplianceSummary,
                compFeederToVirtualName,
                isInLandscape
                );
        }
      

        /// <summary>
        /// Fetches the component name, its unit type and the name of one feeder in a single
        /// configuration request.
        /// </summary>
        protected void GetReportConfigurations(Guid componentPhysicalName,
           uint feederID ,
           out string componentVirualName,
           out string componentUnitType,
           out string feederName)
        {

            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>();
            // The same variable is reused for both standard items, but each is added to the list
            // before it is replaced, so both stay in the request.
            StandardConfiguration res_config = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            confList.Add(res_config);
            res_config = new StandardConfiguration(StandardConfigurationEnum.STD_UNIT_TYPE, FENROBEXType.STRING);
            confList.Add(res_config);
            NetworkFeederConfiguration feederConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.FeederName, FENROBEXType.STRING, feederID, false);
            confList.Add(feederConfiguration);

            // Each call builds a new request with a freshly generated id, so no request object is
            // shared between calls.
            GetInstantConfigurationRecord instantRequestRecords = new GetInstantConfigurationRecord(componentPhysicalName, confList);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(instantRequestRecords);
            string xmlInput = PQZxmlWriter.WriteMessage(request, true, null, false);
            // The cast and the as expect the reply to be a FENROBEXResponse whose first record is
            // an InstantConfigurationRecord.
            FENROBEXResponse res = (FENROBEXResponse)PQZxmlReader.ReadMessage(_xmlRequest.Invoke(xmlInput), null, false);
            InstantConfigurationRecord _instantConfigurationRecord = res.GetRecord(0) as InstantConfigurationRecord;
            // Name and unit type are read with no fallback, unlike the feeder name below.
            componentVirualName = _instantConfigurationRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME);
            componentUnitType = _instantConfigurationRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_UNIT_TYPE);
            // A feeder with no configured name falls back to its number as text. For example,
            // feeder ID 3 becomes "3".
            if (!_instantConfigurationRecord.Configuration.TryGetConfigurationValue<string>(feederConfiguration,
               out feederName))
            {
                feederName = feederID.ToString();
            }
        }

        /// <summary>
        /// Same round trip as GetReportConfigurations, but it asks only for the feeder name and
        /// uses the same numeric fallback.
        /// </summary>
        protected void GetFeederName(Guid componentPhysicalName,          
            uint feederID,
            out string feederName)
        {

            List<ConfigurationParameterBase> confList = new List<ConfigurationParameterBase>();        
            NetworkFeederConfiguration feederConfiguration = new NetworkFeederConfiguration(StandardConfigurationEnum.FeederName, FENROBEXType.STRING, feederID, false);
            confList.Add(feederConfiguration);

            GetInstantConfigurationRecord instantRequestRecords = new GetInstantConfigurationRecord(componentPhysicalName, confList);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(instantRequestRecords);
            string xmlInput = PQZxmlWriter.WriteMessage(request, true, null, false);
            FENROBEXResponse res = (FENROBEXResponse)PQZxmlReader.ReadMessage(_xmlRequest.Invoke(xmlInput), null, false);
            InstantConfigurationRecord _instantConfigurationRecord = res.GetRecord(0) as InstantConfigurationRecord;            
            if (!_instantConfigurationRecord.Configuration.TryGetConfigurationValue<string>(feederConfiguration,
               out feederName))
            {
                feederName = feederID.ToString();
            }
        }

        /// <summary>
        /// Reads the current values of the footer configuration items. The result is aligned by
        /// index with the container's enumeration order.
        /// </summary>
        protected void GetFooterConfs(Guid componentPhysicalName, ConfigurationParameterAndValueContainer confFooterContainer,
            out string[] footerConfVal)
        {
            // A null container leaves footerConfVal null rather than an empty array, so callers
            // must handle both.
            footerConfVal = null;
            if (confFooterContainer != null)
            {
                // The list and the array are sized from the container count so that position j in
                // one always matches position j in the other.
                List<ConfigurationParameterBase> footerConfList = new List<ConfigurationParameterBase>(confFooterContainer.Count);
                footerConfVal = new string[confFooterContainer.Count];
                foreach (ConfigurationParameterAndValue confParamAndVal in confFooterContainer)
                {
                    footerConfList.Add(confParamAndVal.ConfigurationParameter);
                }
                GetInstantConfigurationRecord instantRequestRecords = new GetInstantConfigurationRecord(componentPhysicalName, footerConfList);
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                request.AddRecord(instantRequestRecords);
                string xmlInput = PQZxmlWriter.WriteMessage(request, true, null, false);
                FENROBEXResponse res = (FENROBEXResponse)PQZxmlReader.ReadMessage(_xmlRequest.Invoke(xmlInput), null, false);
                InstantConfigurationRecord _instantConfigurationRecord = res.GetRecord(0) as InstantConfigurationRecord;
                // Values are looked up by the same parameter objects that were sent. Any item the
                // reply lacks becomes an empty string, so the array never has null holes. For
                // example, if three items are requested and only the second is missing, the result
                // is ["a", "", "c"].
                for (int j = 0; j < footerConfList.Count; j++)
                {
                    string footerConfStrVal;
                    if (_instantConfigurationRecord.Configuration.TryGetConfigurationValue<string>(footerConfList[j],
                      out footerConfStrVal))
                    {
                        footerConfVal[j] = footerConfStrVal;
                    }
                    else
                    {
                        footerConfVal[j] = "";
                    }
                }
            }
        }
    }
}
