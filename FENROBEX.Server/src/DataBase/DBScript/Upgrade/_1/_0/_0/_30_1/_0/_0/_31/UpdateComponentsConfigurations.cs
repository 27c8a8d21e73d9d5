using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.DataBase.Enums;
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.Common;

namespace FENROBEX.Server.DataBase.DBScript.Upgrade._1._0._0._30_1._0._0._31
{
    /// <summary>
    /// UpdateComponentsConfigurations
    /// </summary>
    public class UpdateComponentsConfigurations : IUpgradeItem
    {
        /// <summary>
        /// Explicit interface implementation, so this constant is reachable only through an
        /// IUpgradeItem reference and not through the class type. It returns the same text on every
        /// read, and it is paired with ToVersion below.
        /// </summary>
        string IUpgradeItem.FromVersion
        {
            get { return "1.0.0.30"; }
        }

        /// <summary>
        /// Also an explicit interface member. Together with FromVersion it describes a single step
        /// of one build number; nothing in this class reads either value.
        /// </summary>
        string IUpgradeItem.ToVersion
        {
            get { return "1.0.0.31"; }
        }

        /// <summary>
        /// DBScriptType
        /// </summary>
        public DatabaseScriptType DBScriptType
        {
            // Returns Component on every read. Unlike the two version properties, this member is
            // public on the class itself, so callers can read it without casting to IUpgradeItem.
            get
            {
                return DatabaseScriptType.Component;
            }
        }

        /// <summary>
        /// DoUpgrade
        /// </summary>
        /// <param name="dataAgent"></param>
        public void DoUpgrade(DataAgent dataAgent)
        {
            // The three steps run in this order with the same DataAgent, and each builds and
            // executes its own SQL. An exception thrown by one call ends DoUpgrade at that point,
            // so the calls after it do not run.
            UpgradeMeasurementParametersTable(dataAgent);
            // Reads the unit type again instead of taking it from the previous step. It sees the
            // same value because the first script never writes the STD_COMPONENT_UNIT_TYPE row; it
            // only inserts STD_IS_USE_SUMMARY_FOR_DATA_AVAILABILITY into Conf_Configurations.
            UpgradeComponentConfigurations(dataAgent);
            // Runs last and does not depend on the unit type at all. It changes only the Ev_Events
            // table, which neither earlier step reads or writes.
            UpgradeEventTable(dataAgent);
        }
        /// <summary>
        /// Builds one SQL script in a StringBuilder and sends it with a single ExecuteNonQuery call
        /// at the end. Apart from the SELECT that reads the unit type, nothing reaches the database
        /// before that call. The script has three parts in a fixed order: statements for every unit
        /// type, then the summary flag insert, then inserts and updates chosen by unit type. Within
        /// the batch, statements appear in the order they are appended here, so later updates also
        /// see rows that earlier inserts in the same script added.
        /// </summary>
        private void UpgradeMeasurementParametersTable(DataAgent dataAgent)
        {
            // The statements are joined into a single script text, so each one below carries its
            // own terminating semicolon.
            StringBuilder sb = new StringBuilder();

            #region ConfValue
            // Runs for every unit type, before any type check. The prefix also matches longer
            // names such as STD_PHASORANG. In SQL LIKE the underscore matches any single
            // character, so each of these prefixes can match slightly more than its literal text.
            sb.AppendLine("UPDATE MeasurementParameters SET Quantity = 10 WHERE Parameter LIKE 'STD_PHASOR%';");
            // These four deletes also run for every unit type, and for a missing or unreadable
            // one. STD_IL% rows are not re-inserted anywhere in this script, so none remain after
            // the upgrade.
            sb.AppendLine("DELETE FROM MeasurementParameters WHERE Parameter LIKE 'STD_IL%';");
            // STD_TDD% also covers names such as STD_TDD_B3SEC_CH_#. For the types that get TDD
            // rows below, those rows replace the deleted ones. For any other type, including a
            // value that does not parse, no TDD rows remain.
            sb.AppendLine("DELETE FROM MeasurementParameters WHERE Parameter LIKE 'STD_TDD%';");
            // The same holds for STD_TIF%: each TIF row written below replaces rows deleted here,
            // and types that reach no insert block are left with no TIF rows.
            sb.AppendLine("DELETE FROM MeasurementParameters WHERE Parameter LIKE 'STD_TIF%';");
            // STD_PINSTMAX% rows get no matching insert later. No delete touches the
            // MULTI_STD_HDD, STD_THD, STD_THDI, HRMSPER, energy or demand names, so the inserts
            // for those names add to whatever rows with those names already exist.
            sb.AppendLine("DELETE FROM MeasurementParameters WHERE Parameter LIKE 'STD_PINSTMAX%';");


            #region select  COMPONENT_UNIT_TYPE from conf tables
            // Starts as null, and stays null when the SELECT returns no row. Null makes both
            // Enum.TryParse calls return false and also fails the literal comparison in the
            // else-if. The script then holds only the phasor update, the four deletes and a
            // 'False' summary flag.
            string ConfValue = null;
            // Only rows with IsValid = 1 are read. The using block disposes the reader before the
            // script is built, so it is closed before ExecuteNonQuery runs on the same DataAgent.
            using (DbDataReader reader = dataAgent.ExecuteReader(new ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1")))
            {
                // The loop keeps overwriting when several valid rows match, so the last row read
                // wins. The query has no ORDER BY, so which row comes last is up to the database.
                while (reader.Read())
                {
                    // GetString(0) reads the only selected column. A database NULL in that column
                    // makes this call throw instead of returning a null string.
                    ConfValue = reader.GetString(0);
                }
            }

            #endregion

            #region  params default value for all component units
            // Both TryParse calls below share this variable. The second call parses the same
            // string and so yields the same value as the first.
            FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum componentUnitTypeEnum;
            // Kept whenever the unit type fails to parse, or parses to a type outside the switch
            // list. It is written as the text 'False' into a ConfValue row typed BOOL.
            string valueofIs3sec = "False";
            // This overload of Enum.TryParse is case-sensitive and also accepts numeric text. For
            // example, lpu2bdi in lower case fails and keeps 'False', while digits parse to the
            // member with that underlying value, or to an unnamed value. Text containing a space,
            // like the literal in the else-if below, never parses.
            if (Enum.TryParse(ConfValue, out componentUnitTypeEnum))
            {
                // Eleven unit types fall through to one shared assignment. The switch has no
                // default branch, so every other parsed value keeps 'False'.
                switch (componentUnitTypeEnum)
                {
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.EnhancedDspClass3:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Iec61000430Class_S_Ed3:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.TwoArticleAStandard:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PACSMART:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.TwoArticleAStandardAndISA100_11a:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.GridPoint41015StandardAndISA100_11a:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PACStandard:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.LPU2BDI:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.LPU3BDI:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.MCM1000500BasedStandard:
                    case FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.REPPACM2M3:
                        // Trace: a stored value of LPU2BDI sets 'True' here, but LPU2BDI is in
                        // none of the per-unit blocks below. Its catalogue therefore gets the
                        // summary flag and loses its TDD and TIF rows without replacements.
                        valueofIs3sec = "True";
                        break;
                }

            }
            // Runs on every path, after the type check, so exactly one row is inserted per run
            // with ConfType BOOL, TimeStamp 0 and IsValid 1. Append is used instead of AppendLine,
            // so the next statement follows on the same line and the closing semicolon keeps them
            // apart. The concatenated value can only be one of the two literals set above.
            sb.Append("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_IS_USE_SUMMARY_FOR_DATA_AVAILABILITY', 'BOOL','" + valueofIs3sec + "', 0, 1);");

            #endregion

            #region Params for each unit
            // The per-unit section is a run of independent if blocks, not an else-if chain, so one
            // unit type can collect rows from several blocks. Traces: PSU_MCM gets 26 harmonic
            // rows and 35 billing rows. Iec61000430Class_A_Ed3 gets 26 harmonic rows, 15 billing
            // rows and four flag updates. EnhancedDspClass2 gets 26 harmonic rows, 5 demand rows
            // and the SupportInstant rewrite. LPU4BDI gets only the 26 harmonic rows.
            if (Enum.TryParse(ConfValue, out componentUnitTypeEnum))
            {
                // Eleven unit types share this harmonic catalogue. In every row, Quantity is 8,
                // SupportInstant is 0 and SupportFetchingMethod is 1. FetchDataMethodFlag is 6
                // only for IS2HOUR rows and 0 elsewhere. Both resolution columns are 1 for IS1MIN
                // and IS3SEC rows and 0 for IS10MIN and IS2HOUR rows. SupportChannelType is 1 for
                // the TDD, HDD, THD and HRMSPER names and 2 for the TIF and THDI names.
                if (componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.EnhancedDspClass2
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensA2
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PSU_MCM
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.MCM1000500PSU
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Iec61000430Class_A_Ed3
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensATest
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensA3
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Siemens_PAC4200
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.USA_2024_120bA_19D
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.LPU4BDI
                      || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Iec61000430Class_B_Ed3)
                {
                    // One type from the outer list skips these four IS3SEC rows. That type
                    // receives 22 rows from this block, while the other ten receive 26.
                    if (componentUnitTypeEnum != FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensATest)
                    {
                        // This row and the IS1MIN row of the same name further down differ only in
                        // the Interval column. The MULTI_STD_HDD_1:50_B3SEC_CH_# name gets the
                        // same IS3SEC and IS1MIN pair.
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B3SEC_CH_#', 8, 'IS3SEC', 0, 1,0,0,0,1,1,1,9,'');");
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B3SEC_CH_#', 8, 'IS3SEC', 0, 1,0,0,0,1,1,1,9,'');");
                        // STD_THD_B3SEC_CH_# appears only in these IS3SEC groups, and no delete
                        // earlier in the script matches it. The row is added on top of any
                        // existing row with this name.
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THD_B3SEC_CH_#', 8, 'IS3SEC', 0, 1,0,0,0,1,1,1,9,'');");
                        // MULTI_STD_HRMSPER_2:50_B3SEC_CH_# is written only at IS3SEC, here and in
                        // the single-type copy below; no IS1MIN row of this name is written
                        // anywhere in the script.
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HRMSPER_2:50_B3SEC_CH_#', 8, 'IS3SEC', 0, 1,0,0,0,1,1,1,9,'');");
                    }
                    // The six TDD rows cover the BHCYC, BCYC, B200MS, B3SEC, B10MIN and B2HOUR
                    // name stems. The first four all use interval IS1MIN, and only the last two
                    // use their own IS10MIN and IS2HOUR intervals.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_BHCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,1,9,'');");
                    // IS10MIN rows carry 0 in both resolution columns, unlike the IS1MIN rows
                    // above. The extra spaces in this VALUES list do not change any value.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 1,9,'');");
                    // In this block, IS2HOUR rows are the only ones with FetchDataMethodFlag 6
                    // instead of 0.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,1,9,'');");
                    // The HDD rows follow the TDD pattern under two name ranges: 0:511 for the
                    // BHCYC and BCYC rows, and 1:50 for B200MS through B2HOUR.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_0:511_BHCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_0:511_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,1,9,'');");
                    // From here on the rows use SupportChannelType 2 instead of 1. The six TIF
                    // rows otherwise mirror the six TDD rows in interval, flag and resolution.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_BHCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,2,9,'');");
                    // THDI has four rows, with no BHCYC or BCYC variant, and it has no IS3SEC row
                    // in the group above.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,2,9,'');");
                }

                // Only one unit type reaches this block, and it is not in the eleven-type list
                // above, so it never gets both variants. It writes the same 26 names and intervals
                // as the shared block. Every row has SupportFetchingMethod 15, and
                // FetchDataMethodFlag is 5, or 6 on the IS2HOUR rows.
                if (componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Siemens_PAC3200)
                {
                    // This block runs only for the single type tested above, so this test always
                    // passes here and the four IS3SEC rows are always written.
                    if (componentUnitTypeEnum != FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensATest)
                    {
                        // These IS3SEC rows keep the shared block's resolution and channel values
                        // and differ from it only in the SupportFetchingMethod and
                        // FetchDataMethodFlag columns.
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B3SEC_CH_#', 8, 'IS3SEC', 0,  15,5,0,0,1,1,1,9,'');");
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B3SEC_CH_#', 8, 'IS3SEC', 0,  15,5,0,0,1,1,1,9,'');");
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THD_B3SEC_CH_#', 8, 'IS3SEC', 0,  15,5,0,0,1,1,1,9,'');");
                        sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HRMSPER_2:50_B3SEC_CH_#', 8, 'IS3SEC', 0,  15,5,0,0,1,1,1,9,'');");
                    }
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_BHCYC_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_BCYC_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B200MS_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B3SEC_CH_#', 8, 'IS1MIN',0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B10MIN_CH_#', 8, 'IS10MIN', 0, 15, 5, 0, 0, 0,0, 1,9,'');");
                    // As in the shared block, FetchDataMethodFlag 6 marks only the IS2HOUR rows;
                    // the other rows here carry 5.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 15,6,0,0,0,0,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_0:511_BHCYC_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_0:511_BCYC_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B200MS_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B3SEC_CH_#', 8, 'IS1MIN',0, 15,5,0,0,1,1,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B10MIN_CH_#', 8, 'IS10MIN', 0, 15, 5, 0, 0, 0,0, 1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 15,6,0,0,0,0,1,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_BHCYC_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_BCYC_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B200MS_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B3SEC_CH_#', 8, 'IS1MIN',0, 15,5,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B10MIN_CH_#', 8, 'IS10MIN', 0, 15, 5, 0, 0, 0,0, 2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 15,6,0,0,0,0,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B200MS_CH_#', 8, 'IS1MIN', 0, 15,5,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B3SEC_CH_#', 8, 'IS1MIN',0, 15,5,0,0,1,1,2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B10MIN_CH_#', 8, 'IS10MIN', 0, 15, 5, 0, 0, 0,0, 2,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 15,6,0,0,0,0,2,9,'');");
                }

                #region energy billing
                // Billing rows for five unit types. Each of them also reaches one of the two
                // harmonic blocks above, so all five end up with 26 harmonic rows as well. This
                // block writes 15 energy rows, five quantities times UP1, UP2 and UP3, and 20
                // demand rows, five quantities times UP1, UP2, UP3 and UP123.
                if (componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PSU_MCM
               || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Siemens_PAC4200
               || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.USA_2024_120bA_19D
               || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.MCM1000500PSU
               || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Siemens_PAC3200)
                {
                    // Energy rows use Quantity 11, interval ISN, SupportFetchingMethod 14,
                    // FetchDataMethodFlag 5 and SupportChannelType 4, with both resolution columns
                    // at 0. All fifteen share these values and differ only in Parameter.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINACT_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINACT_BAUTO_UP2_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINACT_BAUTO_UP3_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINREA_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINREA_BAUTO_UP2_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINREA_BAUTO_UP3_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYAPP_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYAPP_BAUTO_UP2_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYAPP_BAUTO_UP3_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTACT_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTACT_BAUTO_UP2_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTACT_BAUTO_UP3_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTREA_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTREA_BAUTO_UP2_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTREA_BAUTO_UP3_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");

                    // Demand rows change to Quantity 8, SupportFetchingMethod 1 and
                    // FetchDataMethodFlag 6, and keep ISN and channel type 4. Each demand quantity
                    // also has an UP123 row, so there are four rows per quantity instead of three.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    // UP123 appears only in demand names, once per quantity, here and in the two
                    // smaller billing blocks below. No energy name uses it.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                }
                // The two types tested here get a reduced billing set: the five energy rows for
                // UP1 only, and ten demand rows for UP1 and UP123, with no UP2 or UP3 rows.
                // Neither type is in the five-type list above, so no billing name is written twice
                // for them.
                if (componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Iec61000430Class_A_Ed3 || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensATest)
                {
                    // The column values match the fifteen-row energy set above. The two sets
                    // differ only in which UP suffixes are written.
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINACT_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYINREA_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYAPP_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTACT_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_ENERGYOUTREA_BAUTO_UP1_FEEDER_#', 11, 'ISN', 0, 14,5,0,0,0,0,4,9,'');");

                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                }

                // The three types tested here get only the five UP123 demand rows and no energy
                // rows. None of them is in either billing list above, so each name is written once
                // for them.
                if (componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.EnhancedDspClass2 || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensA2 || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensA3)
                {
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                    sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");

                }
                #endregion

                // For these four types, existing rows whose Parameter equals one of the names
                // below get FetchDataMethodFlag 5. These are equality matches, not LIKE patterns,
                // so the underscores are literal. A table without these names is left unchanged
                // and no error is raised.
                if (componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.USA_2024_120bA_19D
                    || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.MCM1000500PSU
                    || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.Iec61000430Class_A_Ed3
                    || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensATest)
                {
                    // None of the HRMSINCYC or PWRHRMSACT names updated here is inserted by this
                    // script, so these updates act only on rows that existed before the upgrade.
                    sb.AppendLine("UPDATE MeasurementParameters SET FetchDataMethodFlag = 5 WHERE Parameter = 'MULTI_STD_HRMSINCYC_0:511_BHCYC_CH_#';");
                    sb.AppendLine("UPDATE MeasurementParameters SET FetchDataMethodFlag = 5 WHERE Parameter = 'MULTI_STD_PWRHRMSACT_0:511_BCYC_UP1_FEEDER_#';");
                    sb.AppendLine("UPDATE MeasurementParameters SET FetchDataMethodFlag = 5 WHERE Parameter = 'MULTI_STD_PWRHRMSACT_0:511_BCYC_UP2_FEEDER_#';");
                    sb.AppendLine("UPDATE MeasurementParameters SET FetchDataMethodFlag = 5 WHERE Parameter = 'MULTI_STD_PWRHRMSACT_0:511_BCYC_UP3_FEEDER_#';");
                }


                // Only the first two of the three types in the last demand block reach this block;
                // the third is not affected by any update here. The block is appended after every
                // insert, so its LIKE updates also reach rows this same script just inserted, such
                // as the seven TDD rows, which were already inserted with 0.
                if (componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.EnhancedDspClass2 || componentUnitTypeEnum == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.SiemensA2)
                {
                    // Each statement matches by prefix, so MULTI_STD_HRMSPER% covers every
                    // harmonic range and interval under that stem. A pattern that matches no row
                    // has no effect.
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'MULTI_STD_HRMSPER%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'MULTI_STD_IHRMSA%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'MULTI_STD_IHRMSB%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'MULTI_STD_HRMSPER%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'MULTI_STD_IHRMSPA%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'MULTI_STD_HRMSINCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_ACTPWRF%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_ACTPWRH%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_APPPWRF%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_APPPWRH%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_CRESTF_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_FREQBYPHASE%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_KF_B10MINE%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_KF_B3SEC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_NSEQ_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_NSEQ_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_ZSEQ_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_ZSEQ_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_ZUNBAL_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_STD_ZUNBAL_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_PFH%';");
                    // STD_PHASORANG rows also got Quantity 10 at the start of the script, because
                    // STD_PHASOR% matches them; this line changes only their SupportInstant.
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_PHASORANG%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_PSEQ_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_PSEQ_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_REAPWRH%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_RMSNONFUND%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_RMSFUND%';");
                    // STD_TDD% reaches every TDD row, including the seven inserted earlier in this
                    // script for these two types.
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_TDD%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDEVEN_B10MIN%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDEVEN_B3SEC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDEVEN_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDEVEN_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDODD_B10MIN%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDODD_B3SEC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDODD_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THDODD_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THD_B10MIN%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THD_B3SEC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THD_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_THD_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_TOLERANCE%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_UNBAL_BCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_UNBAL_BHCYC%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'STD_WAVE%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'TEMPDSP%';");
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 0 WHERE Parameter LIKE 'TEMPPSU%';");
                    // Unlike the statements above, this update has no Parameter filter: once the
                    // named rows are set to 0, every remaining row in the whole table with
                    // SupportInstant 1 becomes 2. Trace: a row at 1 that matched a pattern above
                    // ends at 0, a row at 1 that matched none ends at 2, and rows at 0 or any
                    // other value keep their value. Running the two kinds of update in the other
                    // order gives the same end values, because the zeroing ignores the current
                    // value.
                    sb.AppendLine("UPDATE MeasurementParameters SET SupportInstant = 2 WHERE SupportInstant = 1;");
                }

            }
            else if (ConfValue == "Siemens PAC5200")
            {
                #region instant for siemens 5200 meterType
                // Reached only when TryParse fails and the stored text equals the literal in the
                // else-if exactly. That literal contains a space, so it can never arrive through
                // the enum branch. The == comparison is ordinal and case-sensitive, so any other
                // spelling gets no per-unit rows. This branch writes the 22 rows of the shared
                // harmonic block, without its four IS3SEC rows, using the same column values.
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_BHCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TDD_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_0:511_BHCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_0:511_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('MULTI_STD_HDD_1:50_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,1,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_BHCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_BCYC_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_TIF_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B200MS_CH_#', 8, 'IS1MIN', 0, 1,0,0,0,1,1,2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B3SEC_CH_#', 8, 'IS1MIN',0, 1,0,0,0,1,1,2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B10MIN_CH_#', 8, 'IS10MIN', 0, 1, 0, 0, 0, 0,0, 2,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_THDI_B2HOUR_CH_#', 8, 'IS2HOUR', 0, 1,6,0,0,0,0,2,9,'');");
                // The 20 demand rows repeat the full UP1, UP2, UP3 and UP123 set of the five-type
                // billing block, but without the 15 energy rows that block adds.
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDINREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTACT_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDOUTREA_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP1_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP2_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP3_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");
                sb.AppendLine("INSERT INTO MeasurementParameters (Parameter, Quantity, Interval, SupportInstant, SupportFetchingMethod, FetchDataMethodFlag, FetchingPeriod, FetchingHistoricalPeriod, Resolution_2, Resolution_3, SupportChannelType, FENROBEXType, Details) VALUES ('STD_DEMANDAPP_BAUTO_UP123_FEEDER_#', 8, 'ISN', 0, 1,6,0,0,0,0,4,9,'');");

                #endregion
            }

            #endregion
            #endregion

            #region
            // The script is copied into a second builder before it runs. The text sent is the same
            // as what sb holds, so the statements run in the order they were appended above.
            StringBuilder query = new StringBuilder(sb.ToString());
            #endregion
            // The whole catalogue script goes to the database as a single ScriptQuery in one
            // ExecuteNonQuery call. For a missing or unparsed unit type, the script holds the
            // phasor update, the four deletes and the summary flag insert.
            dataAgent.ExecuteNonQuery(new ScriptQuery(query.ToString()));
        }

        /// <summary>
        /// Reads the unit type again, builds a second script of configuration changes and runs it
        /// in one call. Placeholder rows are removed for any unit type that parses. Device access
        /// values are rewritten only for two unit types, and a website password row is added only
        /// for the literal tested below. The two billing interval rows are added for every unit
        /// type, including a missing one.
        /// </summary>
        private void UpgradeComponentConfigurations(DataAgent dataAgent)
        {
            // Same SELECT as in the catalogue step, issued again here because the two steps share
            // no field.
            FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery alignment_scriptQuery = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery("SELECT ConfValue FROM Conf_Configurations WHERE ConfName ='STD_COMPONENT_UNIT_TYPE' AND IsValid = 1");
            string componentUnit = null;

            using (DbDataReader reader = dataAgent.ExecuteReader(alignment_scriptQuery))
            {
                // As before, the last valid row read wins, and no row leaves componentUnit null.
                // Null does not parse and does not equal the literal below, so only the two
                // billing interval inserts are written.
                while (reader.Read())
                {
                    componentUnit = reader.GetString(0);
                }
            }
            // Collects the configuration statements. As in the catalogue script, each one ends
            // with its own semicolon so they can be joined into one text.
            StringBuilder updateConfiguration = new StringBuilder();


            #region Component type specific configurations

            // componentUpdateFTP is read only inside the success branch. When TryParse fails it
            // holds the enum's default value, which nothing uses.
            FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum componentUpdateFTP;
            if (Enum.TryParse(componentUnit, out componentUpdateFTP))
            {
                // These five deletes run for every unit type that parses, but not for the text
                // literal below or for an unreadable value, which keep their NoValue rows. Each
                // delete removes only rows whose value is exactly 'NoValue'. In LIKE the
                // underscores also match any single character, so a name with another character in
                // those positions would match too.
                updateConfiguration.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName LIKE 'STD_NAME_CH_%'AND ConfValue = 'NoValue';");
                updateConfiguration.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName LIKE 'STD_TAG_CH_%'AND ConfValue = 'NoValue';");
                updateConfiguration.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName LIKE 'STD_NETWORK_CH_%'AND ConfValue = 'NoValue';");
                updateConfiguration.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName LIKE 'STD_FEEDER_CH_%'AND ConfValue = 'NoValue';");
                updateConfiguration.AppendLine("DELETE FROM Conf_Configurations WHERE ConfName LIKE 'STD_FEEDER_TOPOLOGY_CH_%'AND ConfValue = 'NoValue';");

                // Only PSU_MCM and MCM1000500PSU get the device access changes. Each UPDATE also
                // requires the current ConfValue to equal a given old value, so a value a user has
                // already changed is left alone. A second run finds nothing more to update.
                if (componentUpdateFTP == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.PSU_MCM|| componentUpdateFTP == FENROBEX.Data.Component.Enum.ComponentUnitTypeEnum.MCM1000500PSU)
                {
                    // The user names, both passwords, the download directory and the upgrade path
                    // all use this guarded pattern. Each of these six UPDATEs changes at most the
                    // rows whose name and old value both match.
                    updateConfiguration.AppendLine(@"UPDATE Conf_Configurations SET ConfValue = 'user0' WHERE ConfName = 'STD_FILE_FETCHER_FTP_USER_NAME'AND ConfValue = 'PQZ';");
                    // The stored password is replaced only while it still equals the old stored
                    // text, and the new text is written into ConfValue as it stands.
                    updateConfiguration.AppendLine(@"UPDATE Conf_Configurations SET ConfValue = '<DEVICE_FTP_PASSWORD>' WHERE ConfName = 'STD_FILE_FETCHER_FTP_PASSWORD'AND ConfValue = '<LEGACY_FTP_PASSWORD>';");
                    // The directory row is rewritten only when its value is exactly the old path,
                    // so a path with a trailing slash or any other edit is not changed.
                    updateConfiguration.AppendLine(@"UPDATE Conf_Configurations SET ConfValue = '/PQZ/PQZDA_' WHERE ConfName = 'STD_FILE_DOWNLOAD_DIRECTORY_PATH'AND ConfValue = '/PQZDA_';");
                    updateConfiguration.AppendLine(@"UPDATE Conf_Configurations SET ConfValue = 'user0' WHERE ConfName = 'STD_COMPONENT_UPGRADE_USER_NAME'AND ConfValue = 'upgrade';");
                    updateConfiguration.AppendLine(@"UPDATE Conf_Configurations SET ConfValue = '<DEVICE_FTP_PASSWORD>' WHERE ConfName = 'STD_COMPONENT_UPGRADE_PASSWORD'AND ConfValue = '<LEGACY_UPGRADE_PASSWORD>';");
                    // The upgrade path is set only where the stored value matches the empty
                    // literal; a row holding any other path keeps it.
                    updateConfiguration.AppendLine(@"UPDATE Conf_Configurations SET ConfValue = '/PQZ/upgrade' WHERE ConfName = 'STD_COMPONENT_UPGRADE_PATH'AND ConfValue = '';");
                    // Unlike the UPDATEs above, this INSERT has no condition on the table's
                    // current contents, so it adds the row with 'False' on every run for these two
                    // types.
                    updateConfiguration.AppendLine(@"INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_DEVICE_ENABLE_SECURE_COMMUNICATION', 'BOOL', 'False', 0, 1);");
                }
            }
            // Tested on the raw text rather than the parsed enum, because this literal can never
            // parse. It is an independent if, but it can never run together with the branch above,
            // since no string both parses and equals this text.
            if (componentUnit == "Siemens PAC5200")
            {
                updateConfiguration.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_DEVICE_WEBSITE_PASSWORD', 'STRING', '', 0, 1);");
            }
            #endregion
            // These two INT1 rows, each set to '3', are inserted for every unit type and every
            // read result, after any type-specific statements.
            updateConfiguration.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_ENERGY_BILLING_INTERVAL', 'INT1', '3', 0, 1);");
            // The sub-interval is stored as its own row next to the interval row, with the same
            // starting value.
            updateConfiguration.AppendLine("INSERT INTO Conf_Configurations (ConfName, ConfType, ConfValue, TimeStamp, IsValid) VALUES ('STD_ENERGY_BILLING_SUB_INTERVAL', 'INT1', '3', 0, 1);");


            // The whole configuration script, from the deletes to the billing rows, runs as one
            // ScriptQuery in the order its lines were appended.
            FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery updateConf_scriptQuery = new FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery(updateConfiguration.ToString());
            dataAgent.ExecuteNonQuery(updateConf_scriptQuery);

        }

        /// <summary>
        /// Adds an IsMasked bit column to Ev_Events and then sets it to 0 on every existing row.
        /// Both statements go as a list of separate ScriptQuery objects to the DataAgent overload
        /// that takes a list.
        /// </summary>
        private void UpgradeEventTable(DataAgent dataAgent)
        {
            // The column is added without a default or NOT NULL, so existing rows hold NULL in
            // IsMasked until the UPDATE below runs.
            string query = "ALTER TABLE Ev_Events ADD IsMasked bit;";

            // A list is used instead of one joined script, so each statement is its own
            // ScriptQuery.
            List<ScriptQuery> queries = new List<ScriptQuery>();
            // The ALTER is queued first because the UPDATE names the new column and cannot run
            // before that column exists.
            queries.Add(new ScriptQuery(query));

            // UPDATE - Ev_Events
            query = "UPDATE Ev_Events SET IsMasked = 0;";
            // The UPDATE has no WHERE clause, so after it runs no existing event row holds NULL in
            // IsMasked.
            queries.Add(new ScriptQuery(query));

            // Both queries go to the list overload in one call, in list order: the ALTER first,
            // then the UPDATE.
            dataAgent.ExecuteNonQuery(queries);
        }
    }
}
