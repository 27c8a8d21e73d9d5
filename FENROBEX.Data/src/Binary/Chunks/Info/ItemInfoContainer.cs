using System.Collections.Generic;

namespace FENROBEX.Data.Binary.Chunks.Info
{
    public class ItemInfoContainer
    {
        #region Private Variables
        Dictionary<uint, string> _AdditionalParametersInfoCollection;
        #endregion

        #region Public Properties
        public string FirmwareVersion { get; set; }
        public string SiteName { get; set; }
        public string OperatorName { get; set; }
        public string SiteDescription { get; set; }
        public string CompanyName { get; set; }
        public int NominalFrequency { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add additional parameter information to collection
        /// </summary>
        /// <param name="ParameterCode"></param>
        /// <param name="ParameterValue"></param>
        public void AddAditionalParameterInfo(uint ParameterCode, object ParameterValue)
        {
            //validate parameter
            if (_AdditionalParametersInfoCollection == null)
            {
                // The dictionary is created only on the first add, so a header without extra
                // parameters holds none.
                _AdditionalParametersInfoCollection = new Dictionary<uint, string>();
            }
            //check if key already exsists
            if (!_AdditionalParametersInfoCollection.ContainsKey(ParameterCode))
            {
                //add it to collection
                _AdditionalParametersInfoCollection.Add(ParameterCode, ParameterValue.ToString());
            }

        }
        /// <summary>
        /// Try Get additional parameter information
        /// </summary>
        /// <param name="ParameterCode"></param>
        /// <returns></returns>
        public bool TryGetAdditionalParameterInfo(uint ParameterCode, out object ParameterValue)
        {
            // Set first so the out value is null on every false return.
            ParameterValue = null;
            //check if so key exsist
            if (_AdditionalParametersInfoCollection == null ||
                !_AdditionalParametersInfoCollection.ContainsKey(ParameterCode))
            {
                return false;
            }
            //set parameter
            ParameterValue = _AdditionalParametersInfoCollection[ParameterCode];
            return true;
        }
        #endregion
    }
}
