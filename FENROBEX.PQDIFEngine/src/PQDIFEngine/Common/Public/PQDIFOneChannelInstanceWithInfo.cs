/*
 * Bundles one PQDIF channel instance with its definition, shared measurement data, timestamps,
 * chunk and configuration, so these can be passed around as one object. Those references are fixed
 * at construction. Per-channel parameter and value results are appended afterwards through
 * AddParamAndVaue. Data, FrequencyNominal, NumberOfCycles and SampleRate are left for callers to
 * set later.
 */
using System.Collections.Generic;
using FENROBEX.PQDif.Common.Public;
using TelroLor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Configurations;
namespace FENROBEX.PQDIFEngine.Common.Public
{
    public class PQDIFOneChannelInstanceWithInfo
    {
        public PQDIFOneChannelInstance ChannelInstance { get; private set; }
        public PQDIFOneChannelDefinition ChannelDefinition { get; private set; }
        public MeasurementParameterAndValuesContainer BaseData { get; private set; }
        public List<MeasurementParameterAndValues> ParameterAndValue { get; private set; }
        public List<PQZDateTime> Timestamps { get; private set; }
        public ChunkData Chunk { get; private set; }
        public ConfigurationParameterAndValueContainer Configurations { get; private set; }

        /// <summary>
        /// These four can be set after construction, unlike the references above. They keep their
        /// defaults (null or zero) until a caller assigns them.
        /// </summary>
        public List<float> Data { get; set; }
        public double FrequencyNominal { get; set; }
        public uint NumberOfCycles { get; set; }
        public int SampleRate { get; set; }

        public PQDIFOneChannelInstanceWithInfo(PQDIFOneChannelInstance channelInstance, 
            PQDIFOneChannelDefinition channelDefenition,
            MeasurementParameterAndValuesContainer baseData, 
            List<PQZDateTime> timestamps, ChunkData chunk, 
            ConfigurationParameterAndValueContainer configurations)
        {
            // References are stored exactly as passed, nulls included. No copies are made, so
            // later changes to the passed lists show through these properties.
            ChannelInstance = channelInstance;
            ChannelDefinition = channelDefenition;
            BaseData = baseData;
            Timestamps = timestamps;
            Chunk = chunk;
            Configurations = configurations;
            // Starts as an empty list so AddParamAndVaue can append without a null check.
            ParameterAndValue = new List<MeasurementParameterAndValues>();
        }

        public void AddParamAndVaue(MeasurementParameterAndValues parameterAndVal)
        {
            ParameterAndValue.Add(parameterAndVal);
        }
    }

  
}
