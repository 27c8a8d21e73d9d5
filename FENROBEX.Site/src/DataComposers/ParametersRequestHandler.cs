/*
 * Answers site parameter queries and applies the few writable site parameters, for requests
 * dispatched by the site request manager. GetParameters walks the requested parameter list and,
 * for each one, copies a value from the site, its database layer, its job manager or its
 * components into the response. SetParameters applies the writable values first and then calls
 * GetParameters on the same keys, so the response echoes the values the site now holds. Both
 * methods catch failures one parameter at a time, so one bad parameter does not stop the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Schema;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Server.Common.RequestResponse.Site;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Server.Common.Site;
using FENROBEX.Site;
using FENROBEX.Site.Requests.DataComposers;

namespace FENROBEX.Site.DataComposers
{
    /// <summary>
    /// Static Class ParametersRequestHandler
    /// </summary>
    public static class ParametersRequestHandler
    {
        /// <summary>
        /// Builds a response with one entry per requested parameter that could be read. A parameter
        /// with no case in the switch gets no entry, and neither does one whose read throws.
        /// </summary>
        public static SiteGetParametersResponse GetParameters(SiteGetParametersRequest Request, FENROBEXSite Site)
        {
            SiteGetParametersResponse Response = new SiteGetParametersResponse();
            // Parameters are handled in request order, each against the live site, so the values
            // are not read as a single consistent snapshot.
            foreach (SiteParameter Param in Request.Parameters)
            {
                // The try covers a single parameter: an exception leaves just that parameter out
                // of the response and the loop goes on with the next one.
                try
                {
                    switch (Param)
                    {
                        case SiteParameter.Gen_PhysicalName:
                            {
                                Response.SetParameter(Param, Site.PhysicalName);
                            }
                            break;
                        case SiteParameter.Gen_VirtualName:
                            {
                                Response.SetParameter(Param, Site.VirtualName);
                            }
                            break;
                        case SiteParameter.IsOn:
                            {
                                // Reads the SITE_VIRTUAL_NAME configuration entry as a string and
                                // returns it under this parameter; SetParameters writes the same
                                // entry for this key.
                                string virtualName = Site.GetConfiguration<string>(FENROBEX.Site.Common.Configuration.ConfigParams.SITE_VIRTUAL_NAME);
                                Response.SetParameter(Param, virtualName);
                            }
                            break;
                        case SiteParameter.InterfaceVersion:
                            {
                                Response.SetParameter(Param, FENROBEXGlobal.Version);
                            }
                            break;
                        case SiteParameter.Gen_Status:
                            {
                                Response.SetParameter(Param, Site.Status);
                            }
                            break;
                        case SiteParameter.Gen_Type:
                            {
                                Response.SetParameter(Param, Site.SolsaVelType);
                            }
                            break;
                        case SiteParameter.Gen_Map:
                            {
                                Response.SetParameter(Param, Site.Map);
                            }
                            break;
                        case SiteParameter.Components_AllComponentsList:
                            {
                                // Builds a list of component descriptors: physical name, virtual
                                // name, object type, logical parent and the X1, Y1, X2, Y2 values
                                // from the site's component data.
                                List<RequestComponentInfo> componentsRel = new List<RequestComponentInfo>();

                                //Update the component data
                                var componentsNames = Site._Components.GetComponentsNames();
                                // The names come first and each proxy is then looked up by name,
                                // so a name with no proxy at lookup time is skipped.
                                foreach (var componentName in componentsNames)
                                {
                                    // Only a failure to open a database connection is caught here,
                                    // which drops that one component. Any other exception reaches
                                    // the outer catch and drops the whole list.
                                    try
                                    {
                                        FENROBEX.Server.Common.SolsaVel.ISolsaVelBase component;
                                        if (Site._Components.TryGetComponentProxy(componentName, out component))
                                        {
                                            if ((component.GetStatus() != FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Blocked))
                                            {
                                                continue;
                                            }
                                            RequestComponentInfo comp = new RequestComponentInfo(component.GetPhysicalName(), component.GetVirtualName(), component.GetObjectType(), Site.GetComponentLogicalParent(componentName), null);
                                            // The coordinates come from the site's own stored data
                                            // for the component, not from the component proxy.
                                            FENROBEXSiteComponentData data = Site._Components.GetComponentData(componentName);
                                            comp.X1 = data.X1;
                                            comp.Y1 = data.Y1;
                                            comp.X2 = data.X2;
                                            comp.Y2 = data.Y2;
                                            componentsRel.Add(comp);
                                        }
                                    }
                                    catch (FENROBEX.DBFramework.DataAgent.UnableToOpenConnectionException)
                                    {
                                    }
                                }

                                // The list may be empty; an empty list is still set as the value
                                // rather than being left out.
                                Response.SetParameter(Param, componentsRel);
                            }
                            break;
                        case SiteParameter.DAL_LastDatabaseStatus:
                            {
                                Response.SetParameter(Param, Site.DAL.LastDatabaseStatus);
                            }
                            break;
                        case SiteParameter.DAL_DatabaseName:
                            {
                                Response.SetParameter(Param, Site.DAL.DatabaseName);
                            }
                            break;
                        case SiteParameter.DAL_DatabaseVersion:
                            {
                                Response.SetParameter(Param, Site.DAL.DatabaseVersion);
                            }
                            break;
                        case SiteParameter.DAL_DataSourceName:
                            {
                                Response.SetParameter(Param, Site.DAL.DataSourceName);
                            }
                            break;
                        case SiteParameter.DAL_DataSizeInDatabase:
                            {
                                Response.SetParameter(Param, Site.DAL.DataSizeInDatabase);
                            }
                            break;
                        case SiteParameter.DAL_DataTimeInDatabase:
                            {
                                TimeSpan? timespan = Site.DAL.DataTimeInDatabase;
                                // When the database reports no time span, this parameter gets no
                                // entry at all. The disk space case below sets null instead.
                                if (timespan.HasValue)
                                {
                                    Response.SetParameter(Param, Site.DAL.DataTimeInDatabase.Value);
                                }
                            }
                            break;
                        case SiteParameter.DAL_AvailableDiskSpace:
                            {
                                int? diskFreeSpace = Site.DAL.DiskFreeSpace;

                                if (diskFreeSpace.HasValue)
                                {
                                    // The free space is sent as text in invariant culture, so 2048
                                    // becomes "2048" whatever the server culture is.
                                    Response.SetParameter(Param, Site.DAL.DiskFreeSpace.Value.ToString(CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    // A missing disk space value is sent as an explicit null
                                    // entry, so the caller can tell "unknown" from "not
                                    // requested".
                                    Response.SetParameter(Param, null);
                                }
                            }
                            break;
                        case SiteParameter.DATABASE_LastDatabaseStatus:
                            {
                                Response.SetParameter(Param, Site.DAL.LastDatabaseStatusImproved);
                            }
                            break;
                        case SiteParameter.DATABASE_TimeOfLastDatabaseConnectionError:
                            {
                                Response.SetParameter(Param, Site.DAL.TimeOfLastDatabaseConnectionError);
                            }
                            break;
                        case SiteParameter.DATABASE_TimeOfLastGoodDatabaseConnection:
                            {
                                Response.SetParameter(Param, Site.DAL.TimeOfLastGoodDatabaseConnection);
                            }
                            break;
                        case SiteParameter.HeartbeatInterval:
                            {
                                // Read through the database layer's configuration as a double; a
                                // read or conversion error only drops this parameter.
                                Response.SetParameter(Param, Site.DAL.Configuration.GetConfiguration<double>(FENROBEX.Site.Common.Configuration.ConfigParams.HeartBeatInterval));
                            }
                            break;
                        case SiteParameter.IndividualDataIntegrity:
                            {
                                Response.SetParameter(Param, Site.DAL.Configuration.GetConfiguration<bool>(FENROBEX.Site.Common.Configuration.ConfigParams.IndividualDataIntegrity));
                            }
                            break;
                        case SiteParameter.Jobs_AssignedJobsStatus:
                            {
                                var jobstatus = Site.Jobs.GetJobsStatus();
                                Response.SetParameter(Param, jobstatus);
                            }
                            break;
                        case SiteParameter.Jobs_AvailableJobsTypes:
                            {
                                Response.SetParameter(Param, Site.Jobs.GetAvailableJobsTypes());
                            }
                            break;
                        case SiteParameter.Jobs_AvailableEvents:
                            {
                                Response.SetParameter(Param, Site.Jobs.GetAvailableEvents());
                            }
                            break;
                        case SiteParameter.PQDIF_SupportedParamsList:
                            {
                                // Comes from a static list and does not depend on the site passed
                                // in.
                                Response.SetParameter(Param, PQDIFParameters.GetPQDIFSupportedParamsList());
                            }
                            break;
                        case SiteParameter.EventsTemplates_GetAllTemplates:
                            {
                                Dictionary<int, string> ctrl = Site.GetAllEventsTemplates();
                                Response.SetParameter(Param, ctrl);
                            }
                            break;
                        case SiteParameter.Reports_GetAllReports:
                            {
                                ICollection<ReportInfo> reports = Site.GetAllReports();
                                Response.SetParameter(Param, reports);
                            }
                            break;

                    }
                }
                catch
                {

                }
            }

            // Requested parameters that failed or are not handled simply have no entry in the
            // response.
            return Response;
        }

        /// <summary>
        /// Applies each requested value, records an error for each rejected key, then answers with
        /// the current values of all requested keys.
        /// </summary>
        public static SiteSetParametersResponse SetParameters(SiteSetParametersRequest Request, FENROBEXSite Site)
        {
            SiteSetParametersResponse Response = new SiteSetParametersResponse();
            // Each key is handled on its own: a failure records an error for that key and the loop
            // moves on.
            foreach (KeyValuePair<SiteParameter, object> kvp in Request.Parameters)
            {
                var param = kvp.Key;
                var value = kvp.Value;

                try
                {
                    switch (param)
                    {
                        case SiteParameter.Gen_VirtualName:
                            {
                                // A value of the wrong type is ignored without an error, and the
                                // key is then echoed with its unchanged current value.
                                if ((value is string))
                                {
                                    Site.VirtualName = (string)value;
                                }
                            }
                            break;
                        case SiteParameter.IsOn:
                            {
                                if (value is string)
                                {
                                    // Writes the configuration entry that GetParameters reads back
                                    // for this same key.
                                    Site.SetConfiguration(FENROBEX.Site.Common.Configuration.ConfigParams.SITE_VIRTUAL_NAME, (string)value);
                                }
                            }
                            break;
                        case SiteParameter.Gen_Map:
                            {
                                if (value is byte[])
                                {
                                    // The whole array replaces the current map; null fails the
                                    // type test and is ignored.
                                    Site.Map = (byte[])value;
                                }
                            }
                            break;

                        // Any parameter other than the three above is read-only here, even though
                        // GetParameters can return it.
                        default:
                            Response.SetError(param, "Parameter cannot be changed");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown by a setter is reported as that key's error text.
                    Response.SetError(param, ex.Message);
                }
            }

            // The read-back runs only after every set has been tried, so the returned values
            // reflect all of the changes. It also covers keys that failed or were refused.
            SiteGetParametersRequest getArgs = new SiteGetParametersRequest(Guid.Empty);
            foreach (var param in Request.Parameters.Keys)
            {
                getArgs.AddParameter(param);
            }

            // The read-back goes through the same switch and per-parameter error handling as a
            // plain get request.
            SiteGetParametersResponse parsedParams = GetParameters(getArgs, Site);

            foreach (var valuePair in parsedParams.Parameters)
            {
                // The map is replaced by its byte count, for example a 5000-byte map is echoed as
                // 5000, and a missing map as 0.
                if (valuePair.Key == SiteParameter.Gen_Map)
                {
                    //Can be big, it is more efficient to send the size of the array
                    if (valuePair.Value == null)
                    {
                        Response.SetParameter(valuePair.Key, 0);
                    }
                    else
                    {
                        Response.SetParameter(valuePair.Key, ((byte[])valuePair.Value).Length);
                    }
                }
                else
                {
                    Response.SetParameter(valuePair.Key, valuePair.Value);
                }
            }

            // The response holds both the error entries and the echoed values, so one key can
            // appear in each.
            return Response;
        }
    }
}
