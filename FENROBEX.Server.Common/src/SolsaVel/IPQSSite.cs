using System;
using System.Collections.Generic;
using System.ServiceModel;

using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Reports;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Site contract. Only Request, GetComponents and GetReportParameters are service operations;
    /// the parameter members have no OperationContract.
    /// </summary>
    [ServiceContractAttribute(Namespace = "FENROBEXServer")]
    public interface IPQSSite
        : ISolsaVelBase
    {
        /// <summary>
        /// Requests:
        /// find.annotations: Get the dictionary of annotation data, keyed by site's physical name,
        /// for every site in the current time model range(s).
        /// find.location.info: Get the dictionary of location data, keyed by ZoneTimeLocation's
        /// physical name, for every site in the current time model range(s).
        /// find.substations: Get the dictionary of substation data, keyed by site's physical name,
        /// for every site in the current time model range(s).
        /// find.sites: Get the dictionary of substation data, keyed by site's ID, for every site in the current time model range(s).
        /// find.generic.sites: Get the dictionary of substation data, keyed by site's ID, for every non-utility site in the current time model range(s).
        /// find.channel.by.reference: Get the meta-data object associated with the specified metering point reference. Not found if it doesn't exist.
        /// find.id.by.reference: Get the ID associated to the passed metering point reference. Not found if it doesn't exist.
        /// find.harmonics: Get the available harmonics in this site.
        /// find.flicker.channels: Get the available flicker channels in this site.
        /// find.events: Get available events for a site.
        /// find.uncompressed.waveforms: Get available uncompressed waveforms.
        /// find.compressed.waveforms: Get available compressed waveforms.
        /// find.compressed.waveforms.metadata: Get available compressed waveheight data.
        /// find.compressed.waveheights: Get available compressed waveheight data.
        /// find.highres.compressed.waveforms: Get available highres compressed waveforms metadata.
        /// find.highres.compressed.uncompressed.waveforms: Get available highres uncompressed waveforms metadata.
        /// find.highres.compressed.waveheights: Get available highres compressed waveheight metadata.
        /// find.waveforms.metadata: Get available waveforms metadata.
        /// "data.waveform.by.id": Gets waveform data for a specific ID and data type
        /// "data.waveform.periodic": Gets Waveform data for time range based on type of data
        /// "data.waveform.nearest.time.range": Gets Waveform data for the nearest time range based on type of data on/around day
        /// "data.event": Get Event from Database
        /// "get.channel.names": Gets a list of all channel names for a specific montior
        /// "data.reference.active": Gets All Channels and Time Series Streams for meters in this site/node/server
        /// "data.instruments.periodic": Gets Instrumentation Channels for site/node/server
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        string Request(string Request);

        /// <summary>
        /// Called to Get Components
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        List<ISolsaVelBase> GetComponents();

        #region [ Parameter Operations ]

        /// <summary>
        /// Called to Get a Site Parameter
        /// </summary>
        object GetParameter(SiteParameter Parameter);

        /// <summary>
        /// Called to Get Parameters in a collection
        /// </summary>
        Dictionary<SiteParameter, object> GetParameters(List<SiteParameter> Parameters);

        /// <summary>
        /// Called to Set a Site Parameter
        /// </summary>
        object SetParameter(SiteParameter Parameter, object Value);

        /// <summary>
        /// Called to Set Parameters in a collection
        /// </summary>
        Dictionary<SiteParameter, object> SetParameters(Dictionary<SiteParameter, object> Parameters);

        /// <summary>
        /// Called to Request a Site Operation
        /// </summary>
        object RequestOperation(OperationRequestType OperationType, Dictionary<String, object> Parameters);

        #endregion

        /// <summary>
        /// Returns the parameters of the report for the component named by physicalName.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        ICollection<ReportParameter> GetReportParameters(string physicalName, ReportInfo report);
    }
}
