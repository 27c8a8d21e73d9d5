/*
 * Holds the compliance data source that a chart draws from. Update swaps in a new source, sets the
 * loading flag from its state and raises DatasourceChanged so listeners can redraw. ShowGrid is a
 * plain property, so Notify must be called after setting it to raise its change notification.
 */
using System;
using System.Windows;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class ComplianceRulesChartViewModel : ComplianceParameterWorkspaceBase
    {
        private  Data.ComplianceParameterDatasource _currentDataSource;
 
        public ComplianceRulesChartViewModel(Data.ComplianceParameterDatasource ds) 
            :base("")
        {
            _currentDataSource = ds;
        }


        public Data.ComplianceParameterDatasource Datasource { get { return _currentDataSource; } }

        public bool ShowGrid { get; set; }

        public event EventHandler DatasourceChanged;


        public void Notify()
        {
            RaisePropertyChanged("ShowGrid");
        }

        public void Update(Data.ComplianceParameterDatasource ds)
        {
            _currentDataSource = ds;

            // IsDataLoading is true only while the new source is in the WaitForData state.
            IsDataLoading = _currentDataSource.State == Enums.ComplianceDataSourceState.WaitForData;

            if (DatasourceChanged != null)
                DatasourceChanged(this, EventArgs.Empty);
        }
    }
}
