using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU
{
    /// <summary>
    /// The base viewmodel definition for Day structure tabs
    /// </summary>
    public class DayStructureBaseViewModel : ViewModelBase
    {
        protected Data.TOU.DataModel _dataModel;

        /// <summary>
        /// Creating the dayStructurebase viewmodell
        /// </summary>
        public DayStructureBaseViewModel(Data.TOU.DataModel dataModel)
        {
            _dataModel = dataModel;
            DayStructureList = new RangeObservableCollection<DayStructureValueDataViewModel>();
        }


        /// <summary>
        /// the selected DayStructureValueData
        /// </summary>
        public DayStructureValueDataViewModel DayStructureValueSelected { get; set; }

        /// <summary>
        /// Setter is protected so subclasses can swap in their own collection; Apply and
        /// SaveTemplate read it as-is.
        /// </summary>
        public RangeObservableCollection<DayStructureValueDataViewModel> DayStructureList { get; protected set; }
    }
}
