/*
 * Reads twelve DATACOORDINATOR_COMPUTE_* settings from Conf_Configurations and turns each into a
 * flag. It then writes some configuration values through Conf_Configurations_Set and sets
 * parameter groups to 0 or 1 through Sig_Summary_Update_SupportedParams_Status. DoUpgrade holds
 * one connection open for the whole pass and closes it in a finally block. Any exception raised
 * during the pass is traced and not rethrown, so the caller never learns that the pass stopped
 * partway.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer
{
    public class Upgrade_SupportedParameters : IUpgradeItem
    {
        /// <summary>
        /// Settings are compared with this text using ordinal, case-sensitive string equality, so a
        /// stored "true" or "TRUE" does not count as a match.
        /// </summary>
        private string TRUE = "True";
        private string FALSE = "False";

        #region IUpgradeItem Members

        /// <summary>
        /// FromVersion and ToVersion are implemented explicitly, so they can only be reached
        /// through an IUpgradeItem reference, while DBType and DoUpgrade are public members of the
        /// class.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get
            {
                return "4.0.0";
            }
        }

        string IUpgradeItem.ToVersion
        {
            get
            {
                return "4.1.0";
            }
        }

        public DatabaseType DBType
        {
            get { return DatabaseType.NodeDB; }
        }

        public void DoUpgrade(DataAgent dataAgent)
        {
            // OpenConnection is called outside the try, so CloseConnection runs only after opening
            // has succeeded; an exception from opening reaches the caller.
            dataAgent.OpenConnection();
            try
            {
                try
                {
                    UpdateSupportedParamsStatus(dataAgent);
                }
                catch
                {
                    // Wrapped stored procedure failures from the helpers end up here too. The pass
                    // stops at the failing call, no rollback is issued here, and DoUpgrade still
                    // returns normally.
                    Trace.WriteLine("FENROBEX Upgrade - Fail to upgrade parameters configuration");
                }
            }
            finally
            {
                dataAgent.CloseConnection();
            }
        }

        #endregion

        /// <summary>
        /// All twelve settings are read before anything is written, so every flag reflects the
        /// table as it stood before this pass. That matters for CYCLE_BY_CYCLE_HARMONICS_POWER,
        /// which is rewritten below. The configuration writes come first and the status updates
        /// after them.
        /// </summary>
        private void UpdateSupportedParamsStatus(DataAgent dataAgent)
        {
            string cyclebyCycle = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE");
            string cyclebyCycleWaveForm = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_WAVEFORM");
            string cyclebyCycleFrequency = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_FREQUENCY");
            string cyclebyCycleHarmonics = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_RMS");
            string cyclebyCyclePowerHarmonics = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER");
            string classA = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A");
            string classAStatisticNone = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS");
            string classACurrent = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT");
            string classAHarmonics = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS");
            string classAInterHarmonics = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS");
            string classA3Seconds = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION");
            string classA10Minutes = GetConfigValue(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION");

            // Missing or empty settings count as true for cycle-by-cycle, waveform, RMS harmonics
            // and power harmonics. Example: with no CYCLE_BY_CYCLE row, GetConfigValue returns an
            // empty string, the flag becomes true, CYCLE_BY_CYCLE_POWER is set to "True", and the
            // group is not disabled.
            bool is_cyclebyCycle = string.IsNullOrEmpty(cyclebyCycle) || cyclebyCycle == TRUE;
            bool is_cyclebyCycleWaveForm = string.IsNullOrEmpty(cyclebyCycleWaveForm) || cyclebyCycleWaveForm == TRUE;
            // Frequency and every class A setting default to false. A null or empty string never
            // equals "True", so each of these flags is true only when the stored text is exactly
            // "True".
            bool is_cyclebyCycleFrequency = !string.IsNullOrEmpty(cyclebyCycleFrequency) && cyclebyCycleFrequency == TRUE;
            bool is_cyclebyCycleHarmonics = string.IsNullOrEmpty(cyclebyCycleHarmonics) || cyclebyCycleHarmonics == TRUE;
            bool is_cyclebyCyclePowerHarmonics = string.IsNullOrEmpty(cyclebyCyclePowerHarmonics) || cyclebyCyclePowerHarmonics == TRUE;
            bool is_classA = !string.IsNullOrEmpty(classA) && classA == TRUE;
            bool is_classAStatisticNone = !string.IsNullOrEmpty(classAStatisticNone) && classAStatisticNone == TRUE;
            bool is_classACurrent = !string.IsNullOrEmpty(classACurrent) && classACurrent == TRUE;
            bool is_classAHarmonics = !string.IsNullOrEmpty(classAHarmonics) && classAHarmonics == TRUE;
            bool is_classAInterHarmonics = !string.IsNullOrEmpty(classAInterHarmonics) && classAInterHarmonics == TRUE;
            bool is_classA3Seconds = !string.IsNullOrEmpty(classA3Seconds) && classA3Seconds == TRUE;
            bool is_classA10Minutes = !string.IsNullOrEmpty(classA10Minutes) && classA10Minutes == TRUE;

            if (is_cyclebyCycle)
            {
                SetConfiguration(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER", TRUE);
            }

            // Because a missing or empty value already counts as true, this writes an explicit
            // "True" into a row that was previously empty or absent.
            if (is_cyclebyCyclePowerHarmonics)
            {
                SetConfiguration(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER", TRUE);
            }

            // CLASS_A_POWER is written only when class A, current and the non-standard setting are
            // all "True". For example, CLASS_A "True", CURRENT "True" and NONE_STANDARD "False"
            // writes nothing.
            if (is_classA)
            {
                if (is_classACurrent)
                {
                    if (is_classAStatisticNone)
                    {
                        SetConfiguration(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_POWER", TRUE);
                    }
                }
            }

            // This group is set to 0 only when its setting is non-empty and not exactly "True",
            // such as "False" or "true". When the flag is true its status is left untouched,
            // because this pass never sets it to 1.
            if (!is_cyclebyCycle)
            {
                UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE", 0);
            }

            // Waveform is set to 1 whenever its flag is true, which includes a missing setting.
            // This pass never sets it to 0.
            if (is_cyclebyCycleWaveForm)
            {
                UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_WAVEFORM", 1);
            }

            if (is_cyclebyCycleFrequency)
            {
                UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_FREQUENCY", 1);
            }

            // Like cycle-by-cycle, RMS harmonics is only ever switched off here. That happens when
            // the stored text is present and not exactly "True".
            if (!is_cyclebyCycleHarmonics)
            {
                UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_RMS", 0);
            }

            if (is_cyclebyCyclePowerHarmonics)
            {
                UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER", 1);
            }

            // Every class A group below requires is_classA and is only ever set to 1. With class A
            // off, none of these groups changes. The current, 3-second and 10-minute branches each
            // add their own flag on top.
            if (is_classA)
            {
                UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_VOLTAGE", 1);

                if (is_classAStatisticNone)
                {
                    UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS_VOLTAGE", 1);
                }

                if (is_classAHarmonics)
                {
                    UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS_RMS_VOLTAGE", 1);
                }

                if (is_classAInterHarmonics)
                {
                    UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_VOLTAGE", 1);
                }

                // Current groups need is_classACurrent. The POWER group also needs the
                // non-standard flag, which matches the condition used for the CLASS_A_POWER
                // configuration write above.
                if (is_classACurrent)
                {
                    UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT", 1);
                    if (is_classAStatisticNone)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS_CURRENT", 1);
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_POWER", 1);
                    }

                    if (is_classAHarmonics)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS_RMS_CURRENT", 1);
                    }

                    if (is_classAInterHarmonics)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_CURRENT", 1);
                    }
                }

                // The 3-second groups repeat the base class A layout: voltage, then non-standard,
                // harmonics and inter-harmonics, then current with its own nested power, harmonics
                // and inter-harmonics groups.
                if (is_classA3Seconds)
                {
                    UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_VOLTAGE", 1);

                    if (is_classAStatisticNone)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_NONE_STANDARD_PARAMETERS_VOLTAGE", 1);
                    }

                    if (is_classAHarmonics)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_HARMONICS_RMS_VOLTAGE", 1);
                    }

                    if (is_classAInterHarmonics)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_VOLTAGE", 1);
                    }

                    if (is_classACurrent)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_CURRENT", 1);
                        if (is_classAStatisticNone)
                        {
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_NONE_STANDARD_PARAMETERS_CURRENT", 1);
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_POWER", 1);
                        }

                        if (is_classAHarmonics)
                        {
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_HARMONICS_RMS_CURRENT", 1);
                        }

                        if (is_classAInterHarmonics)
                        {
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_INTER_HARMONICS_CURRENT", 1);
                        }
                    }
                }

                // Group names here use the 10_MIN spelling, while the setting read earlier is
                // named 10_MINUTES_AGGREGATION. The stored procedure receives exactly these
                // strings.
                if (is_classA10Minutes)
                {
                    UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_VOLTAGE", 1);

                    if (is_classAStatisticNone)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_NONE_STANDARD_PARAMETERS_VOLTAGE", 1);
                    }

                    if (is_classAHarmonics)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_HARMONICS_RMS_VOLTAGE", 1);
                    }

                    if (is_classAInterHarmonics)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_VOLTAGE", 1);
                    }

                    if (is_classACurrent)
                    {
                        UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_CURRENT", 1);
                        if (is_classAStatisticNone)
                        {
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_NONE_STANDARD_PARAMETERS_CURRENT", 1);
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_POWER", 1);
                        }

                        if (is_classAHarmonics)
                        {
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_HARMONICS_RMS_CURRENT", 1);
                        }

                        if (is_classAInterHarmonics)
                        {
                            UpdateParamsStatus(dataAgent, "DATACOORDINATOR_COMPUTE_CLASS_A_10_MIN_INTER_HARMONICS_CURRENT", 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The name is embedded as a SQL string literal with each single quote doubled, so O'Brien
        /// becomes 'O''Brien'. A null name is treated as empty, and the spaces around the literal
        /// are trimmed by the database. When there is no matching row the result is string.Empty;
        /// when several rows match, only the first row read is used.
        /// </summary>
        private string GetConfigValue(DataAgent dataAgent, string ConfigName)
        {
            string result = string.Empty;
            string query = "SELECT [conf_value] FROM [Conf_Configurations] WHERE [conf_name] = rtrim(ltrim('" + (ConfigName ?? string.Empty).Replace("'", "''") + "'))";
            SelectQuery q = new SelectQuery(query);
            // The using block disposes the reader before the method returns, so the shared
            // connection is free for the next command.
            using (DbDataReader reader = dataAgent.ExecuteReader(q))
            {
                if (reader.Read())
                {
                    result = DataAgent.GetDataReaderValue<string>(reader, 0);
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps any failure in a new Exception that keeps the original as its inner exception.
        /// That exception reaches the catch in DoUpgrade and ends the rest of the pass.
        /// </summary>
        private void SetConfiguration(DataAgent dataAgent, string ConfigName, string ConfigValue)
        {
            StoredProcedure sp = new StoredProcedure("Conf_Configurations_Set");
            sp.Parameters.AddInputParam("ConfName", ConfigName);
            sp.Parameters.AddInputParam("ConfValue", ConfigValue);
            try
            {
                dataAgent.ExecuteNonQuery(sp);
            }
            catch (Exception ex)
            {
                throw new Exception("Faild to run S.P Conf_Configurations_Set", ex);
            }
        }

        /// <summary>
        /// Sends the group name together with 0 to disable or 1 to enable. A failure is wrapped the
        /// same way as in SetConfiguration and stops every status update that would have followed.
        /// </summary>
        private void UpdateParamsStatus(DataAgent dataAgent, string ParamsGroup, int Status)
        {
            StoredProcedure sp = new StoredProcedure("Sig_Summary_Update_SupportedParams_Status");
            sp.Parameters.AddInputParam("ParamGroup", ParamsGroup);
            sp.Parameters.AddInputParam("Status", Status);
            try
            {
                dataAgent.ExecuteNonQuery(sp);
            }
            catch (Exception ex)
            {
                throw new Exception("Faild to run S.P Sig_Summary_Update_SupportedParams_Status", ex);
            }
        }

    }

}
