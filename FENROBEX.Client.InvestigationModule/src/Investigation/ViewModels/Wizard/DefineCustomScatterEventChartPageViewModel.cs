/*
 * Wizard page where the user picks event classes and a chart area layer type for a custom scatter
 * event chart. InitData fills AvailableEventsClasses with a fixed list of thirteen event classes,
 * and the chosen ones are read back from DestinationItemsCollection, which this class creates
 * empty and does not fill itself. SaveData writes the layer type and the chosen classes to the
 * shared AddInvestigationDataSource, and CleanUp resets both to null. The page counts as valid
 * only when at least one class and a layer type have been chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class DefineCustomScatterEventChartPageViewModel : WizardPageBase
    {
        private AddInvestigationDataSource _addInvestigationDataSource;

        public ObservableCollection<ISelectableItem> AvailableEventsClasses { get; set; }

        public ObservableCollection<ISelectableItem> DestinationItemsCollection { get; set; }

        /// <summary>
        /// Rebuilt from the ChartAreaLayerType enum on each read, so the available options always
        /// follow the enum's members.
        /// </summary>
        public IEnumerable<ValueAndDescription> AvailableChartAreaLayerTypes => EnumHelper.GetAllValuesAndDescriptions<ChartAreaLayerType>();

        /// <summary>
        /// Stays null until the user picks a type, and IsValid rejects the page while it is null.
        /// </summary>
        public ChartAreaLayerType? SelectedChartAreaLayerType { get; set; }

        public DefineCustomScatterEventChartPageViewModel(AddInvestigationDataSource addInvestigationDataSource)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_CustomScatterEvents", "Custom Scatter Events"))
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            AvailableEventsClasses = new ObservableCollection<ISelectableItem>();
            DestinationItemsCollection = new ObservableCollection<ISelectableItem>();
            InitData();
        }

        /// <summary>
        /// Resets to null the two data source fields that SaveData writes, then runs the base
        /// cleanup.
        /// </summary>
        public override void CleanUp()
        {
            if(_addInvestigationDataSource!=null)
            {
                _addInvestigationDataSource.CustomScatterEventAreaType=null;
                _addInvestigationDataSource.SelectedScatterEventsClasses=null;
            }
            base.CleanUp();
        }

        public override void SaveData()
        {
            if(_addInvestigationDataSource!=null)
            {
                _addInvestigationDataSource.CustomScatterEventAreaType=SelectedChartAreaLayerType;
                List<EventClass> eventsList=new List<EventClass>();
                foreach(var item in DestinationItemsCollection)
                {
                    // Only SelectableItemWithValue<EventClass> entries contribute; any other
                    // ISelectableItem in the destination list is skipped, and the saved order
                    // follows the destination list.
                    var valItem=item as SelectableItemWithValue<EventClass>;
                    if(valItem!=null)
                    {
                        eventsList.Add(valItem.Value);
                    }
                }
                _addInvestigationDataSource.SelectedScatterEventsClasses=eventsList;
            }
        }

        public override bool IsValid()
        {
            // For example, two classes chosen with no layer type gives false, and so does a layer
            // type with an empty destination list.
            return DestinationItemsCollection.Count()>0&&SelectedChartAreaLayerType.HasValue;
        }

        private void InitData()
        {
            // Dips is the only entry created with its last flag set to true; all the others pass
            // false.
            SelectableItemWithValue<EventClass> eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.Dips),EventClass.Dips,true,true);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.SubCycleVariationOccurances), EventClass.SubCycleVariationOccurances, true, false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.Flicker),EventClass.Flicker,true,false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.FlickerLow), EventClass.FlickerLow, true, false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem = new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.FlickerHigh), EventClass.FlickerHigh, true, false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.Waveshape),EventClass.Waveshape,true,false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.StretchedCycles),EventClass.StretchedCycles,true,false) ;
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.CompressedCycles),EventClass.CompressedCycles,true,false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.Dropout),EventClass.Dropout,true,false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem=new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.OutputDisconnect),EventClass.OutputDisconnect,true,false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem = new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.EVENT_CLASSIFICATION_HARMONICS), EventClass.EVENT_CLASSIFICATION_HARMONICS, true, false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem = new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.InsufficientPeakEnergy), EventClass.InsufficientPeakEnergy, true, false);
            AvailableEventsClasses.Add(eventClassItem);
            eventClassItem = new SelectableItemWithValue<EventClass>(EnumHelper.Description(EventClass.SubThresholds), EventClass.SubThresholds, true, false);
            AvailableEventsClasses.Add(eventClassItem);
        }
    }
}
