/*
 * Backs a dialog that shows a calculation interval and a percentile value, both taken from the
 * constructor and exposed as plain settable properties for the view to edit. ShowBase is fixed at
 * construction from the workspace's calculation base mode, and AvailableResolutions supplies the
 * interval choices. Validation always passes: the IDataErrorInfo members return empty strings, and
 * the close command's check returns true. Cancel sets IsCanceled before raising RequestClose,
 * while close raises it with IsCanceled untouched, so callers tell the two outcomes apart by that
 * flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class SetPercentileViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        public SetPercentileViewModel(CalculationBase item1, double item2)
        {
            Interval = item1;
            PercentileValue = item2;
            CloseCommand = new DelegateCommand(CloseCommandHandler, CanCloseCommandHandler);
            CancelCommand = new DelegateCommand(Cancel);
            // True only when the calculation base mode is USER_DEFINED; it is read once, so later
            // mode changes are not reflected.
            ShowBase = FENROBEXClientWorkspace.Instance.InvestigationSettings.CalculationBaseMode == CalculationBaseMode.USER_DEFINED;
        }

        #region IDataErrorInfo
        public bool IsCanceled { get; set; }
        public string this[string columnName] => string.Empty;

        public bool CanClose => true;

        public string Error => string.Empty;

        public CalculationBase Interval { get; set; }

        public event EventHandler RequestClose;
        public void Cancel()
        {
            IsCanceled = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public DelegateCommand CloseCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        #endregion IDataErrorInfo

        #region Private methods
        private void CloseCommandHandler()
        {
            Close();
        }
        private bool CanCloseCommandHandler()
        {
            return IsValid();
        }
        private bool IsValid()
        {
            return true;
        }
        public bool ShowBase { get; set; }
    
        private void Close()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        #endregion Private methods

        #region Properties
        public IEnumerable<ValueAndDescription> AvailableResolutions
        {
            get
            {
                // Rebuilt on every read from the list of valid calculation bases, each paired with
                // its description.
                return EnumHelper.GetValuesAndDescriptions<CalculationBase>(FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.GetValidCalculationBases());
            }
        }
        public double PercentileValue { get; set; }
        #endregion Properties
    }
}
