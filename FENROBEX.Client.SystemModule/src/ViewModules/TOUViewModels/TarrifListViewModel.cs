using FENROBEX.CommonUI.Data;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.SystemModule.Data.TOU;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    /// <summary>
    /// Represents a list of tariffs in the TOU (Time Of Use) view model.
    /// </summary>
    public class TarrifListViewModel : ViewModelBase
    {
        private readonly DataModel _dataModel;
        private ISetupDialogController _sdc;
        private bool _isAddedRemoved;
        private TOUMainViewModel _parent;
        /// <summary>
        /// This is the constructor for this class. It initializes the view model with the provided data model and parent.
        /// </summary>
        /// <param name="dataModel">The tariff data model.</param>
        /// <param name="parent">The view model of the current view, which contains all view models that current will interact with.</param>
        public TarrifListViewModel(DataModel dataModel, TOUMainViewModel parent)
        {
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_TariffsTab_Title", "Tariffs");
            _sdc = parent.SetupDialogController;
            _parent = parent;
            _dataModel = dataModel;

            // Remove is only enabled while a row is selected, so RemoveTariffValues can assume
            // TariffSelected is not null.
            ToolBarValuesCommands = new List<ICommand>()
            {
                new ToolbarCommand(AddTariffValues, null, ToolbarButtonType.Add),
                new ToolbarCommand(RemoveTariffValues, IsRowSelected, ToolbarButtonType.Remove)
            };

            TariffList = new RangeObservableCollection<TariffViewModel>();
            foreach (var item in dataModel.Tariffs.Items)
            {
                this.TariffList.Add(new TariffViewModel(this, item, parent));
            }

            OpenChooseColorDialog = new DelegateCommand<TariffViewModel>((tariff) =>
            {
                try
                {
                    // The colour dialog uses the command parameter, or TariffSelected when none is
                    // given; errors are logged without being shown to the user.
                    var target = tariff ?? TariffSelected;
                    var color = _sdc.GetColorCommand.Invoke(target.Color);

                    if (color.HasValue)
                    {
                        target.Color = color.Value;
                    }
                }
                catch (System.Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }, (color) => true);
        }

        /// <summary>
        /// Property Getter and Setter for a range observable Collection of <see cref="TariffViewModel"/>.
        /// The collection can be read from outside the class but only set within it.
        /// </summary>
        public RangeObservableCollection<TariffViewModel> TariffList { get; private set; }

        /// <summary>
        /// Gets or sets the delegate command for opening the choose color dialog.
        /// </summary>
        public DelegateCommand<TariffViewModel> OpenChooseColorDialog { get; set; }

        /// <summary>
        /// The selected tariff.
        /// </summary>
        public TariffViewModel TariffSelected { get; set; }

        /// <summary>
        /// A collection of <see cref="ICommand" /> instances representing the commands to be executed when the various UI elements are interacted with.
        /// </summary>
        public IEnumerable<ICommand> ToolBarValuesCommands { get; protected set; }

        /// <summary>
        /// A function to add new tariffs values to the list of tariffs.
        /// </summary>
        public void AddTariffValues()
        {
            // The ID comes from the data model's first free ID, so IDs of removed tariffs can be
            // reused.
            int tID = _dataModel.Tariffs.GetFirstAvailableID();
            var newItem = new TariffViewModel(this, tID, $"Default_{tID.ToString()}", _parent);
            _dataModel.AddTariff(newItem.TariffData);
            this.TariffList.Add(newItem);
            _parent.IsConfigurationChanged = true;
            RaisePropertyChanged("TariffList");
        }

        /// <summary>
        /// This removes the selected tariff from both the data model and the bound list, and flags
        /// the configuration as changed.
        /// </summary>
        public void RemoveTariffValues()
        {
            _dataModel.RemoveTariff(TariffSelected.TariffData);
            this.TariffList.Remove(TariffSelected);
            _parent.IsConfigurationChanged = true;
        }

        /// <summary>
        /// A function that returns true if a row has been selected, and false otherwise.
        /// </summary>

        /// <returns>A boolean value whether a row is been selected or not.</returns>
        private bool IsRowSelected()
        {
            if (TariffSelected != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// It loops through the Tariff List and checks for any invalid values. If any invalid values are found, it returns true.
        /// </summary>
        /// <returns>

        /// This method returns true if any of the tariffs in the list contain invalid values, and false otherwise.
        /// </returns>
        public override bool HasInvalidValues()
        {
            foreach (var item in TariffList)
            {
                // This stops at the first invalid tariff, so the tariffs after it are not
                // validated in this pass.
                if (item.HasInvalidValues()) return true;
            }
            return false;
        }
    }
}
