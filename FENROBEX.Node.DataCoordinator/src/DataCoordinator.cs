/*
 * These properties expose the Class A computation and statistics switches, which are stored as
 * boolean configuration values behind _DAL. Each getter reads its value from configuration on
 * every access, and nothing is cached. Each setter writes its own key first, turns the value into
 * status 1 or 0, and then calls UpdateSupportedParamsStatus on a group of named
 * supported-parameter entries. It decides which entries to touch by reading the sibling switches
 * at that moment, so the order in which switches are set changes which entries end up enabled. The
 * entry names are plain strings, separate from the ConfigParams keys.
 */
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Node.DAL;
using FENROBEX.Node.MathTools;
using FENROBEX.Server.Common.Threading;
using System.Collections.Concurrent;

namespace FENROBEX.Node.DataCoordinator
{
    public partial class DataCoordinator : BackgroundServiceHandler
    {
        /// <summary>
        /// Switches Class A computation on the current channel. The setter spreads the new status
        /// to the current variant of each analysis entry and each aggregated entry.
        /// </summary>
        public bool ComputeClassACurrent 
        { 
            // Reads configuration on each access, so a value written by any setter in this class
            // shows up here right away.
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT);} 
            set 
            {
                // The key is written before any status entry changes. Any setter that reads the
                // current switch afterwards, such as the interharmonics or aggregation setters,
                // sees the new value.
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT, value);
                // Integer form of the switch, 1 for true and 0 for false. Every
                // UpdateSupportedParamsStatus call in this setter uses it.
                int status = 0; if (value) status = 1;
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT", status);

                // These sibling switches are read only to decide which dependent current entries
                // are updated. Their own stored values are not changed.
                bool fundamental = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS);
                bool harmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS);
                bool interHarmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS);
                bool interHarmonicsAngle = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE);
                bool power = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER);
                bool powerHarmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS);
                bool powerFundamental = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL);
                bool _3SecAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                bool _10MinAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);

                // Pattern used throughout: when enabling, an entry turns on only if its analysis
                // switch is on; when disabling, !value forces it to 0. Example: value=false,
                // harmonics=true gives the RMS current entry 0. With value=true and
                // harmonics=false, that entry is left at whatever status it already had.
                if (fundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS_CURRENT", status);
                if (harmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS_RMS_CURRENT", status);
                if (interHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_CURRENT", status);
                if (interHarmonicsAngle || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE_CURRENT", status);

                // Gated only on 3-second aggregation, with no !value. If that aggregation is off,
                // none of these 3-second current entries changes, even when current is being
                // disabled.
                if (_3SecAgg)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_CURRENT", status);
                    if (fundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_NONE_STANDARD_PARAMETERS_CURRENT", status);
                    if (harmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_HARMONICS_RMS_CURRENT", status);
                    if (interHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_CURRENT", status);
                    if (interHarmonicsAngle || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_ANGLE_CURRENT", status);
                }

                // The inner checks here lack !value, so disabling sets a 10-minute analysis entry
                // to 0 only if its analysis switch is on. Example: value=false, _10MinAgg=true,
                // harmonics=false sets the 10-minute current entry to 0 but leaves the 10-minute
                // harmonics RMS current entry untouched.
                if (_10MinAgg)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_CURRENT", status);
                    if (fundamental) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_NONE_STANDARD_PARAMETERS_CURRENT", status);
                    if (harmonics) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_HARMONICS_RMS_CURRENT", status);
                    if (interHarmonics) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_CURRENT", status);
                    if (interHarmonicsAngle) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_ANGLE_CURRENT", status);
                }
            }
        }

        /// <summary>
        /// Stores its value under the INTER_HARMONICS key, the same key ComputeClassACurrent and
        /// both aggregation setters read as their interharmonics switch. The voltage entry is
        /// always updated. The current entry changes when the current switch is on or when
        /// disabling.
        /// </summary>
        public bool ComputeClassAInterHarmonicsAmplitude
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS); }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS, value);
                int status = 0; if (value) status = 1;
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_VOLTAGE", status);
                bool current = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT);
                if (current || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_CURRENT", status);
                bool _3SecAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                bool _10MinAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);

                // Here !value sits on the aggregation gate itself. Disabling therefore clears the
                // 3-second voltage and current interharmonics entries even when 3-second
                // aggregation is off. Example: value=false, _3SecAgg=false still sets both to 0.
                if (_3SecAgg || !value)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_VOLTAGE", status);
                    if (current || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_CURRENT", status);
                }

                // Same rule for the 10-minute entries. Enabling needs 10-minute aggregation on,
                // and enabling the current entry also needs the current switch on.
                if (_10MinAgg || !value)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_VOLTAGE", status);
                    if (current || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_CURRENT", status);
                }
            }
        }

        /// <summary>
        /// Interharmonics angle switch. It updates the voltage entry and, depending on the current
        /// switch, the current entry and its aggregated angle entries.
        /// </summary>
        public bool ComputeClassAInterHarmonicsAngle
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE); }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE, value);
                int status = 0; if (value) status = 1;
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE_VOLTAGE", status);
                // The current switch is read after this setter has written its own key, and it
                // decides whether any current angle entry may be enabled.
                bool current = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT);
                if (current || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE_CURRENT", status);
                bool _3SecAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                bool _10MinAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);
                // Enabling needs both the aggregation and the current switch; disabling clears the
                // entry regardless. Example: value=true, _3SecAgg=true, current=false leaves the
                // entry as it was. Only current angle entries are aggregated here, so no
                // aggregated voltage angle entry is touched.
                if ((_3SecAgg && current) || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_ANGLE_CURRENT", status);
                // Same rule for the 10-minute current angle entry, with 10-minute aggregation in
                // place of 3-second aggregation.
                if ((_10MinAgg && current) || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_ANGLE_CURRENT", status);
            }
        }

        /// <summary>
        /// Harmonics RMS switch. The voltage entry is always updated; the current and aggregated
        /// entries depend on the current and aggregation switches read below.
        /// </summary>
        public bool ComputeClassAHarmonics
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS); }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS, value);
                int status = 0; if (value) status = 1;
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS_RMS_VOLTAGE", status);

                bool current = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT);
                bool fundamental = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS);

                bool _3SecAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                bool _10MinAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);

                // The current RMS entry follows the usual rule: on only if the current switch is
                // on, always cleared when disabling.
                if (current || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS_RMS_CURRENT", status);
                // Both aggregation blocks are gated without !value. Disabling harmonics while
                // 3-second aggregation is off leaves the 3-second RMS entries at their previous
                // status.
                if (_3SecAgg)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_HARMONICS_RMS_VOLTAGE", status);
                    if (current || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_HARMONICS_RMS_CURRENT", status);
                }

                // When 10-minute aggregation is on, the 10-minute voltage RMS entry always follows
                // the new status. The current RMS entry needs the current switch on to be enabled.
                if (_10MinAgg)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_HARMONICS_RMS_VOLTAGE", status);
                    if (current || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_HARMONICS_RMS_CURRENT", status);
                }
            }
        }

        /// <summary>
        /// 3-second aggregation switch. The setter updates the 3-second variant of each analysis
        /// and power entry for voltage, and for current where the current switch allows it.
        /// </summary>
        public bool ComputeClassA3SecondsAggregation
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION); }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION, value);
                int status = 0; if (value) status = 1;
                // The plain 3-second voltage entry always follows the switch, unlike the
                // analysis-specific entries below.
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_VOLTAGE", status);
                bool current = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT);
                bool fundamental = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS);
                bool harmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS);
                bool interHarmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS);
                bool power = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER);
                bool powerHarmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS);
                bool powerFundamental = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL);

                // Each 3-second voltage entry turns on only if its analysis switch is on, and any
                // of them is cleared when aggregation is disabled.
                if (fundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_NONE_STANDARD_PARAMETERS_VOLTAGE", status);
                if (harmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_HARMONICS_RMS_VOLTAGE", status);
                if (interHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_VOLTAGE", status);

                // Gated on the current switch alone, with no !value. With current off, disabling
                // 3-second aggregation leaves the 3-second current entries unchanged; the
                // 10-minute setter behaves differently at its matching gate.
                if (current)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_CURRENT", status);
                    if (fundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_NONE_STANDARD_PARAMETERS_CURRENT", status);
                    if (harmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_HARMONICS_RMS_CURRENT", status);
                    if (interHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_CURRENT", status);
                }

                // The power entries have no voltage/current split. Each follows its own power
                // switch when enabling and is cleared when disabling.
                if (power || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_POWER", status);
                if (powerHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_POWER_HARMONICS", status);
                if (powerFundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_POWER_FUNDAMENTAL", status);
            }
        }

        /// <summary>
        /// 10-minute aggregation switch. It mirrors the 3-second setter, using the 10-minute entry
        /// names.
        /// </summary>
        public bool ComputeClassA10MinutesAggregation
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION); }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION, value);
                int status = 0; if (value) status = 1;
                // The plain 10-minute voltage entry always follows the switch.
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_VOLTAGE", status);
                bool current = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT);
                bool fundamental = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS);
                bool harmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS);
                bool interHarmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS);
                bool power = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER);
                bool powerHarmonics = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS);
                bool powerFundamental = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL);

                // Each 10-minute voltage entry turns on only if its analysis switch is on, and all
                // of them are cleared when disabling.
                if (fundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_NONE_STANDARD_PARAMETERS_VOLTAGE", status);
                if (harmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_HARMONICS_RMS_VOLTAGE", status);
                if (interHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_VOLTAGE", status);

                // This gate includes !value, so disabling clears the 10-minute current entries
                // even when current is off. Example: value=false, current=false still sets the
                // 10-minute current entry and its three analysis entries to 0.
                if (current || !value)
                {
                    _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_CURRENT", status);
                    if (fundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_NONE_STANDARD_PARAMETERS_CURRENT", status);
                    if (harmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_HARMONICS_RMS_CURRENT", status);
                    if (interHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_CURRENT", status);
                }

                // Power entries for the 10-minute window, each depending on its own power switch.
                if (power || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_POWER", status);
                if (powerHarmonics || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_POWER_HARMONICS", status);
                if (powerFundamental || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_POWER_FUNDAMENTAL", status);
            }
        }

        /// <summary>
        /// Power switch. The base entry always follows the value. Each aggregated power entry is
        /// enabled only while its aggregation is on and is cleared whenever the switch is turned
        /// off.
        /// </summary>
        public bool ComputeClassAPower
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER); }
            set 
            { 
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER, value);
                int status = 0; if (value) status = 1;
                bool _3SecAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                bool _10MinAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);

                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_POWER", status);
                // Example: value=true with 3-second aggregation off leaves the 3-second power
                // entry as it was; value=false sets it to 0.
                if (_3SecAgg || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_POWER", status);
                if (_10MinAgg || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_POWER", status);
            }
        }

        /// <summary>
        /// Power harmonics switch, with the same gating as ComputeClassAPower but on the
        /// power-harmonics entries.
        /// </summary>
        public bool ComputeClassAPowerHarmonics
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS); }
            set 
            { 
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS, value);
                int status = 0; if (value) status = 1;
                bool _3SecAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                bool _10MinAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);

                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS", status);
                // Aggregated power-harmonics entries are enabled only while their aggregation is
                // on and always cleared when disabling.
                if (_3SecAgg || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_POWER_HARMONICS", status);
                if (_10MinAgg || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_POWER_HARMONICS", status);
            }
        }

        /// <summary>
        /// Fundamental power switch, with the same gating as the other power setters but on the
        /// power-fundamental entries.
        /// </summary>
        public bool ComputeClassAPowerFundamental
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL); }
            set 
            { 
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL, value);
                int status = 0; if (value) status = 1;
                bool _3SecAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION);
                bool _10MinAgg = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION);

                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL", status);
                // Aggregated power-fundamental entries follow the same enable/clear rule as the
                // other power entries.
                if (_3SecAgg || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_POWER_FUNDAMENTAL", status);
                if (_10MinAgg || !value) _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_POWER_FUNDAMENTAL", status);
            }
        }

        /// <summary>
        /// Statistics switch. The setter stores the value and mirrors it as 1 or 0 into a single
        /// entry, with no dependent entries.
        /// </summary>
        public bool EnableStatistics
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_ENABLE_STATISTICS); }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_ENABLE_STATISTICS, value);
                int status = 0; if (value) status = 1;
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_ENABLE_STATISTICS", status);
            }
        }

        /// <summary>
        /// Cycle-by-cycle frequency statistics switch. Like EnableStatistics, it mirrors the value
        /// into its own single entry and reads no other switch.
        /// </summary>
        public bool ComputeFrequencyCycleByCycleStatistics
        {
            get { return _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATACOORDINATOR_COMPUTE_FREQUENCY_CYCLE_BY_CYCLE_STATISTICS); }
            set
            {
                _DAL.Configuration.SetConfiguration(ConfigParams.DATACOORDINATOR_COMPUTE_FREQUENCY_CYCLE_BY_CYCLE_STATISTICS, value);
                int status = 0; if (value) status = 1;
                _DAL.UpdateSupportedParamsStatus("DATACOORDINATOR_COMPUTE_FREQUENCY_CYCLE_BY_CYCLE_STATISTICS", status);
            }
        }
    }
}
