/*
 * Code-behind for the parameter selection view. The constructor loads the XAML once, and the
 * loader then calls Connect with ids 1 to 9 to hand over the named controls. These include a
 * search box, the list of parameters and several column items.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;

using System.Windows.Markup;

namespace FENROBEX.Client.EnergyModule.View.Wizard
{
	public class SelectParametersView : UserControl, IComponentConnector
	{
        /// <summary>
        /// None of these fields is set by the constructor body itself. Connect fills them during
        /// InitializeComponent, so they read null before that call completes.
        /// </summary>
        internal ListBox ListBoxSelectParameters;
        internal ListBoxItem ParametersColumn;
        internal TextBox txtAvailableParametersSearch;
        internal ListBox parametersList;
        internal ListBoxItem PhasesColumn;
        internal ListBoxItem GroupedByColumn;
        internal ListBoxItem PivotByColumn;
        internal ListBoxItem DisplayColumn;
        internal TextBlock SelectedItemsCaption;
        /// <summary>
        /// Guards against loading the markup into the same control twice.
        /// </summary>
        private bool _contentLoaded;

		public SelectParametersView()
		{
			this.InitializeComponent();

		}


        /// <summary>
        /// The flag is set before LoadComponent runs. A call made while loading is still in
        /// progress therefore also returns without loading the markup again.
        /// </summary>
        [DebuggerNonUserCode(), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            string x2Ec_xbaml = "/FENROBEX.Client.EnergyModule;component/view/wizard/widgets/selectparametersview.xaml";
            Application.LoadComponent(this, new Uri(x2Ec_xbaml, UriKind.Relative));
        }

        [DebuggerNonUserCode(), EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Each case uses a direct cast, so a target whose type differs from the declared field
            // type throws InvalidCastException.
            switch (connectionId)
            {
                case 1:
                    this.ListBoxSelectParameters = (ListBox)target;
                    return;
                case 2:
                    this.ParametersColumn = (ListBoxItem)target;
                    return;
                case 3:
                    this.txtAvailableParametersSearch = (TextBox)target;
                    return;
                case 4:
                    this.parametersList = (ListBox)target;
                    return;
                case 5:
                    this.PhasesColumn = (ListBoxItem)target;
                    return;
                case 6:
                    this.GroupedByColumn = (ListBoxItem)target;
                    return;
                case 7:
                    this.PivotByColumn = (ListBoxItem)target;
                    return;
                case 8:
                    this.DisplayColumn = (ListBoxItem)target;
                    return;
                case 9:
                    this.SelectedItemsCaption = (TextBlock)target;
                    return;
                // Ids outside 1 to 9 store nothing and only mark the content as loaded.
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
	}
}
