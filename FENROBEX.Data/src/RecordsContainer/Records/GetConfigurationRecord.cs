using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// Asks the instant values of the given configuration parameters of an object (null: the server itself); it goes
    /// out as an instant-configuration request. IsCountParameters tells the count parameters (number of elements,
    /// transformers, customers) from the other ones.
    /// </summary>
    public class GetConfigurationRecord : GetInstantConfigurationRecord
    {
        public bool IsCountParameters { get; private set; }

        public GetConfigurationRecord(Guid? objectID, bool isCountParameters, IEnumerable<ConfigurationParameterBase> requestedParameters)
            : base(objectID, requestedParameters)
        {
            IsCountParameters = isCountParameters;
        }
    }
}
