/*
 * Reads real-time parameter values from a device over Modbus TCP and returns them keyed by
 * parameter code. Each public method connects the single shared connection, reads, and disconnects
 * in a finally block, so the connection is open only while one of those calls runs. The private
 * readers check IsConnected and so must run between those two steps. Single reads look up the
 * address and size in ParameterCollection and use function code 3 or 4. Group reads bucket the
 * requested codes by group, read each group's function code 4 block in one request, then pick each
 * value out by its index in the group.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Node;
using System.Diagnostics;
using FENROBEX.Logger;
using System.Net.Sockets;


namespace FENROBEX.Node.RealTimeData
{
    public class ModbusProxy
    {
        #region consts
        /// <summary>
        /// The register count for a function code 3 read is the value size divided by this, so a
        /// 4-byte value is read with a count of 1.
        /// </summary>
        const int NUMBER_OF_BYTES_IN_ONE_REGISTER_MODBUS_TYPE_3 = 4; // 1 Register consists of 2 bytes. Modbus type 3 registers consists of 2 registers. 2*2
        /// <summary>
        /// For function code 4 the count is the size divided by 2, so a 4-byte value is read with a
        /// count of 2.
        /// </summary>
        const int NUMBER_OF_BYTES_IN_ONE_REGISTER_MODBUS_TYPE_4 = 2; // Modbus type 4 registers consists of 1 register 2 bytes
        #endregion

        #region data members
        /// <summary>
        /// One connection per proxy, reused by every call and reconnected to whatever IP, port and
        /// slave each public call passes.
        /// </summary>
        ModbusTCP _ModbusConnection;
        /// <summary>
        /// Holds the elapsed time of the last public call that got through its whole read loop;
        /// failed calls leave the previous value.
        /// </summary>
        TimeSpan _LastOperationTime;
        #endregion

        #region ctor/dtor
        public ModbusProxy()
        {
            _ModbusConnection = new ModbusTCP();
            _LastOperationTime = TimeSpan.Zero;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets Calculated parameters values
        /// </summary>
        /// <param name="RequestedParameters"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="SlaveID"></param>
        /// <returns></returns>
        public Dictionary<RealTimeDataParameterCode, Object> GetValuesOneByOne(HashSet<RealTimeDataParameterCode> RequestedParameters, String IP, int Port, int SlaveID)
        {
            // The stopwatch covers the connect and every read, but not the final disconnect.
            Stopwatch s = new Stopwatch();
            s.Start();
            Dictionary<RealTimeDataParameterCode, Object> values = new Dictionary<RealTimeDataParameterCode, Object>();

            try
            {
                this._ModbusConnection.Connect(IP, Port, SlaveID);
                // The input is a HashSet, so no code repeats and values.Add cannot hit a duplicate
                // key. Each code is a separate request, so N parameters cost N round trips.
                foreach (RealTimeDataParameterCode rqParam in RequestedParameters)
                {
                    Object value = this.GetValue(rqParam);
                    values.Add(rqParam, value);
                }
                this._LastOperationTime = s.Elapsed;

            }
            catch (Exception exc)
            {
                // Errors from connecting, reading or an unknown code are wrapped with the original
                // as the inner exception. The finally block still disconnects before the exception
                // leaves.
                throw new Exception("Fail to get parameters values in modbus tcp", exc);
            }
            finally
            {
                this._ModbusConnection.Disconnect();
            }

            return values;
        }

        /// <summary>
        /// Gets Calculated parameters values
        /// </summary>
        /// <param name="RequestedParameters"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="SlaveID"></param>
        /// <returns></returns>
        public Dictionary<RealTimeDataParameterCode, Object> GetValuesByGroup(HashSet<RealTimeDataParameterCode> RequestedParameters, String IP, int Port, int SlaveID)
        {
            Stopwatch s = new Stopwatch();
            s.Start();
            Dictionary<RealTimeDataParameterCode, Object> values = new Dictionary<RealTimeDataParameterCode, Object>();
            // Grouping happens before connecting. Codes missing from ParameterCollection are
            // dropped here, so they are absent from the result rather than raising an error.
            Dictionary<ModbusParameterGroup, HashSet<RealTimeDataParameterCode>> groups = this.GetParameterGroups(RequestedParameters);

            try
            {
                this._ModbusConnection.Connect(IP, Port, SlaveID);

                foreach (KeyValuePair<ModbusParameterGroup, HashSet<RealTimeDataParameterCode>> kvp in groups)
                {
                    List<Object> groupValues = this.GetGroupValues(kvp.Key);
                    // When a group read returns null, that group's parameters are left out of the
                    // result and the loop moves on.
                    if (groupValues != null)
                    {
                        foreach (RealTimeDataParameterCode rqParam in kvp.Value)
                        {
                            ParameterInfo paramInfo;
                            // Every code here got into a group through a successful lookup in
                            // GetParameterGroups, so this lookup repeats one that already
                            // succeeded.
                            if (!ParameterCollection.TryGetParmeter(rqParam, out paramInfo))//should never happen
                            {
                                throw new Exception("Unknown parameter " + rqParam.ToString());
                            }
                            // The index picks one value from the group's block. For example, index
                            // 2 takes the third value read from the group's start address.
                            Object val = groupValues[paramInfo.ParameterIndexInTheGroup];
                            values.Add(rqParam, val);
                        }
                    }
                }
                this._LastOperationTime = s.Elapsed;
            }
            catch (Exception exc)
            {
                throw new Exception("Fail to get parameters values in modbus tcp", exc);
            }
            finally
            {
                this._ModbusConnection.Disconnect();
            }

            return values;
        }

        /// <summary>
        /// begins asynchronis collecting parameters from modbus tcp
        /// </summary>
        /// <param name="RequestedParameters"></param>
        /// <param name="ResponseCallback"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="SlaveID"></param>
        public void BeginGetValues(HashSet<RealTimeDataParameterCode> RequestedParameters, AsyncCallback ResponseCallback, String IP, int Port, int SlaveID)
        {
            // Connects, hands each code to BeginGetValue, then disconnects in finally once the
            // loop has run, in the same order as the synchronous readers.
            Stopwatch s = new Stopwatch();
            s.Start();

            try
            {
                this._ModbusConnection.Connect(IP, Port, SlaveID);
                foreach (RealTimeDataParameterCode rqParam in RequestedParameters)
                {
                    this.BeginGetValue(rqParam, ResponseCallback);
                }
                this._LastOperationTime = s.Elapsed;
            }
            catch (Exception exc)
            {
                throw new Exception("Fail to get parameters values in modbus tcp", exc);
            }
            finally
            {
                this._ModbusConnection.Disconnect();
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// The address of the last connection made, read from the shared ModbusTCP instance.
        /// </summary>
        public String IP
        {
            get { return this._ModbusConnection.IP; }
        }
        #endregion

        #region private methods
        private Object GetValue(RealTimeDataParameterCode RealTimeDataParameterCode)
        {
            // Only valid between Connect and Disconnect inside a public call.
            if (!this._ModbusConnection.IsConnected)
            {
                throw new Exception("Modbus connection must be open.");
            }
            ParameterInfo paramInfo;
            if (!ParameterCollection.TryGetParmeter(RealTimeDataParameterCode, out paramInfo))
            {
                throw new Exception("Unknown parameter " + RealTimeDataParameterCode.ToString());
            }

            Object _value = null;
            try
            {
                int startAd = 0;
                int numOfParams = 0;
                // The parameter's active function code chooses both the address field and the
                // divisor. For example, an 8-byte value gives a count of 2 with code 3 and 4 with
                // code 4.
                switch (paramInfo.ActiveFunctionCode)
                {
                    case ModbusFunctionCode.FunctionCode3:
                        startAd = paramInfo.ModbusFC3StartAddress;
                        numOfParams = paramInfo.ParameterValueSizeInBytes / NUMBER_OF_BYTES_IN_ONE_REGISTER_MODBUS_TYPE_3;
                        break;
                    case ModbusFunctionCode.FunctionCode4:
                        startAd = paramInfo.ModbusFC4StartAddress;
                        numOfParams = paramInfo.ParameterValueSizeInBytes / NUMBER_OF_BYTES_IN_ONE_REGISTER_MODBUS_TYPE_4;
                        break;
                    default:
                        throw new ArgumentException("Not SUpported Function Code");
                }

                Stopwatch s = new Stopwatch();
                s.Start();
                List<Object> values = this._ModbusConnection.GetParameterValues<Object>(startAd, numOfParams, paramInfo.ActiveFunctionCode, paramInfo.ParameterValueType);
                s.Stop();
                // Only the first decoded value is returned, even though numOfParams registers were
                // requested.
                _value = values[0];
            }
            catch (Exception exc)
            {
                // This wrapper sits inside the public method's own wrapper, so a failure surfaces
                // as two nested exceptions.
                throw new Exception("Fail to get parameter value " + RealTimeDataParameterCode.ToString(), exc);
            }
            return _value;
        }

        private List<Object> GetGroupValues(ModbusParameterGroup Group)
        {
            if (!this._ModbusConnection.IsConnected)
            {
                throw new Exception("Modbus connection must be open.");
            }

            List<Object> groupValues;

            try
            {
                // Group reads always use function code 4, whatever each member's
                // ActiveFunctionCode is.
                int startAd = Group.FunctionCode4StartAddress;
                int numOfParams = Group.ParameterValueSizeInBytes / NUMBER_OF_BYTES_IN_ONE_REGISTER_MODBUS_TYPE_4;
                // Registers per value times the number of values. For example, 4-byte values with
                // 5 to read gives 2 times 5, which is 10 registers.
                numOfParams = numOfParams * Group.NumberOfParametersToRead;
                
                Stopwatch s = new Stopwatch();
                s.Start();
                // The result is a list of decoded values in register order. GetValuesByGroup
                // indexes into it by each parameter's ParameterIndexInTheGroup.
                groupValues = this._ModbusConnection.GetParameterValues<Object>(startAd, numOfParams, ModbusFunctionCode.FunctionCode4, Group.ValueType);
                s.Stop();

            }
            catch (Exception exc)
            {
                throw new Exception("Fail to get parameter value " + Group.GroupName.ToString(), exc);
            }
            return groupValues;
        }
        private void BeginGetValue(RealTimeDataParameterCode RealTimeDataParameterCode, AsyncCallback ResponseCallBack)
        {

        }

        private Dictionary<ModbusParameterGroup, HashSet<RealTimeDataParameterCode>> GetParameterGroups(HashSet<RealTimeDataParameterCode> RequestedParameters)
        {
            // Groups are keyed by the ModbusParameterGroup from each code's info, so codes whose
            // infos give equal groups share one bucket and one read.
            Dictionary<ModbusParameterGroup, HashSet<RealTimeDataParameterCode>> groups = new Dictionary<ModbusParameterGroup, HashSet<RealTimeDataParameterCode>>();
            foreach (RealTimeDataParameterCode rqParamCode in RequestedParameters)
            {
                ParameterInfo pi;
                if (ParameterCollection.TryGetParmeter(rqParamCode, out pi))
                {
                    ModbusParameterGroup group = pi.Group;
                    HashSet<RealTimeDataParameterCode> parametersInGroup;
                    // The bucket is created on the first code of each group; later codes in the
                    // same group are added to that set.
                    if (!groups.TryGetValue(group, out parametersInGroup))
                    {
                        parametersInGroup = new HashSet<RealTimeDataParameterCode>();
                        groups.Add(group, parametersInGroup);
                    }
                    parametersInGroup.Add(rqParamCode);
                }
            }

            return groups;
        }
        #endregion
    }
}
