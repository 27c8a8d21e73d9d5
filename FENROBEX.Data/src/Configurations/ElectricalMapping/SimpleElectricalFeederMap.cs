using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ElectricalMapping
{
    /// <summary>
    /// Contains feeders, with their names and network ids.
    /// </summary>
    public class SimpleElectricalFeederMap
    {
        // feederID, (name, networkId)
        private Dictionary<uint, System.Tuple<string, uint>> _rawData;

        /// <summary>
        /// Throws if the instance was built with a null dictionary, although IsEmpty allows for
        /// that case.
        /// </summary>
        public int FeedersCount { get { return _rawData.Count; } }

        /// <summary>
        /// Create instance with raw data received.
        /// </summary>
        /// <param name="rawData"></param>
        public SimpleElectricalFeederMap(Dictionary<uint, System.Tuple<string, uint>> rawData)
        {
            // Keeps the caller's dictionary by reference, so later changes by the caller show up
            // here.
            this._rawData = rawData;
        }

        /// <summary>
        /// Returns a set of feeders IDs.
        /// </summary>        
        public HashSet<uint> GetFeedersIDs()
        {
            return new HashSet<uint>(this._rawData.Keys);
        }

        /// <summary>
        /// Returns a set of feeders with their names. 
        /// </summary>
        public Dictionary<uint, string> GetFeedersIDsWithNames()
        {
            Dictionary<uint, string> ret = new Dictionary<uint, string>();
            foreach(var value in this._rawData)
            {
                // Names are copied as stored, including null or empty ones.
                ret.Add(value.Key, value.Value.Item1);
            }

            return ret;
        }

        /// <summary>
        /// Takes feeder ID and returns its name if found
        /// </summary>        
        public Boolean TryGetFeederName(uint feederID, out string feederName)
        {
            Boolean found = false;
            System.Tuple<string,uint> feederName2;
            if (this._rawData.TryGetValue(feederID, out feederName2))
            {
                // A feeder present with a null or empty name is reported as not found, and the
                // output is set to string.Empty.
                if (!string.IsNullOrEmpty(feederName2.Item1))
                {
                    found = true;
                    feederName = feederName2.Item1;
                }
                else
                {
                    feederName = string.Empty;
                }
            }
            else
            {
                feederName = string.Empty;
            }
            return found;
        }

        public uint GetFeederNetwork(uint feederID)
        {
            System.Tuple<string,uint> fName;
            if (this._rawData.TryGetValue(feederID, out fName))
            {
                return fName.Item2;
            }
            // 0 is returned both for an unknown feeder and for one stored with network 0.
            return 0;
        }

        /// <summary>
        /// Returns true if no data is present.
        /// </summary>
        public bool IsEmpty()
        {
            return this._rawData == null || this._rawData.Count == 0;
        }
        /// <summary>
        /// Receives network ID and return all feeders that belong to this network
        /// </summary>        
        public bool TryGetFeeders(uint network, out List<uint> networkFeeders)
        {
            networkFeeders = new List<uint>();
            foreach(var value in this._rawData)
            {
                if (value.Value.Item2 == network)
                {
                    networkFeeders.Add(value.Key);
                }
            }
            // The list is always non-null, and it is empty when the result is false.
            return networkFeeders.Count > 0;
        }
    }
}
