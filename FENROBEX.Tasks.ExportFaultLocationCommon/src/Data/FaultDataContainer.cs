/*
 * Collects the inputs and results of one fault-location run: the two measurement points and their
 * waveform data, line and source impedances, line length, frequency, report times and the detected
 * fault events. The parameterless constructor sets up a single-section line with one default
 * impedance, and the length helpers test for that case. The helper methods derive the averaged
 * distance, resistance, report index window, fault type and fault length from DetectedFaults.
 * Several of them read the first or last event, so they expect a non-empty list.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public class FaultDataContainer
    {
        private const double PERCENTAGE_OF_AVG_VALUE_DISTANCE = 0.05;

        public Dictionary<Guid, Dictionary<PQEvent, ListValuesContainer<string>>> CompToFaultEventsInTimeRange { get; set; } = new Dictionary<Guid, Dictionary<PQEvent, ListValuesContainer<string>>>();
        
        public Dictionary<Guid, string> LocalServerCompIDToComponentVirtualName { get; set; } = new Dictionary<Guid, string>();
        
        public double LocationCorrection { get; set; } = double.NaN;

        public HashSet<TagConfigEnum> AdditionalDeltaChannelsToDisplayInReport { get; set; } = new HashSet<TagConfigEnum>();

        public List<uint> DigitalInputChannelsToDisplayInReport { get; set; } = new List<uint>();

        /// <summary>
        /// LineImpedances starts with one default Impedance, so GetLineLength and GetFaultLength
        /// use Line_Length until more sections are added. The trigger type starts as Immediate with
        /// an empty event name.
        /// </summary>
        public FaultDataContainer()
        {
            LineImpedances = new List<Impedance>();
            LineImpedances.Add(new Impedance());
            SImpedance = new Impedance();
            RImpedance = new Impedance();

            SourceData = new WaveformDataObject();
            RData = new WaveformDataObject();

            SourceMeasurementPoint = new MeasurementPointBaseInfo();
            RMeasurementPoint = new MeasurementPointBaseInfo();

            TriggerType = TaskTriggerType.Immediate;
            TriggeredEventName = string.Empty;
        }

        public string LineName { get; set; }
        /// <summary>
        /// Copies only the measurement points, client offset, impedances, line length, fault type
        /// and frequency; waveform data, detected faults, times and every other member keep their
        /// default values. The LineImpedances list is assigned, not cloned, so both containers
        /// share one list.
        /// </summary>
        public FaultDataContainer(FaultDataContainer other)
        {
            SourceMeasurementPoint = other.SourceMeasurementPoint;
            RMeasurementPoint = other.RMeasurementPoint;
            ClientOffset = other.ClientOffset;

            LineImpedances = other.LineImpedances;
            SImpedance = other.SImpedance;
            RImpedance = other.RImpedance;
            Line_Length = other.Line_Length;
            FaultType = other.FaultType;
            Frequency = other.Frequency;
        }

        public int MultiSectionFaultIndex { get; set; }
        public MeasurementPointBaseInfo SourceMeasurementPoint { get; set; }
        public MeasurementPointBaseInfo RMeasurementPoint { get; set; }
        public WaveformDataObject SourceData { get; set; }
        public WaveformDataObject RData { get; set; }
        public TaskTriggerType TriggerType { get; set; }
        public string TriggeredEventName { get; set; }
        public PQZTimeSpan ClientOffset { get; set; }
        public PQZDateTime ReportStartTime { get; set; }
        public PQZDateTime ReportEndTime { get; set; }
        public PQZDateTime FaultStartTime { get; set; }
        public PQZDateTime FaultStartTimeWithMargins
        {
            get
            {
                // An unset start time (MinValue) is returned as is instead of having the margin
                // subtracted from it.
                if (FaultStartTime == PQZDateTime.MinValue)
                {
                    return PQZDateTime.MinValue;
                }

                return FaultStartTime - Margins;
            }
        }
        public PQZTimeSpan Margins
        {
            get
            {
                // A zero frequency gives no margin rather than dividing by zero.
                if (Frequency == 0)
                {
                    return PQZTimeSpan.FromSeconds(0);
                }
                // Five cycles of the system frequency, e.g. 5.0 / 50 Hz = 0.1 s.
                return PQZTimeSpan.FromSeconds(5.0 / Frequency);
            }
        }
        public IEnumerable<FaultEvent> FaultEvents { get; set; }
        public PQZDateTime FaultEndTime { get; set; }
        public List<Impedance> LineImpedances { get; set; }
        public Impedance SImpedance { get; set; }
        public Impedance RImpedance { get; set; }
        public double Line_Length { get; set; }
        public FaultType FaultType { get; set; }
        public double Frequency { get; set; }
        public string OutputDirectory { get; set; }
        public AlgorithmType AlgorithType { get; set; }
        public double? CurrentNominal { get; set; }
        public Dictionary<PQEvent, ListValuesContainer<string>> FaultEventsInTimeRange { get; set; }
        public IEnumerable<List<Tuple<double, PQZDateTime>>> DistanceVectors { get; set; }
        public string OneEndVirtualName { get; set; }
        public string DeviceType { get; set; }
        public double? VoltageNominal { get; set; }
        public List<Tuple<double, PQZDateTime>> ResistanceVector { get; set; }
        public FaultLocationInputMode S1InputeMode { get; set; }

        /// <summary>
        /// Averages only the event distances above zero, so an event whose own GetDistance returns
        /// 0 is left out; e.g. 0.2, 0.4 and 0 give 0.6 / 2 = 0.3. If no event is above zero, num
        /// stays 0 and the double division yields NaN.
        /// </summary>
        public double GetDistance()
        {
            double distance = 0;
            int num = 0;
            foreach (FaultEvent faultEvent in DetectedFaults)
            {
                var faultDistance = faultEvent.GetDistance();
                if (faultDistance > 0.0)
                {
                    distance += faultDistance;
                    ++num;
                }
            }

            return distance / num;
        }
        public List<FaultEvent> DetectedFaults { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Circle { get; set; }

        /// <summary>
        /// Averages this container's ResistanceVector over the first detected fault's stability
        /// area, counting only non-NaN samples stamped after FaultStartTime; the area's indexes
        /// must lie inside the vector. A null vector or no qualifying samples give 0, because num
        /// is forced to 1 over a zero sum.
        /// </summary>
        public double GetResistanceLimit()
        {
            double resistanceSum = 0;
            int num = 0;

            if (ResistanceVector == null)
            {
                return 0;
            }

            var singleEventStabilityAreaStartIndex = DetectedFaults.First().Single_Event_Stability_Area_Start;
            var singleEventStabilityAreaEndIndex = DetectedFaults.First().Single_Event_Stability_Area_End;

            for (int indx = singleEventStabilityAreaStartIndex; indx <= singleEventStabilityAreaEndIndex; indx++)
            {
                if (!double.IsNaN(ResistanceVector[indx].Item1) && ResistanceVector[indx].Item2 > FaultStartTime)
                {
                    resistanceSum += ResistanceVector[indx].Item1;
                    num++;
                }
            }
            if (num == 0)
                num = 1;

            return resistanceSum / num;
        }

        /// <summary>
        /// Starts the window 10 indexes before the first detected fault, clamped to 0: StartIndex
        /// 25 gives 15, StartIndex 7 gives 0.
        /// </summary>
        public int GetStartIndex()
        {
            int startSingleEventIndx = DetectedFaults.First().StartIndex;
            if (startSingleEventIndx - 10 < 0)
            {
                startSingleEventIndx = 0;
            }
            else
            {
                startSingleEventIndx -= 10;
            }

            return startSingleEventIndx;
        }

        /// <summary>
        /// Stretches a short fault to 50 indexes past the first fault's start when that still fits
        /// in the common time vector; otherwise the window runs to the vector's last index. E.g.
        /// start 100, end 120 and 1000 samples give 150; end 200 gives 999.
        /// </summary>
        public int GetEndIndex()
        {
            int endIdx = DetectedFaults.Last().EndIndex;
            int startIdx = DetectedFaults.First().StartIndex;
            if (endIdx < startIdx + 50 && startIdx + 50 < SourceData.CommonTimeVector.Count)
            {
                endIdx = startIdx + 50;
            }
            else
            {
                endIdx = SourceData.CommonTimeVector.Count - 1;
            }
            return endIdx;
        }

        public BaseDataRecord DIBaseDataRecord { get; set; }
        /// <summary>
        /// Only the first detected fault's type is used.
        /// </summary>
        public FaultType GetFaultType()
        {
            return DetectedFaults.First().FaultType;
        }

        /// <summary>
        /// With one section the configured Line_Length is used; otherwise the section lengths are
        /// summed and Line_Length is ignored.
        /// </summary>
        public double GetLineLength()
        {
            double sum = 0;
            if (LineImpedances.Count == 1)
                sum = Line_Length;
            else
            {
                foreach (var impedance in LineImpedances)
                {
                    sum += impedance.SectionLength;
                }
            }

            return sum;
        }

        /// <summary>
        /// Treats the averaged distance as a fraction of a section's length. For a single section,
        /// Line_Length 10 and distance 0.3 give 3. For several sections, every section before
        /// MultiSectionFaultIndex counts in full and the faulted section in part: lengths 4, 6 and
        /// 5 with index 1 and distance 0.5 give 4 + 3 = 7.
        /// </summary>
        public double GetFaultLength()
        {
            double sum;
            double distance = GetDistance();

            if (LineImpedances.Count == 1)
                return Line_Length * distance;
            else
            {
                sum = 0;
                for (int indx = 0; indx < MultiSectionFaultIndex; indx++)
                {
                    sum += LineImpedances[indx].SectionLength;
                }

                sum += LineImpedances[MultiSectionFaultIndex].SectionLength * distance;
            }

            return sum;
        }
    }
}
