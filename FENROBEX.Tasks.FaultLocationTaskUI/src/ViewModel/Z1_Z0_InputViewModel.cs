/*
 * Holds an impedance given in polar form, as magnitudes Z1 and Z0 with angles in degrees, and
 * converts it to the real and imaginary parts given to Impedance.InitImpedance. Each string setter
 * stores the typed text and parses it into a nullable double that is null on empty or unparseable
 * text. ValidateProperty produces per-field messages from the strings, IsValid checks the doubles,
 * and AcceptChanges converts them with Complex.FromPolarCoordinates. Init loads amplitudes and
 * angles from an existing Impedance through the same setters.
 */
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Translator;
using System;
using System.Numerics;

namespace FENROBEX.Tasks.FaultLocationTaskUI.ViewModel
{
    /// <summary>
    /// Form model for polar impedance input; the Impedance given to the constructor goes to the
    /// base class and receives the converted values.
    /// </summary>
    public class Z1_Z0_InputViewModel : InputBaseViewModel
    {
        #region Private fields
        /// <summary>
        /// Raw text for each of the four inputs, kept apart from the parsed doubles so that text
        /// which does not parse stays visible in the view.
        /// </summary>
        private string _z1;
        private string _z0Angle;
        private string _z1Angle;
        private string _z0;

        #endregion

        #region ctor
        public Z1_Z0_InputViewModel(Impedance impedance) : base(impedance)
        {

        }
        #endregion

        #region Props

        /// <summary>
        /// Parsed magnitude of Z1; null while Z1Str is empty or not a number.
        /// </summary>
        public double? Z1 { get; set; }

        public double? Z0 { get; set; }




        /// <summary>
        /// Parsed angle of Z1 in degrees; AcceptChanges converts it to radians.
        /// </summary>
        public double? Z1Angle { get; set; }

        public double? Z0Angle { get; set; }


        public string Z1Str
        {
            get
            {
                return _z1;
            }
            set
            {
                // The text is stored first, then Z1 is set to the parsed number or to null when
                // parsing fails or the text is empty.
                _z1 = value;
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        Z1 = d;
                    }
                    else
                    {
                        Z1 = null;
                    }
                }
                else
                {
                    Z1 = null;
                }
            }
        }

        public string Z1AngleStr
        {
            get
            {
                return _z1Angle;
            }
            set
            {
                _z1Angle = value;
                // Angles use the same parse; a negative value parses fine and is rejected only by
                // validation and IsValid.
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        Z1Angle = d;
                    }
                    else
                    {
                        Z1Angle = null;
                    }
                }
                else
                {
                    Z1Angle = null;
                }
            }
        }

        public string Z0Str
        {
            get
            {
                return _z0;
            }
            set
            {
                _z0 = value;
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        Z0 = d;
                    }
                    else
                    {
                        Z0 = null;
                    }
                }
                else
                {
                    Z0 = null;
                }
            }
        }

        public string Z0AngleStr
        {
            get
            {
                return _z0Angle;
            }
            set
            {
                _z0Angle = value;
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        Z0Angle = d;
                    }
                    else
                    {
                        Z0Angle = null;
                    }
                }
                else
                {
                    Z0Angle = null;
                }
            }
        }


        #endregion

        #region Overrided methods

        /// <summary>
        /// The validators keep names from the R/X form: RLogic checks Z0Str, XLogic checks
        /// Z0AngleStr, XnLogic checks Z1Str and RnLogic checks Z1AngleStr. Any other property name
        /// yields no error.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            string result = string.Empty;
            switch (columnName)
            {
                case nameof(Z0Str):
                    result = RLogic();
                    break;
                case nameof(Z0AngleStr):
                    result = XLogic();
                    break;
                case nameof(Z1Str):
                    result = XnLogic();
                    break;
                case nameof(Z1AngleStr):
                    result = RnLogic();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Magnitudes must be strictly positive and angles zero or more, so an angle of exactly 0
        /// passes here; a null in any field makes the result false.
        /// </summary>
        internal override bool IsValid()
        {
            if (Z1.HasValue
                && Z1Angle.HasValue
                && Z0.HasValue
                && Z0Angle.HasValue
                && Z1 > 0
                && Z0 > 0
                && Z1Angle >= 0
                && Z0Angle >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Degrees become radians as π·deg/180, then FromPolarCoordinates gives magnitude·cos and
        /// magnitude·sin. Example: Z1 = 10 at 30° gives 8.660 + 5.0i, and Z0 = 20 at 90° gives
        /// about 0 + 20i; InitImpedance receives the parts of Z0 first, then those of Z1.
        /// </summary>
        internal override void AcceptChanges()
        {
            try
            {
                // Value throws if any field is null; the catch below then skips InitImpedance,
                // leaving Impedance unchanged.
                var z1Z = Complex.FromPolarCoordinates(Z1.Value, Math.PI * (Z1Angle.Value / 180));
                var z0Z = Complex.FromPolarCoordinates(Z0.Value, Math.PI * (Z0Angle.Value / 180));
                Impedance.InitImpedance(z0Z.Real, z0Z.Imaginary, z1Z.Real, z1Z.Imaginary);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// For an existing impedance, its amplitudes and angles are loaded as text through the
        /// setters; for a new one, all fields start empty.
        /// </summary>
        internal override void Init(bool isNew)
        {
            if (!isNew)
            {
                Z0Str = Impedance.Z0_Amplitude.ToString();
                Z1Str = Impedance.Z1_Amplitude.ToString();
                Z0AngleStr = Impedance.Z0_Angle.ToString();
                Z1AngleStr = Impedance.Z1_Angle.ToString();
            }
        }
        #endregion

        #region Validations
        /// <summary>
        /// Returns the empty string when Z0Str is a positive number; otherwise it returns one
        /// message, checking emptiness, then parsing, then sign, in that order.
        /// </summary>
        private string RLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(Z0Str))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z0",
                    "Z0 can not be null");
            }

            else if (!double.TryParse(Z0Str, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z0",
                   "Z0 should be a number");
            }
            else if (r <= 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_Z0",
                   "Z0 should be greater than zero");
            }

            return result;
        }

        /// <summary>
        /// Angle check for Z0: the sign test is r &lt; 0, so zero is accepted, unlike the magnitude
        /// checks, which reject zero.
        /// </summary>
        private string XLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(Z0AngleStr))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z0Angle",
                    "The angle can not be null");
            }
            else if (!double.TryParse(Z0AngleStr, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z0Angle",
                   "The angle should be a number");
            }
            else if (r < 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_Z0Angle",
                   "The angle should be non negative");
            }

            return result;
        }

        /// <summary>
        /// Same three checks as RLogic, applied to Z1Str.
        /// </summary>
        private string XnLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(Z1Str))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z1",
                    "Z1 can not be null");
            }

            else if (!double.TryParse(Z1Str, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z1",
                   "Z1 should be a number");
            }
            else if (r <= 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_Z1",
                   "Z1 should be greater than zero");
            }

            return result;
        }
        /// <summary>
        /// Checks Z1AngleStr; here the sign test is r &lt;= 0, so an angle of exactly 0 is reported
        /// as an error.
        /// </summary>
        private string RnLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(Z1AngleStr))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z1Angle",
                    "X1 can not be null");
            }
            else if (!double.TryParse(Z1AngleStr, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_Z1Angle",
                   "X1 should be a number");
            }
            else if (r <= 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_Z1Angle",
                "X1 should be greater than zero");
            }

            return result;
        }
        #endregion
    }
}
