using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.Reports;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Parameters of a report job: which report to build, its parameter values, the output format
    /// and whether to wait for the data of the period.
    /// </summary>
    [Serializable]
    [DataContract]
    public class JobReportParameters : JobParametersBase
    {
        private ReportInfo _ReportInformation;
        private List<ReportParamValue> _ParameterValues;
        private string _ReportOutputFormat;
        private bool _DoWaitForData;

        [DataMember]
        public ReportInfo ReportInformation
        {
            get { return _ReportInformation; }
            set { _ReportInformation = value; }
        }

        [DataMember]
        public List<ReportParamValue> ParameterValues
        {
            get
            {
                if (_ParameterValues == null)
                    _ParameterValues = new List<ReportParamValue>();
                return _ParameterValues;
            }
            set { _ParameterValues = value; }
        }

        [DataMember]
        public string ReportOutputFormat
        {
            get { return _ReportOutputFormat; }
            set { _ReportOutputFormat = value; }
        }

        [DataMember]
        public bool DoWaitForData
        {
            get { return _DoWaitForData; }
            set { _DoWaitForData = value; }
        }
    }
}
