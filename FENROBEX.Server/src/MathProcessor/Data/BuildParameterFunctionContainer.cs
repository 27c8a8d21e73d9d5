/*
 * Groups six inputs into one struct so they travel together as a single argument: a data object, a
 * dictionary of calculated results keyed by parameter, a signal identifier, the parameter, a
 * DC-inclusion flag and a nominal frequency value.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using System.Collections.Generic;

namespace FENROBEX.Server.MathProcessor.Data
{
    public struct BuildParameterFunctionContainer
    {
        public MathProcessorDataObject DataObject;
        /// <summary>
        /// Dictionary is a reference type, so every copy of this struct points at the same
        /// dictionary, and entries added through one copy are visible through all the others.
        /// </summary>
        public Dictionary<StandardMeasurementParameter, ICalculatedData> TempCalculatedParameters;
        public SignalIdentifier SignalID;
        public StandardMeasurementParameter Parameter;
        public bool IsIncludeDCInCalc;
        public BaseFrequencyEnum FreqSystemNominal;
       
      

        /// <summary>
        /// Copies each argument into its field with no checks, so null references and default enum
        /// values pass through as given.
        /// </summary>
        public BuildParameterFunctionContainer(

            MathProcessorDataObject dataObject
            ,Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters
            ,SignalIdentifier signalID
             ,StandardMeasurementParameter parameter
            , bool isIncludeDCInCalc
            ,BaseFrequencyEnum freq
        )
        {
            DataObject = dataObject;
            TempCalculatedParameters = tempCalculatedParameters;
            SignalID = signalID;
            Parameter = parameter;
            IsIncludeDCInCalc = isIncludeDCInCalc;
            FreqSystemNominal = freq;
        }
    }
}
