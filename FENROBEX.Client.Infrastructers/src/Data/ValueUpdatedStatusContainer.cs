/*
 * Pairs a value with its update status and the key of the server it came from, and only Status and
 * ServerKey can change after construction.
 */
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class ValueUpdatedStatusContainer<T>
    {
        public ValueUpdatedStatusContainer(T value, DataUpdatedStatus status, ServerCompositeKey sk)
        {
            Status = status;
            Value = value;
            ServerKey = sk;
        }

        public T Value { get; private set; }

        public DataUpdatedStatus Status { get; set; }

        public ServerCompositeKey ServerKey { get; set; }
    }
}
