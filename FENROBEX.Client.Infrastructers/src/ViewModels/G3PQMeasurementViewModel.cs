/*
 * Holds the nested data for a measurement layout: a row owns a collection of headers, and each
 * header pairs a sub-header with two columns of configuration elements. The constructors create
 * empty collections, so new instances start with no null lists, although the public setters allow
 * the lists to be replaced.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public class G3PQMeasurementRowViewModel
    {
        public G3PQMeasurementRowViewModel()
        {
            RowHeaders = new RangeObservableCollection<G3PQMeasurementHeaderViewModel>();
        }
        
        public RangeObservableCollection<G3PQMeasurementHeaderViewModel> RowHeaders { get; set; }
    }

    public class G3PQMeasurementHeaderViewModel
    {
        public G3PQMeasurementHeaderViewModel()
        {
            ParametersCol1 = new RangeObservableCollection<IConfigurationElement>();
            ParametersCol2 = new RangeObservableCollection<IConfigurationElement>();
        }

        public RangeObservableCollection<IConfigurationElement> ParametersCol1 { get; set; }
        public RangeObservableCollection<IConfigurationElement> ParametersCol2 { get; set; }
        /// <summary>
        /// Not set by the constructor; it stays null until assigned.
        /// </summary>
        public ConfigurationSubHeaderViewModel Header { get; set; }
    }

}
