/*
 * Code-behind for the widgets page: it loads its XAML once and keeps no references to any named
 * element.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FENROBEX.Client.EnergyModule.View.Wizard
{
	public class WidgetsPageView : UserControl, System.Windows.Markup.IComponentConnector
	{
        private bool _contentLoaded;

		public WidgetsPageView()
		{
			this.InitializeComponent();
		}



        [DebuggerNonUserCode(), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            string x2Ec_xbaml = "/FENROBEX.Client.EnergyModule;component/view/wizard/widgetspageview.xaml";
            Application.LoadComponent(this, new Uri(x2Ec_xbaml, UriKind.Relative));
        }

       
        /// <summary>
        /// With no named elements to store, every connection id only marks the content as loaded. A
        /// later InitializeComponent call then returns without loading again.
        /// </summary>
        [DebuggerNonUserCode(), EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
	}
}
