/*
 * Holds four numbers typed as text (R, X, RN and XN) and turns them into the four values given to
 * Impedance.InitImpedance. Each string setter stores the raw text and parses it into a nullable
 * double, which is null whenever the text is empty or not a number. ValidateProperty builds
 * per-field error text from the strings, while IsValid and AcceptChanges read only the parsed
 * doubles, so the strings must be set before either of those is called. Init fills the strings
 * from an existing Impedance through the same setters, so the doubles follow automatically.
 */
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Translator;
using System;
using System.Numerics;

namespace FENROBEX.Tasks.FaultLocationTaskUI.ViewModel
{
    /// <summary>
    /// Form model for entering resistance and reactance with RN and XN; the Impedance given to the
    /// constructor is passed to the base class and used later through its Impedance member.
    /// </summary>
    public class R_X_Rn_Rx_InputViewModel : InputBaseViewModel
    {
        #region Private fields
        /// <summary>
        /// Raw text last given to RStr, returned unchanged by the getter even when it does not
        /// parse, so the bound field keeps showing what was typed.
        /// </summary>
        private string _strR;
        private string _strX;
        private string _strRn;
        private string _xnStr;

        #endregion


        #region ctor
        public R_X_Rn_Rx_InputViewModel(Impedance impedance) : base(impedance)
        {

        }
        #endregion

        #region Props

        /// <summary>
        /// In electrical engineering, electrical resistance is a measure of the opposition to the passage of an electric current. 
        /// </summary>
        public double? R { get; set; }

        /// <summary>
        /// This is string format of <see cref="R"/>. This property will pass to Ui as a binding.
        /// </summary>
        public string RStr
        {

            get
            {
                return _strR;
            }
            set
            {
                // The text is stored before parsing, so an entry such as "abc" still comes back to
                // the view while R becomes null.
                _strR = value;
                // Empty text and failed parsing both clear R, so a number from an earlier entry
                // never survives a cleared or broken field.
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        R = d;
                    }
                    else
                    {
                        R = null;
                    }
                }
                else
                {
                    R = null;
                }
            }
        }

        /// <summary>
        /// For sinusoidal alternating current, reactance is the opposition of a circuit element to a change in current or voltage, due to that element's inductance or capacitance.
        /// </summary>
        public double? X { get; set; }
        /// <summary>
        /// This is string format of <see cref="X"/>. This property will pass to Ui as a binding.
        /// </summary>
        public string XStr
        {
            get
            {
                return _strX;
            }
            set
            {
                _strX = value;
                // Same parse rule as RStr: X holds a number only while XStr parses.
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        X = d;
                    }
                    else
                    {
                        X = null;
                    }
                }
                else
                {
                    X = null;
                }
            }
        }

        /// <summary>
        /// In electrical engineering, electrical resistance and conductance are measures of the difficulty to pass an electric current through a conductor.
        /// </summary>
        public double? RN { get; set; }
        /// <summary>
        /// This is string format of <see cref="RN"/>. This property will pass to Ui as a binding.
        /// </summary>
        public string RNStr
        {
            get
            {
                return _strRn;
            }
            set
            {
                _strRn = value;
                // RN follows RNStr by the same rule.
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        RN = d;
                    }
                    else
                    {
                        RN = null;
                    }
                }
                else
                {
                    RN = null;
                }
            }
        }

        /// <summary>
        /// In electrical science, reactance is the opposition to a change of electric current or voltage. 
        /// </summary>
        public double? XN { get; set; }
        /// <summary>
        /// This is string format of <see cref="XN"/>. This property will pass to Ui as a binding.
        /// </summary>
        public string XNStr
        {
            get
            {
                return _xnStr;
            }
            set
            {
                _xnStr = value;
                // XN follows XNStr by the same rule.
                if (!string.IsNullOrEmpty(value))
                {
                    if (double.TryParse(value, out double d))
                    {
                        XN = d;
                    }
                    else
                    {
                        XN = null;
                    }
                }
                else
                {
                    XN = null;
                }
            }
        }


        #endregion

        #region Overrided methods

        /// <summary>
        /// Maps a property name to its error text; only the four string properties are checked, and
        /// any other name yields the empty string, meaning no error.
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            string result = string.Empty;
            switch (columnName)
            {
                case nameof(RStr):
                    result = RLogic();
                    break;
                case nameof(XStr):
                    result = XLogic();
                    break;
                case nameof(XNStr):
                    result = XnLogic();
                    break;
                case nameof(RNStr):
                    result = RnLogic();
                    break;
            }
            return result;
        }

        /// <summary>
        /// All four parsed values must be present and strictly positive; for example, R = 0 or a
        /// blank RN gives false, and a lifted comparison such as R &gt; 0 is itself false when R is
        /// null.
        /// </summary>
        internal override bool IsValid()
        {
            if (X.HasValue
                && XN.HasValue
                && R.HasValue
                && RN.HasValue
                && XN > 0
                && RN > 0
                && X > 0
                && R > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Derives r0 = r·(3·RN + 1) and x0 = x·(3·XN + 1) and passes them ahead of the entered R
        /// and X. Example: R = 2 and RN = 0.5 give r0 = 2·(1.5 + 1) = 5; X = 4 and XN = 1 give x0 =
        /// 4·4 = 16; the call is then InitImpedance(5, 16, 2, 4).
        /// </summary>
        internal override void AcceptChanges()
        {
            try
            {
                // Value throws when a field is null; the catch below takes that exception, so
                // InitImpedance is not reached and Impedance keeps its previous values.
                var r = R.Value;
                var x = X.Value;
                var r0 = r * (3 * RN.Value + 1);
                var x0 = x * (3 * XN.Value + 1);
                Impedance.InitImpedance(r0, x0, r, x);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// For an existing impedance, the stored R, X, RN and XN are formatted with ToString and
        /// sent through the string setters, which fills both the text and the parsed values. For a
        /// new one the fields stay empty, so IsValid returns false until all four are entered.
        /// </summary>
        internal override void Init(bool isNew)
        {
            if (!isNew)
            {
                RStr = Impedance.R.ToString();
                XStr = Impedance.X.ToString();
                RNStr = Impedance.RN.ToString();
                XNStr = Impedance.XN.ToString();
            }
        }
        #endregion

        #region Validations
        /// <summary>
        /// Returns the empty string when RStr is a positive number, otherwise one translated
        /// message. The checks run in order (empty, not a number, not positive), so only the first
        /// failure is reported; for example, "-1" parses but fails the last check.
        /// </summary>
        private string RLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(RStr))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_R",
                    "R can not be null");
            }

            else if (!double.TryParse(RStr, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_R",
                   "R should be a number");
            }
            else if (r <= 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_R",
                   "R should be greater than zero");
            }

            return result;
        }

        /// <summary>
        /// Same three checks as RLogic, applied to XStr.
        /// </summary>
        private string XLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(XStr))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_X",
                    "X can not be null");
            }
            else if (!double.TryParse(XStr, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_X",
                   "X should be a number");
            }
            else if (r <= 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_X",
                   "X should be greater than zero");
            }

            return result;
        }

        /// <summary>
        /// Same three checks as RLogic, applied to XNStr.
        /// </summary>
        private string XnLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(XNStr))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_XN",
                    "XN can not be null");
            }

            else if (!double.TryParse(XNStr, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_XN",
                   "XN should be a number");
            }
            else if (r <= 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_XN",
                   "XN should be greater than zero");
            }

            return result;
        }
        /// <summary>
        /// Same three checks as RLogic, applied to RNStr.
        /// </summary>
        private string RnLogic()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(RNStr))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_RN",
                    "RN can not be null");
            }
            else if (!double.TryParse(RNStr, out var r))
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageIsNull_RN",
                   "RN should be a number");
            }
            else if (r <= 0)
            {
                result = TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageNotPositive_RN",
                "RN should be greater than zero");
            }

            return result;
        }
        #endregion
    }
}
