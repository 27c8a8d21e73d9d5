/*
 * Provides the view models for entering a line impedance in one of several input modes, plus
 * helpers that pick a mode and write impedances into a configuration container. Each mode keeps
 * the raw text of its fields, parses it into nullable numbers, and reports per-field errors
 * through the IDataErrorInfo indexer. It writes the parsed values into the shared Impedance only
 * when AcceptChanges runs, but the section length text goes straight into Impedance as soon as it
 * parses. The expected order is CreateInputObject (which runs Init), then edits, IsValid and
 * AcceptChanges; the Fill methods then read whatever Impedance holds, so values reach the
 * container only after AcceptChanges has stored them.
 */
using System;
using System.ComponentModel;
using System.Numerics;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.FaultLocationTaskUI.ViewModel
{
    #region ViewModels
    /// <summary>
    /// Base for the impedance input modes. WPF reads errors per property through the IDataErrorInfo
    /// indexer, and an empty string means the property is valid.
    /// </summary>
    public abstract class InputBaseViewModel : IDataErrorInfo
    {
        /// <summary>
        /// Holds the last text typed for the section length. An empty value means nothing has been
        /// typed yet, and the getter then falls back to the stored number.
        /// </summary>
        private string _sectionLegnthStr = string.Empty;

        /// <summary>
        /// Implementations return an empty string when the named property is valid or is not one
        /// they check, and a translated message otherwise. The indexer below forwards every WPF
        /// error query here.
        /// </summary>
        protected abstract string ValidateProperty(string columnName);

        /// <summary>
        /// The Impedance passed in is the object this view model writes into, both for
        /// SectionLength at once and for the other values in AcceptChanges, so the caller sees the
        /// changes through its own reference.
        /// </summary>
        public InputBaseViewModel(Impedance imp)
        {
            Impedance = imp;
        }

        public Impedance Impedance { get; protected set; }


        /// <summary>
        /// Reads and writes Impedance directly with no validation. It does not touch
        /// _sectionLegnthStr, so if text was typed earlier, SectionLengthStr keeps showing that
        /// text after this setter runs.
        /// </summary>
        public double SectionLength
        {
            get
            {
                return Impedance.SectionLength;
            }
            set
            {
                Impedance.SectionLength = value;
            }
        }


        public string SectionLengthStr
        {
            get
            {
                // While no text has been typed, this shows the stored length, so a new section
                // shows Impedance.SectionLength's current value.
                if (string.IsNullOrEmpty(_sectionLegnthStr))
                {
                    // The number is formatted with the current culture, which is also the culture
                    // Double.TryParse uses when the text comes back through the setter.
                    return Impedance.SectionLength.ToString();
                }

                return _sectionLegnthStr;
            }
            set
            {
                // The raw text is kept even if it fails to parse, so validation can report it.
                // Only text that parses is pushed into Impedance; text that fails leaves the last
                // good length in place.
                _sectionLegnthStr = value;
                // Setting an empty string clears the typed text without changing Impedance, so the
                // getter shows the stored length again on its next read.
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        Impedance.SectionLength = d;
                    }
                }
            }
        }


        /// <summary>
        /// Implementations check the parsed nullable numbers, not the raw text, so a field whose
        /// text fails to parse counts as missing.
        /// </summary>
        internal abstract bool IsValid();

        /// <summary>
        /// Implementations copy the parsed values into Impedance. Only the section length reaches
        /// Impedance before this call.
        /// </summary>
        internal abstract void AcceptChanges();

        /// <summary>
        /// Set by CreateInputObject before Init runs, and only stored in the code shown here.
        /// </summary>
        public bool IsSectionImpedance { get; set; }
        /// <summary>
        /// When isNew is false, implementations fill the text properties from Impedance. When it is
        /// true, the text stays null and every field starts empty.
        /// </summary>
        internal abstract void Init(bool isNew);

        #region IDataErrorInfo

        /// <summary>
        /// Returns null because errors are reported only per property, through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// WPF calls this with a bound property name such as "KStr" and treats an empty result as
        /// valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return ValidateProperty(columnName);
            }
        }

        #endregion
       
    }

    internal static class InputUtils
    {
        /// <summary>
        /// Chooses the view model for the input mode. IsSectionImpedance must be set before Init,
        /// which loads the stored values into the text fields when isNew is false.
        /// </summary>
        internal static InputBaseViewModel CreateInputObject(Impedance impedance, FaultLocationInputMode inputMode, bool isNew, bool isSection = false)
        {
            InputBaseViewModel inputModel = null;
            
            // Each case builds a view model over the same Impedance. The mode chosen decides which
            // text fields the user edits and how AcceptChanges converts them.
            switch(inputMode)
            {
                case FaultLocationInputMode.IMPEDANCE_LOOP:
                {
                    inputModel = new Z1_Z0_InputViewModel(impedance);
                    break;
                }
                case FaultLocationInputMode.K_ANGLE:
                {
                    inputModel = new K_Z_InputViewModel(impedance);
                    break;
                }
                case FaultLocationInputMode.R1_X1_R0_X0:
                {
                    inputModel = new R1_X1_R0_X0_InputViewModel(impedance);
                    break;
                }
                case FaultLocationInputMode.RN_RX:
                {
                    inputModel = new R_X_Rn_Rx_InputViewModel(impedance);
                    break;
                }
              

                default:
                    // A mode with no case throws here, before IsSectionImpedance or Init is
                    // reached, so no half-initialised model is returned.
                    throw new ArgumentOutOfRangeException(nameof(inputMode));
            }
            inputModel.IsSectionImpedance = isSection;
            inputModel.Init(isNew);
            return inputModel;
        }

        /// <summary>
        /// Writes one impedance under the plain keys from codes, each value paired with the code of
        /// the same name. These are the same keys that the first section gets in
        /// Fill_Line_K_Z_Values, but no line length key is written.
        /// </summary>
        internal static void Fill_K_Z_Values(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer, Impedance impedance, R_X_ParametersCodes codes)
        {
            // The input mode is stored as a byte together with the four R/X values. K/angle input
            // is saved in R/X form, because AcceptChanges has already converted it.
            var cfg01 = new CustomConfiguration(codes.INPUT_MODE, FENROBEXType.UINT1);
            // InputMethod is stored as a single unsigned byte, matching the UINT1 type given to
            // the key.
            addOnTaskConfigurationContainer.Add(cfg01, new FENROBEXValue<byte>((byte)impedance.InputMethod, FENROBEXType.UINT1));

            var cfgZ1Z0 = new CustomConfiguration(codes.R1_CODE, FENROBEXType.REAL8);
            addOnTaskConfigurationContainer.Add(cfgZ1Z0, new FENROBEXValue<double>(impedance.R1, FENROBEXType.REAL8));

            var cfgZ1 = new CustomConfiguration(codes.R0_CODE, FENROBEXType.REAL8);
            addOnTaskConfigurationContainer.Add(cfgZ1, new FENROBEXValue<double>(impedance.R0, FENROBEXType.REAL8));

            var cfgZ0L = new CustomConfiguration(codes.X1_CODE, FENROBEXType.REAL8);
            addOnTaskConfigurationContainer.Add(cfgZ0L, new FENROBEXValue<double>(impedance.X1, FENROBEXType.REAL8));

            var cfgZ0A = new CustomConfiguration(codes.X0_CODE, FENROBEXType.REAL8);
            addOnTaskConfigurationContainer.Add(cfgZ0A, new FENROBEXValue<double>(impedance.X0, FENROBEXType.REAL8));
        }

        /// <summary>
        /// Writes five values for each section (input mode, R1, R0, X1 and X0), plus one line
        /// length key for each section. An empty list writes nothing.
        /// </summary>
        internal static void Fill_Line_K_Z_Values(ConfigurationParameterAndValueContainer addOnTaskConfigurationContainer, System.Collections.Generic.List<Impedance> impedances, R_X_ParametersCodes codes)
        {
            // The first section uses the plain codes and later ones add "_i"; for example, the
            // third section writes codes.R1_CODE + "_2". The order of the list therefore fixes
            // which keys each section gets.
            for (var i = 0; i < impedances.Count; i++)
            {
                var impedance = impedances[i];
                var strIndex = string.Empty;
                // Index 0 gets no suffix, so with a single section the impedance keys match those
                // written by Fill_K_Z_Values.
                if (i != 0)
                {
                    strIndex = $"_{i}";
                }
                var cfg01 = new CustomConfiguration(codes.INPUT_MODE + strIndex, FENROBEXType.UINT1);
                addOnTaskConfigurationContainer.Add(cfg01, new FENROBEXValue<byte>((byte)impedance.InputMethod, FENROBEXType.UINT1));

                var cfgZ1Z0 = new CustomConfiguration(codes.R1_CODE + strIndex, FENROBEXType.REAL8);
                addOnTaskConfigurationContainer.Add(cfgZ1Z0, new FENROBEXValue<double>(impedance.R1, FENROBEXType.REAL8));

                var cfgZ1 = new CustomConfiguration(codes.R0_CODE + strIndex, FENROBEXType.REAL8);
                addOnTaskConfigurationContainer.Add(cfgZ1, new FENROBEXValue<double>(impedance.R0, FENROBEXType.REAL8));

                var cfgZ0L = new CustomConfiguration(codes.X1_CODE + strIndex, FENROBEXType.REAL8);
                addOnTaskConfigurationContainer.Add(cfgZ0L, new FENROBEXValue<double>(impedance.X1, FENROBEXType.REAL8));

                var cfgZ0A = new CustomConfiguration(codes.X0_CODE + strIndex, FENROBEXType.REAL8);
                addOnTaskConfigurationContainer.Add(cfgZ0A, new FENROBEXValue<double>(impedance.X0, FENROBEXType.REAL8));


                // Unlike the other keys, the line length key is a fixed string rather than a value
                // from codes.
                var sectionLength =new CustomConfiguration($"FAULT_LOCATION_LINE_LENGTH_ID{strIndex}", FENROBEXType.REAL8);
                // SectionLength comes from Impedance, which SectionLengthStr updates as soon as
                // its text parses, so this value does not depend on AcceptChanges having run.
                addOnTaskConfigurationContainer.Add(sectionLength, new FENROBEXValue<double>(impedance.SectionLength, FENROBEXType.REAL8));
            }
        }
    }

    /// <summary>
    /// Input as Z1 magnitude and angle plus K magnitude and angle, with both angles in degrees. It
    /// is converted to R/X only when AcceptChanges runs.
    /// </summary>
    public class K_Z_InputViewModel : InputBaseViewModel
    {
        /// <summary>
        /// Raw text of the four fields as typed. These stay null until Init or a binding sets them.
        /// </summary>
        private string _kStr;
        private string _zAngleStr;
        private string _zStr;
        private string _kAngleStr;

        public K_Z_InputViewModel(Impedance impedance)
         : base(impedance)
        {
         
        }

        /// <summary>
        /// Parsed values. Each is null while its text is empty or fails to parse; IsValid and
        /// AcceptChanges read these rather than the text.
        /// </summary>
        public double? K { get; set; }
        public double? KAngle { get; set; }
        public double? Z { get; set; }
        public double? ZAngle { get; set; }

        public string KStr
        {
            get { return _kStr; }
            // Empty or unparsable text sets the numeric value to null, so IsValid fails until the
            // text parses. The same rule applies to the other three text properties.
            set
            { 
                _kStr = value;
                if(!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if(Double.TryParse(value, out d))
                    {
                        K = d;
                    }
                    else
                    {
                        K = null;
                    }
                }
                else
                {
                    K = null;
                }
            }
        }

        /// <summary>
        /// Follows the same parsing rule as KStr: a failed or empty parse sets KAngle to null.
        /// </summary>
        public string KAngleStr
        {
            get
            {
                return _kAngleStr;
            }
            set
            {
                _kAngleStr = value;
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        KAngle = d;
                    }
                    else
                    {
                        KAngle = null;
                    }
                }
                else
                {
                    KAngle = null;
                }
            }
        }

        /// <summary>
        /// Follows the same parsing rule as KStr, for the Z1 magnitude.
        /// </summary>
        public string ZStr
        {
            get { return _zStr; }
            set
            {
                _zStr = value;
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        Z = d;
                    }
                    else
                    {
                        Z = null;
                    }
                }
                else
                {
                    Z = null;
                }
            }
        }

        /// <summary>
        /// Follows the same parsing rule as KStr, for the Z1 angle in degrees.
        /// </summary>
        public string ZAngleStr
        {
            get { return _zAngleStr; }
            set
            {
                _zAngleStr = value;
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        ZAngle = d;
                    }
                    else
                    {
                        ZAngle = null;
                    }
                }
                else
                {
                    ZAngle = null;
                }
            }
        }

        internal override bool IsValid()
        {
            // Requires Z and K to be greater than zero, and both angles to be zero or more.
            return Z.HasValue && ZAngle.HasValue && K.HasValue && KAngle.HasValue && Z.Value > 0 && K.Value > 0 && ZAngle.Value >= 0 && KAngle.Value >= 0;
        }

        /// <summary>
        /// Checks only the four K and Z text fields. Any other name, SectionLengthStr included,
        /// returns an empty string, so this mode never flags the section length.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {

            // Stays empty when the property passes, or when the switch has no case for the name.
            string error = string.Empty;
            switch (columnName)
            {
                
                case "ZStr":
                {
                    if (String.IsNullOrEmpty(ZStr))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z", "Z0 can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if (!Double.TryParse(ZStr, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z", "Z0 should be a number");
                        }
                        else
                        {
                            // Zero is rejected, so for example "0" gets the greater-than-zero
                            // message while "0.01" passes.
                            if (d <= 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_Z", "Z0 should be greater than zero");
                            }
                        }
                    }
                    break;
                }

                case "ZAngleStr":
                {
                    if (String.IsNullOrEmpty(ZAngleStr))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_ZAngle", "The angle can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if (!Double.TryParse(ZAngleStr, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_ZAngle", "The angle should be a number");
                        }
                        else
                        {
                            // Zero is accepted here, so a Z1 angle of 0 degrees is valid. Only
                            // negative angles are flagged.
                            if (d < 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_ZAngle", "The angle should be non negative");
                            }
                        }
                    }
                    break;
                }
                case "KStr":
                {
                    if (String.IsNullOrEmpty(KStr))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z1", "Z1 can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if(!Double.TryParse(KStr, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_K", "K should be a number");
                        }
                        else
                        {
                            if (d <= 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_K1", "K should be greater than zero");
                            }
                        }
                    }
                    break;
                }

                case "KAngleStr":
                {
                    if (String.IsNullOrEmpty(KAngleStr))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_KAngle", "K can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if (!Double.TryParse(KAngleStr, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_KAngle", "K should be a number");
                        }
                        else
                        {
                            // The K angle check here rejects zero, while IsValid accepts a zero K
                            // angle.
                            if (d <= 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_KAngle", "K should be greater than zero");
                            }
                        }
                    }
                    break;
                }
            }

            return error;
        }

        internal override void AcceptChanges()
        {
            // If any of the four values is null, reading .Value throws before InitImpedance is
            // called. The catch absorbs the exception and Impedance keeps its previous values.
            try
            {
                // Degrees are converted to radians before building the complex values. Z0 = 3·K·Z1
                // + Z1; for example, Z1 = 10∠0° and K = 0.5∠0° give Z0 = 25.
                var Z1 = Complex.FromPolarCoordinates(Z.Value, Math.PI * (ZAngle.Value / (180.0)));
                var Z0 = Complex.FromPolarCoordinates(K.Value, Math.PI * (KAngle.Value / (180.0))) * Z1 * 3 + Z1;
                // The argument order is R0, X0, R1, X1, the same order the R/X mode uses.
                Impedance.InitImpedance(Z0.Real, Z0.Imaginary, Z1.Real, Z1.Imaginary);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When isNew is true, nothing is set. The text stays null, so every field shows its "can
        /// not be null" message until the user types a value.
        /// </summary>
        internal override void Init(bool isNew)
        {
            if (!isNew)
            {
                // Values are rounded to four decimals for display. Passing them through the
                // setters also fills K, KAngle, Z and ZAngle.
                KStr = Math.Round(Impedance.K_Amplitude, 4).ToString();
                // Because the text is rounded, accepting without edits recomputes R/X from the
                // rounded values. For example, a stored K of 0.123456 comes back as 0.1235.
                KAngleStr = Math.Round(Impedance.K_Angle, 4).ToString();

                ZStr = Math.Round(Impedance.Z1_Amplitude, 4).ToString();
                ZAngleStr = Math.Round(Impedance.Z1_Angle, 4).ToString();
            }
        }
    }

    /// <summary>
    /// Direct input of positive-sequence and zero-sequence resistance and reactance. This mode is
    /// the only one here that also validates the section length text.
    /// </summary>
    public class R1_X1_R0_X0_InputViewModel : InputBaseViewModel
    {
        /// <summary>
        /// Raw text of the four resistance and reactance fields. Each setter parses its text into
        /// the matching nullable property.
        /// </summary>
        private string _strR1;
        private string _strX1;
        private string _strX0;
        private string _strR0;

        public R1_X1_R0_X0_InputViewModel(Impedance impedance)
        : base(impedance)
        {
        }
        /// <summary>
        /// Null while R1Str is empty or fails to parse. The same rule holds for X1, X0 and R0
        /// below.
        /// </summary>
        public double? R1 { get; set; }
        public string R1Str
        {
            get { return _strR1; }
            set
            {
                _strR1 = value;
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        R1 = d;
                    }
                    else
                    {
                        R1 = null;
                    }
                }
                else
                {
                    R1 = null;
                }
            }
        }

        public double? X1 { get; set; }
        public string X1Str
        {
            get { return _strX1; }
            set
            {
                _strX1 = value;
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        X1 = d;
                    }
                    else
                    {
                        X1 = null;
                    }
                }
                else
                {
                    X1 = null;
                }
            }
        }

        public double? X0 { get; set; }
        public string X0Str
        {
            get { return _strX0; }
            set
            {
                _strX0 = value;
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        X0 = d;
                    }
                    else
                    {
                        X0 = null;
                    }
                }
                else
                {
                    X0 = null;
                }
            }
        }

        public double? R0 { get; set; }
        public string R0Str
        {
            get { return _strR0; }
            set
            {
                _strR0 = value;
                if (!string.IsNullOrEmpty(value))
                {
                    double d = 0;
                    if (Double.TryParse(value, out d))
                    {
                        R0 = d;
                    }
                    else
                    {
                        R0 = null;
                    }
                }
                else
                {
                    R0 = null;
                }
            }
        }
        /// <summary>
        /// Checks the four R/X fields and, unlike the K/Z mode, the section length text as well.
        /// Any other property name returns an empty string.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            string error = string.Empty;
            switch (columnName)
            {
                
                case "R1Str":
                {
                    if (String.IsNullOrEmpty(R1Str))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_R1", "R1 can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if(!Double.TryParse(R1Str, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_R1", "R1 should be a number");
                        }
                        else
                        {
                            // Zero is rejected, so for example "0" gets the greater-than-zero
                            // message. The same holds for R0, X0 and X1 below, in line with
                            // IsValid.
                            if (d <= 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_R1", "R1 should be greater than zero");
                            }
                        }
                    }
                    break;
                }
                case "R0Str":
                {
                    if (String.IsNullOrEmpty(R0Str))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_R0", "R0 can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if (!Double.TryParse(R0Str, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_R0", "R0 should be a number");
                        }
                        else
                        {
                            if (d <= 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_R0", "R0 should be greater than zero");
                            }
                        }
                    }
                    break;
                }
                case "X0Str":
                {
                    if (String.IsNullOrEmpty(X0Str))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_X0", "X0 can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if (!Double.TryParse(X0Str, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_X0", "X0 should be a number");
                        }
                        else
                        {
                            if (d <= 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_X0", "X0 should be greater than zero");
                            }
                        }
                    }
                    break;
                }

                case "X1Str":
                {
                    if (String.IsNullOrEmpty(X1Str))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_X1", "X1 can not be null");
                    }
                    else
                    {
                        double d = 0;
                        if (!Double.TryParse(X1Str, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_X1", "X1 should be a number");
                        }
                        else
                        {
                            if (d <= 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_X1", "X1 should be greater than zero");
                            }
                        }
                    }
                    break;
                }

                case "SectionLengthStr":
                {
                    if (String.IsNullOrEmpty(SectionLengthStr))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
                    }
                    else
                    {
                        double d = 0;
                        // Parses the getter's result, which is the typed text or, while nothing is
                        // typed, the stored length formatted as text.
                        if (!Double.TryParse(SectionLengthStr, out d))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotANumber_LineLength", "Line length must be a number");
                        }
                        else
                        {
                            // Zero is allowed here, so for example "0" passes and "-1" is flagged.
                            // The four impedance values, by contrast, must be greater than zero.
                            if (d < 0)
                            {
                                error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeNegative", "Value can't be negative");
                            }
                        }
                    }
                    break;
                }
            }
            return error;
        }

        internal override bool IsValid()
        {
            // All four values must be strictly positive. A zero reactance or resistance is
            // rejected here and in the per-field messages.
            return X1.HasValue && X0.HasValue && R1.HasValue && R0.HasValue && X1.Value > 0 && X0.Value > 0 && R1.Value > 0 && R0.Value > 0;
        }

        /// <summary>
        /// Writes the parsed values straight into Impedance with no conversion, because this mode
        /// already holds R/X values.
        /// </summary>
        internal override void AcceptChanges()
        {
             try
            {
                // If any value is missing, the impedance is reset to all zeros rather than keeping
                // the old values.
                if (R0.HasValue && X0.HasValue && R1.HasValue && X1.HasValue)
                {
                    // The arguments go in the order R0, X0, R1, X1, which is the order
                    // InitImpedance takes.
                    Impedance.InitImpedance(R0.Value, X0.Value, R1.Value, X1.Value);
                }
                else
                {
                    Impedance.InitImpedance(0, 0, 0, 0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the stored R/X values into the text fields, which through their setters also fills
        /// R1, R0, X1 and X0. New models leave all four empty.
        /// </summary>
        internal override void Init(bool isNew)
        {
            try
            {
                if (!isNew)
                {
                    // ToString() here is not rounded and uses the current culture, which is also
                    // what Double.TryParse uses when the text is parsed back.
                    R1Str = Impedance.R1.ToString();
                    R0Str = Impedance.R0.ToString();

                    X1Str = Impedance.X1.ToString();
                    X0Str = Impedance.X0.ToString();
                }
            }
            catch (Exception)
            {
            }
        }
     }
    #endregion
}
