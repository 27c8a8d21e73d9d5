using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.Common.Data.FromStorage
{
    /// <summary>
    /// Interface for getting tolerance data from disk, one OBJECT in that class is a collection of values, and NOT a single value
    /// After getting data into this object - it will answer queries for data.
    /// </summary>
    public interface IDALToleranceRecord
    {
        /// <summary>
        /// Values for one parameter are passed per call; each list entry is expected to line up
        /// with the same index in the time vectors.
        /// </summary>
        void SetToleranceValues(BinaryParameter Parameter, List<float> Data);
        /// <summary>
        /// The three lists are parallel: index i gives the start, end and cycle count of the same
        /// interval.
        /// </summary>
        void SetTimeVector(List<long> StartTime, List<long> EndTime, List<int> NumberOfCycles);

        void SetFactorValues(BinaryParameter Parameter, List<float> Data);
    }

    /// <summary>
    /// Interface for getting Flickering data from disk, one OBJECT in that class is a collection of values, and NOT a single value
    /// After getting data into this object - it will answer queries for data.
    /// </summary>
    public interface IDALFlickeringRecord
    {
        /// <summary>
        /// One call per phase; values align by index with the time vector.
        /// </summary>
        void SetFlickeringValues(CodesPhase Paramater, List<float> Values);
        /// <summary>
        /// Parallel lists: each time entry has the flickering type at the same index.
        /// </summary>
        void SetTimeVector(List<long> Time, List<FlickeringType> FlickeringType);

    }

    /// <summary>
    /// Interface for getting Compliance data from disk, one OBJECT in that class is a collection of values, and NOT a single value
    /// After getting data into this object - it will answer queries for data.
    /// </summary>
    public interface IDALComplianceRecord
    {
        /// <summary>
        /// Parallel lists: end time and duration at the same index describe one interval.
        /// </summary>
        void SetTimeVectors(List<long> EndTime, List<int> DurationInSeconds);
        /// <summary>
        /// Parallel lists: each byte array is read with the version and standard at the same index.
        /// </summary>
        void SetComplianceVector(List<byte[]> BytesArray, List<byte> Version, List<CodeComplianceStandard> Standard);
        void SetRunning(List<bool> Running);

    }

    /// <summary>
    /// Interface for getting Energy data from disk, one OBJECT in that class is a collection of values, and NOT a single value
    /// After getting data into this object - it will answer queries for data.
    /// </summary>
    public interface IDALEnergyRecord
    {
        /// <summary>
        /// One call per energy type; values align by index with the start and end times.
        /// </summary>
        void SetEnergyValues(EnergyType Paramater, List<float> Values);
        void SetTimeVector(List<long> StartTime, List<long> EndTime);
    }

    /// <summary>
    /// Interface for getting Temperature data from disk, one OBJECT in that class is a collection of values, and NOT a single value
    /// After getting data into this object - it will answer queries for data.
    /// </summary>
    public interface IDALTemperatureRecord
    {
        /// <summary>
        /// One call per parameter; values align by index with the time list.
        /// </summary>
        void SetTemperatureValues(Server.Common.Data.Enums.TemperatureParameter prmParamater, List<float> prmValues);
        void SetTimeVector(List<long> prmTime);
    }
}
