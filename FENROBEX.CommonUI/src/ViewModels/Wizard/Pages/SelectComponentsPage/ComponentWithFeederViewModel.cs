/*
 * Represents one component on one feeder as a selectable row. The constructor stores the server
 * keys, component id, display name, feeder id and unit type. It then combines the component id and
 * feeder id into a composite key and wires a command that hands that key to the unselect callback
 * the caller supplied.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.Converters;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Tasks.ExportDataTask;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;
using Ex = System.Exception;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage
{
    public class ComponentWithFeederViewModel:NotificationObject
    {
        public string DisplayName { get; private set; }

        public DelegateCommand UnselectComponentCommand { get; private set; }

        public ServerCompositeKeyCUI ParentServerKey { get; private set; }

        public ServerCompositeKeyCUI RootServerKey { get; private set; }

        public Guid CompID { get; private set; }

        public ComponentMeasurementPoint CompCompositeKey { get; set; }

        public uint FeederID { get; set; }

        public string UnitType { get; set; }

        public ComponentWithFeederViewModel(ServerCompositeKeyCUI parentServerKey, ServerCompositeKeyCUI rootServerKey, Guid compID, string displayName, uint feederID, string unitType,

            Action<ComponentMeasurementPoint> unselectComponent)
        {
            ParentServerKey = parentServerKey;
            RootServerKey = rootServerKey;
            CompID = compID;
            DisplayName = displayName;
            FeederID = feederID;
            UnitType = unitType;
            
            CompCompositeKey=new ComponentMeasurementPoint(CompID,FeederID);

            // The lambda reads CompCompositeKey when the command runs, not when it is created. A
            // later assignment to that settable property therefore changes the key passed to the
            // callback, while changing FeederID alone leaves the key as it was built here.
            UnselectComponentCommand = new DelegateCommand(() => unselectComponent(CompCompositeKey));
        }
    }
}
