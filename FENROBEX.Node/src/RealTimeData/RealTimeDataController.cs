using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Timers;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Node;
using FENROBEX.Node.Common;
using FENROBEX.DAL;


namespace FENROBEX.Node.RealTimeData
{
    /// <summary>
    /// Provides access to real time data via the Modbus proxy.
    /// </summary>
    /// <remarks>
    /// This class represents a controller for managing real-time data retrieval and storage. 
    /// It maintains a collection of parameters and their corresponding values, 
    /// allowing for efficient access and refresh. The controller handles communication with the Modbus server,
    /// ensuring timely updates based on defined refresh intervals.
    /// 
    /// ### Key Components:
    /// - **DAL**: Data Access Layer for reading the configuration.
    /// - **Parameters and Value Cache**: Stores parameter definitions and corresponding values.
    /// 
    /// ### Constructors:
    /// - **RealTimeDataController(IDAL DAL)**: Initializes the controller with a DAL instance.
    /// 
    /// ### Parameter Management:
    /// - **AddParameter**: Methods to add new parameters with maximum values and refresh timeouts.
    /// - **RemoveParameter**: Methods to remove existing parameters by name.
    /// 
    /// ### Value Retrieval:
    /// - **GetLastParameterValue**: Fetches the last value of a specified parameter.
    /// 
    /// ### Internal Operations:
    /// - **UpdateValues**: Triggers value refresh from the Modbus server.
    /// - **TimerTick**: Handles periodic updates based on the timer settings.
    /// - **RefreshParameterCache**: Updates the internal cache of parameters.
    /// - **RefreshMinimumTimeInterval**: Recalculates the minimum refresh interval based on current parameters.
    /// - **RemoveUnusedParameters**: Cleans up parameters that haven't been requested recently.
    /// </remarks>

    public class RealTimeDataController
    {
        private const int DEFAULT_MAX_NUMBER_OF_VALUES = 32;

        private readonly TimeSpan DEFAULT_MINIMUM_UPDATE_TIME = TimeSpan.FromSeconds(2);          // 2 Sec
        private readonly TimeSpan DEFAULT_TIME_TO_DELETE_UNUSED_PARAMETER = TimeSpan.FromMinutes(1);   // Minute

        /// <summary>
        /// Initializes a new instance of the RealTimeDataController class, setting up the necessary components
        /// for managing real-time parameter values and communication with the Modbus server.
        /// </summary>
        ///
        public RealTimeDataController(IDAL DAL)
        {

            _DAL = DAL;

            _ParametersAndValues = new Dictionary<RealTimeDataParameterCode, ParameterData>();
            _ParametersCache = new HashSet<RealTimeDataParameterCode>();
            _RefreshParametersCacheNeeded = true;

            _Proxy = new ModbusProxy();
            _MinRefreshTimeOutInMs = DEFAULT_MINIMUM_UPDATE_TIME;
            _LastCallToRemoveUnused = DateTime.UtcNow;

            _Timer = new System.Timers.Timer();
            _Timer.Elapsed += new ElapsedEventHandler(TimerTick);
            // The first interval is the 2-second default. AddParameter lowers it when a parameter
            // needs faster refreshes.
            _Timer.Interval = DEFAULT_MINIMUM_UPDATE_TIME.TotalMilliseconds;
            _Timer.Start();
        }

        /// <summary>
        /// Adds a new parameter to the collection with specified settings.
        /// </summary>
        /// <param name="ParamName">The name of the parameter to be added.</param>
        /// <param name="MaxNumberOfValues">The maximum number of stored values for the parameter.</param>
        /// <param name="RefreshTimeOutInMs">The refresh timeout in milliseconds for the parameter.</param>
        /// <exception cref="System.Exception">Thrown when attempting to add an already existing parameter.</exception>
        public void AddParameter(RealTimeDataParameterCode ParamName, int MaxNumberOfValues, TimeSpan RefreshTimeOutInMs)
        {
            ParameterData p;
            lock (_ParametersAndValues)
            {
                if (_ParametersAndValues.ContainsKey(ParamName))
                    throw new System.Exception("Parameter allrady exist");
                else 
                { 
                    p = new ParameterData(ParamName, MaxNumberOfValues, RefreshTimeOutInMs);
                    _ParametersAndValues.Add(ParamName, p);

                    if (RefreshTimeOutInMs < _MinRefreshTimeOutInMs)
                    {
                        _MinRefreshTimeOutInMs = RefreshTimeOutInMs;
                    }
                    // The interval only shrinks here. A larger timeout never slows the timer below
                    // the current minimum, which starts at 2 seconds.
                    _Timer.Interval = _MinRefreshTimeOutInMs.TotalMilliseconds;

                    _RefreshParametersCacheNeeded = true;
                } // end else
            } // end lock
        } // end AddParameter

        /// <summary>
        /// Adds new parameters to the collection with specified refresh timeout.
        /// </summary>
        /// <param name="ParamsName">The set of parameter codes to be added.</param>
        /// <param name="NumberOfValues">The number of stored values for each parameter.</param>
        /// <param name="RefreshTimeOutInMs">The refresh timeout in milliseconds for the parameters.</param>
        public void AddParameter(HashSet<RealTimeDataParameterCode> ParamsName, int NumberOfValues, TimeSpan RefreshTimeOutInMs)
        {
            foreach (RealTimeDataParameterCode code in ParamsName)
                AddParameter(code, NumberOfValues, RefreshTimeOutInMs); 
       
        } // end AddParameter

        /// <summary>
        /// Removes a parameter from the collection based on its name.
        /// </summary>
        /// <param name="ParamsName">The name of the parameter to be removed.</param>
        public void RemoveParameter(RealTimeDataParameterCode ParamsName)
        {
            lock (_ParametersAndValues)
            {
                _ParametersAndValues.Remove(ParamsName);
                _RefreshParametersCacheNeeded = true;
                // This recomputes the minimum from the remaining parameters but does not set
                // _Timer.Interval, so the running interval stays as it was. With no parameters
                // left the minimum becomes TimeSpan.MaxValue.
                RefreshMinimumTimeInterval();
            }
        } // end RemoveParameter 

        /// <summary>
        /// Removes a set of parameters from the collection based on their names.
        /// </summary>
        /// <param name="ParamsName">The set of parameter codes to be removed.</param>
        public void RemoveParameter(HashSet<RealTimeDataParameterCode> ParamsName)
        {
            lock (_ParametersAndValues)
            {
                foreach (RealTimeDataParameterCode code in ParamsName)
                {
                    // The inner call takes the same lock again. Monitor locks are reentrant, so
                    // the whole set is removed as one step that other threads cannot interleave
                    // with.
                    RemoveParameter(code);
                }
            } // end lock
        } // end RemoveParameter

        /// <summary>
        /// Callback method to create signal once the new value has been written to Real Time Data
        /// </summary>
        /// <param name="obj">The RealTimeDataResponseObject received from the server</param>
        internal void CBUpdateValue(object obj)
        {
            RealTimeDataResponseObject CallbackArgs = obj as RealTimeDataResponseObject;
            RealTimeDataParameterCode paramName = CallbackArgs.ParameterName;
            byte[] buffer = CallbackArgs.Buffer;
            int numOfRegistersToRead = CallbackArgs.NumOfRegistersToRead; 
            int numberOfBytesInAnswer = CallbackArgs.NumberOfBytesInAnswer;
            ValueType valueType = CallbackArgs.ParameterValueType;
            ModbusFunctionCode modbusType = CallbackArgs.ModbusType;
            DateTime valueTimeUTC = CallbackArgs.ValueTime;

            // Convert the response from bytes to a string.
            string UnhandledResponse = BitConverter.ToString(buffer);
            // Remove the '-' char from the response string.
            string HandledResponse = UnhandledResponse.Replace("-", "");

            // A Modbus exception reply carries no register data, so it is rejected before any
            // slicing.
            if (ModbusTCP.TestException(HandledResponse, modbusType))
                throw new System.Exception("The result is exception");

            object[] Results = new object[numOfRegistersToRead];

            // Cut each result from the hex string. The first 9 bytes of the response are skipped (18 hex chars,
            // since every byte is written as 2 hex chars). The length is 2 times the number of bytes in answer.
            for (int i = 0; i < numOfRegistersToRead; ++i)
            {
                string FormattedResult = "";
                // Each register value starts after an 18-hex-char header (9 bytes) and is 2 *
                // numberOfBytesInAnswer chars wide. With 2 bytes per value, register i starts at
                // 18 + 4*i, so register 1 is read from index 22, length 4. A shorter buffer than
                // this makes Substring throw.
                FormattedResult += HandledResponse.Substring(18 + 2 * numberOfBytesInAnswer * i, 2 * numberOfBytesInAnswer);
                // After we treat a single result we convert it.
                Results[i] = ModbusTCP.ConvertToDecimalValue(FormattedResult, valueType);
            }
            // All registers are decoded, but only the first one is stored as the parameter's
            // value.
            object value = Results[0];

            //Update new value to ParametersAndValues
            ParameterData p;
            // This lookup does not take the dictionary lock, and the parameter may have been
            // removed since the request, in which case the response is dropped.
            if (_ParametersAndValues.TryGetValue(paramName, out p))
                p.SetValue(value, valueTimeUTC);
        }

        /// <summary>
        /// Retrieves the last recorded value for a specified parameter.
        /// </summary>
        /// <param name="ParamName">The name of the parameter for which to retrieve the last value.</param>
        /// <returns>A ValueAndTimeObject containing the last value and its timestamp, or null if not found.</returns>
        public ValueAndTimeObject GetLastParameterValue(RealTimeDataParameterCode ParamName)
        {
            ValueAndTimeObject ResultValue = null;
            ParameterData p;
            lock (_ParametersAndValues)
            {
                //get or create parameter
                if (!_ParametersAndValues.TryGetValue(ParamName, out p))
                    AddParameter(ParamName, DEFAULT_MAX_NUMBER_OF_VALUES, DEFAULT_MINIMUM_UPDATE_TIME);
                else
                    ResultValue = p.GetLastValue();                
            }            
            return ResultValue;
        } // end GetLastParameterValue    

        /// Getter methods
        public string IP
        {
            get
            {
                return _Proxy.IP;
            }
        }


        // -------- Private Methods --------

        /// <summary>
        /// Initiates a value refresh from the Modbus server and updates the internal storage.
        /// </summary>
        private void UpdateValues()
        {
            try
            {
                // Stopping the timer so next update will not occur until all parameters have been refreshed once
                // This way only one refresh iteration will happen at any time                
                _Timer.Stop();
                RefreshParameterCache();
                //Check if we have something to update
                if (_ParametersCache.Count > 0)
                {
                    // Refresh is happening with a seperate thread 
                    //it contact the modbus server with a call to GetValuesByGroup and add the new value to _ParametersAndValues 
                    string ModbusConfiguration = _DAL.Configuration.GetConfiguration<string>(Common.Configuration.ConfigParams.RealTimeDataModbusSource.ToString());
                    // With no configuration nothing is read this tick, and the loop retries on the
                    // next tick.
                    if (ModbusConfiguration != null)
                    {
                        //Get configuration
                        string[] configParts = ModbusConfiguration.Split(':');
                        string ip = configParts[0];
                        int port, nSlave;
                        if (!Int32.TryParse(configParts[1], out port))
                            throw new ArgumentException("Failed to pars modbus port");
                        if (!Int32.TryParse(configParts[2], out nSlave))
                            throw new ArgumentException("Failed to pars modbus slave id");
                        //REQ parameters
                        Dictionary<RealTimeDataParameterCode, object> response = _Proxy.GetValuesByGroup(_ParametersCache, ip, port, nSlave);
                        //RES parameters
                        DateTime requestTime = DateTime.UtcNow;
                        object value;
                        //Update response
                        foreach (RealTimeDataParameterCode code in _ParametersCache)
                        {
                            lock (_ParametersAndValues)
                            {
                                // The lock covers the response lookup and AddValue, so a parameter
                                // removed since the request is simply skipped by its TryGetValue.
                                if (!response.TryGetValue(code, out value))
                                    continue;
                                AddValue(code, value, requestTime);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The timer must restart even when reading or parsing throws, otherwise updates
                // would stop for good.
                _Timer.Start();
            }
        }

        /// <summary>
        /// Adds a new value for a specific parameter to the internal storage.
        /// </summary>
        /// <param name="ParamName">The name of the parameter for which to add the value.</param>
        /// <param name="Value">The value to add.</param>
        /// <param name="ValueTime">The timestamp of the value being added.</param>
        private void AddValue(RealTimeDataParameterCode ParamName, object Value, DateTime ValueTime)
        {
            ParameterData p;
            if (_ParametersAndValues.TryGetValue(ParamName, out p))
                p.SetValue(Value, ValueTime);
        } // end AddValue

        /// <summary>
        /// Handles the timer tick event, initiating value updates and cleaning up unused parameters.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="e">An ElapsedEventArgs that contains the event data.</param>
        private void TimerTick(Object source, ElapsedEventArgs e)
        {
            // This count is read without the lock. It only serves as a cheap check for whether
            // there is anything to do.
            if (_ParametersAndValues.Count > 0)
            {
                UpdateValues();
                TimeSpan tspan = (DateTime.UtcNow - _LastCallToRemoveUnused);
                // The cleanup runs at most about once a minute and only piggybacks on a tick. If
                // the dictionary is empty, no ticks do any work and nothing is cleaned.
                if (tspan.TotalMilliseconds > DEFAULT_TIME_TO_DELETE_UNUSED_PARAMETER.TotalMilliseconds)
                {
                    RemoveUnusedParameters();
                }
            }

        } // end TimerTick

        /// <summary>
        /// Refreshes the cache of parameters if needed, ensuring thread safety while updating.
        /// </summary>
        private void RefreshParameterCache()
        {
            // The flag is checked before taking the locks, so a tick with no changes skips the
            // rebuild. A change that lands right after this check is picked up on the next tick.
            if (!_RefreshParametersCacheNeeded)
                return;
            lock (_ParametersAndValues)
            {
                lock (_ParametersCache)
                {
                    _ParametersCache.Clear();
                    // populate refresh cache
                    foreach (RealTimeDataParameterCode code in _ParametersAndValues.Keys)
                        _ParametersCache.Add(code);
                    // The flag is cleared inside the dictionary lock. An add or remove made under
                    // that lock cannot be lost between the copy and the clear.
                    _RefreshParametersCacheNeeded = false;
                }
            }
        } // end RefreshParameterCache

        /// <summary>
        /// Updates the minimum refresh timeout based on the current set of parameters.
        /// </summary>
        private void RefreshMinimumTimeInterval()
        {
            lock (_ParametersAndValues)
            {
                _MinRefreshTimeOutInMs = TimeSpan.MaxValue;
                foreach (ParameterData p in _ParametersAndValues.Values)
                    if (p.TimeToRefreshInMs < _MinRefreshTimeOutInMs)
                        _MinRefreshTimeOutInMs = p.TimeToRefreshInMs;
            }
        } // end RefreshMinimumTimeInterval

        /// <summary>
        /// Removes parameters that have not been accessed for a specified duration.
        /// </summary>
        private void RemoveUnusedParameters()
        {
            // The time is stamped before the scan, so the next cleanup is due one minute after
            // this one started.
            _LastCallToRemoveUnused = DateTime.UtcNow;            
            ParameterData p;
            lock (_ParametersAndValues)
            {                
                // The keys are copied first because removing entries while enumerating the
                // dictionary would invalidate the enumerator.
                List<RealTimeDataParameterCode> Keys = new List<RealTimeDataParameterCode>(_ParametersAndValues.Keys);
                foreach (RealTimeDataParameterCode key in Keys)
                {
                    p = _ParametersAndValues[key];
                    // The age is taken from the last time a value was requested, not the last time
                    // it was refreshed. A parameter that is refreshed but never read is still
                    // dropped after a minute.
                    if (DateTime.UtcNow - p.LastTimeRequested >= DEFAULT_TIME_TO_DELETE_UNUSED_PARAMETER)
                    {
                        _ParametersAndValues.Remove(key);
                        _RefreshParametersCacheNeeded = true;
                    } // end if
                } // end foreach               
            } // end lock
        } // end RemoveUnusedParameters



        /// Data members
        Dictionary<RealTimeDataParameterCode, ParameterData> _ParametersAndValues;
        /// <summary>
        /// This is a snapshot of the dictionary keys that the update pass iterates without holding
        /// the dictionary lock. It is rebuilt only when _RefreshParametersCacheNeeded is set.
        /// </summary>
        HashSet<RealTimeDataParameterCode> _ParametersCache;
        // Accessed by update thread read, and various other threads write
        volatile bool _RefreshParametersCacheNeeded;

        /// <summary>
        /// Responsible for communicating with the Modbus server
        /// </summary>
        ModbusProxy _Proxy;

        /// <summary>
        /// Saved objects needed for timer
        /// </summary>
        TimeSpan _MinRefreshTimeOutInMs;
        System.Timers.Timer _Timer;

        /// <summary>
        /// Time of last call to RemoveUnusedParameters method
        /// </summary>
        DateTime _LastCallToRemoveUnused;

        /// <summary>
        /// Data Access Layer
        /// </summary>
        IDAL _DAL;
    } // end class
} // end namespace fenrobex.node.RealTimeData
