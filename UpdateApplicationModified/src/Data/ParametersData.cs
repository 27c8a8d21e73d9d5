/*
 * Holds a parameter name with optional quantity and sync-interval strings. Its equality check gets
 * stricter the more of this instance's own fields are filled in.
 */
using System;

namespace UpdateApplicationModified.Data
{
    public class ParametersData
    {
        public string ParameterName { get; set; }

        public string Quantity { get; set; }

        public string SyncInterval { get; set; }

        public ParametersData()
        {

        }

        public ParametersData(string prmName, string qty = "", string syncInterval = "")
        {
            ParameterName = prmName;

            Quantity = qty;

            SyncInterval = syncInterval;
        }

        public override bool Equals(object obj)
        {
            if (obj is ParametersData)
            {

                ParametersData prmDta = (ParametersData)obj;

                // When all three fields are set, each one must match the other instance's field
                // exactly, with case counting.
                if(!string.IsNullOrEmpty(ParameterName) && !string.IsNullOrEmpty(Quantity) && !string.IsNullOrEmpty(SyncInterval))
                    return ParameterName.Equals(prmDta.ParameterName) && Quantity.Equals(prmDta.Quantity) && SyncInterval.Equals(prmDta.SyncInterval);


                // When SyncInterval is empty, only name and quantity are compared, and the other
                // instance's SyncInterval is ignored.
                if (!string.IsNullOrEmpty(ParameterName) && !string.IsNullOrEmpty(Quantity))
                    return ParameterName.Equals(prmDta.ParameterName) && Quantity.Equals(prmDta.Quantity);


                // In the name-only case the test is a case-insensitive substring check in one
                // direction. "temp" matches "Temperature", but "Temperature" does not match
                // "temp".
                if (!string.IsNullOrEmpty(ParameterName))
                    return prmDta.ParameterName != null && prmDta.ParameterName.ToUpper().Contains(ParameterName.ToUpper());

                // A null or empty ParameterName makes the instance equal nothing, not even itself.
                return false;
               
            }
            else
            {
                return false;
            }
        }
    }
}
