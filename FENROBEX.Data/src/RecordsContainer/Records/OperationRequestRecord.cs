/*
 * Requests an operation of one OperationType on a target object, with its arguments in a
 * configuration container. A null container becomes an empty one. Both properties are get-only, so
 * OperationConfiguration is never null after construction. Equality adds the type and container to
 * the base fields.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class OperationRequestRecord : FENROBEXRecordBase
    {             
        public OperationRequestRecord(Guid? objectID, OperationType operationType, ConfigurationParameterAndValueContainer operationConfiguration):base(objectID, RecordType.OperationRequest)
        {
            OperationType = operationType;
            if (operationConfiguration == null) {
                OperationConfiguration = new ConfigurationParameterAndValueContainer ();

            } else {
                OperationConfiguration = operationConfiguration;
            }
        }
        public OperationType OperationType { get; }
        public ConfigurationParameterAndValueContainer OperationConfiguration { get; }
        /// <summary>
        /// With a non-null container, this reduces to Count == 0; for example, a record built with
        /// a null configuration reports true.
        /// </summary>
        public bool IsNullOrEmpty => OperationConfiguration == null || OperationConfiguration.Count == 0;

        public override bool Equals (object obj)
        {
            OperationRequestRecord operationRequestRecord = obj as OperationRequestRecord;
            if (operationRequestRecord == null) {

                return false;
            }

            if (!OperationType.Equals(operationRequestRecord.OperationType)) {
                return false;

            }

            // Containers compare through ConfigurationParameterAndValueContainer.Equals.
            if (!OperationConfiguration.Equals(operationRequestRecord.OperationConfiguration))
                return false;
                
            return base.Equals (operationRequestRecord);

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
