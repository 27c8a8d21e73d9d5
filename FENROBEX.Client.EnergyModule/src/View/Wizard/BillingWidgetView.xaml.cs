/*
 * Code-behind for the billing view. The constructor loads the XAML markup once. During that load,
 * WPF calls Connect once per named element, which makes the charges border, the charges list and
 * the comparison caption reachable from code.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Grid;
using FENROBEX.CommonUI;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;

using System.Windows.Markup;

namespace FENROBEX.Client.EnergyModule.View.Wizard
{
	/// <summary>
	/// Interaction logic for BillingWidgetView.xaml
	/// </summary>
	public class BillingWidgetView : UserControl, IComponentConnector
	{
        /// <summary>
        /// These fields are assigned by Connect while InitializeComponent runs, and they stay null
        /// until that call has finished.
        /// </summary>
        internal Border ChargesColumn;
        internal ListBox chargesList;
        internal TextBlock SelectedComparisonCaption;
        private bool _contentLoaded;

		public BillingWidgetView()
		{
			this.InitializeComponent();
		}



        /// <summary>
        /// The _contentLoaded flag is set before LoadComponent. Any later or reentrant call
        /// therefore returns at once, so the markup is loaded and the fields are wired at most once
        /// per instance.
        /// </summary>
        [DebuggerNonUserCode(), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            string x2Ec_xbaml = "/FENROBEX.Client.EnergyModule;component/view/wizard/widgets/billingwidgetview.xaml";
            Application.LoadComponent(this, new Uri(x2Ec_xbaml, UriKind.Relative));
        }

        [DebuggerNonUserCode(), EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Each id matches one named element in the markup and casts target to that element's
            // type. Any other id assigns nothing and only marks the content as loaded.
            switch (connectionId)
            {
                case 1:
                    this.ChargesColumn = (Border)target;
                    return;
                case 2:
                    this.chargesList = (ListBox)target;
                    return;
                case 3:
                    this.SelectedComparisonCaption = (TextBlock)target;
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
	}
}
