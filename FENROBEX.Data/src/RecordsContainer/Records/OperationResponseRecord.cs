/*
 * Reports the outcome of an operation: its OperationType, the inherited status and a result
 * configuration container. The two constructors differ only in status. One leaves it at
 * PQZStatus.OK through the base; the other takes it as an argument. Both replace a null result
 * container with an empty one. Equals adds type, status and container to the base comparison.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class OperationResponseRecord : FENROBEXStatusRecordeBase
    {
        private OperationType _OperationType;
        private ConfigurationParameterAndValueContainer _OperationConfigurationResult;
        /// <summary>
        /// Starts false in both constructors and is not part of Equals.
        /// </summary>
        public bool IsWirteParameterDetailes { get; set; }

        /// <summary>
        /// Without a status argument, Status starts at PQZStatus.OK through the two-argument base
        /// constructor.
        /// </summary>
        public OperationResponseRecord(Guid? objectID,OperationType operationType, ConfigurationParameterAndValueContainer operationConfigurationResult = null):base(objectID,RecordType.OperationResponse)
        {
            _OperationType = operationType;
            if (operationConfigurationResult == null)
            {
                _OperationConfigurationResult = new ConfigurationParameterAndValueContainer();

            }
            else
            {
                _OperationConfigurationResult = operationConfigurationResult;
            }

            IsWirteParameterDetailes = false;
        }

        public OperationResponseRecord(Guid? objectID, OperationType operationType,PQZStatus responseResult, ConfigurationParameterAndValueContainer operationConfigurationResult = null) : base(objectID, RecordType.OperationResponse,responseResult)
        {
            _OperationType = operationType;
            if (operationConfigurationResult == null)
            {
                _OperationConfigurationResult = new ConfigurationParameterAndValueContainer();

            }
            else
            {
                _OperationConfigurationResult = operationConfigurationResult;
            }
            IsWirteParameterDetailes = false;
        }

        public OperationType OperationType
        {
            get { return _OperationType;}
        }
        public ConfigurationParameterAndValueContainer OperationConfigurationResult
        {
            get { return _OperationConfigurationResult;}
        } 


        public override bool Equals (object obj)
        {
            OperationResponseRecord operationResponseRecord = obj as OperationResponseRecord;
            if (operationResponseRecord == null) {

                return false;

            }

            if (!_OperationType.Equals(operationResponseRecord.OperationType)) {
                return false;
            }

            // Compared here because the base Equals ignores Status.
            if (! Status.Equals(operationResponseRecord.Status))
                return false;
                           

            if (!_OperationConfigurationResult.Equals(operationResponseRecord.OperationConfigurationResult))
                return false;
                
            return base.Equals (operationResponseRecord);

        }

        /// <summary>
        /// Index-only hash, matching the base.
        /// </summary>
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }
    }






}
