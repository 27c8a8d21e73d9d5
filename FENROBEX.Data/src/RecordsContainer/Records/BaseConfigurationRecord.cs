/*
 * Configuration record for a start and end time that maps each moment a configuration was applied
 * to the parameters and values set then. Entries are added by timestamp, read raw or in ascending
 * tick order, and cleared in place.
 */
using FENROBEX.Data.Configurations;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class BaseConfigurationRecord : FENROBEXRecordBase
    {
        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }

        public Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> TimeToConfigurationContainerDictionary { get; set; } // key = time of configuration was done value = configuration params and values

        public BaseConfigurationRecord(Guid? objectID, PQZDateTime startTime, PQZDateTime endTime)
            : base(objectID, RecordType.BaseConfiguration)
        {
            StartTime = startTime;
            EndTime = endTime;
            TimeToConfigurationContainerDictionary = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
        }

        /// <summary>
        /// Stores the given dictionary itself, so the caller and this record share it.
        /// </summary>
        public BaseConfigurationRecord(Guid? objectID, PQZDateTime startTime, PQZDateTime endTime, Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> timeToConfigurationListDictionary)
            : base(objectID, RecordType.BaseConfiguration)
        {
            StartTime = startTime;
            EndTime = endTime;
            TimeToConfigurationContainerDictionary = timeToConfigurationListDictionary;
        }

        public void AddConfigurations(PQZDateTime timeStamps, ConfigurationParameterAndValueContainer configuraions)
        {
            // Dictionary.Add throws if a configuration is already stored for the same timestamp.
            TimeToConfigurationContainerDictionary.Add(timeStamps, configuraions);
        }

        /// <summary>
        /// Iterator: the keys are copied and sorted ascending by TicksTelroLor when enumeration
        /// begins, so adding entries midway does not throw, but a key removed before it is reached
        /// would.
        /// </summary>
        public IEnumerable<KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer>> GetValuesSortedByTime()
        {
            List<PQZDateTime> listKeys = new List<PQZDateTime>(TimeToConfigurationContainerDictionary.Keys);
            listKeys = listKeys.OrderBy(p => p.TicksTelroLor).ToList();

            foreach (PQZDateTime key in listKeys)
            {
                yield return new KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer>(key, TimeToConfigurationContainerDictionary[key]);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> GetConfigurations()
        {
            return TimeToConfigurationContainerDictionary;
        }

        public int NumberOfEntries
        {
            get
            {
                return TimeToConfigurationContainerDictionary.Count;
            }
        }

        public void ClearConfigurationContainer()
        {
            TimeToConfigurationContainerDictionary.Clear();
        }
    }
}
