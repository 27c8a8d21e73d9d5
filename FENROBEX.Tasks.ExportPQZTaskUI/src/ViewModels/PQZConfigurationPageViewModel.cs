/*
 * Backs the wizard page where the user picks which data the export includes. Each flag reads and
 * writes the shared data source directly, so a choice reaches the source as soon as it is set.
 * Turning off historical data also turns off historical harmonics and notifies the view, and the
 * page counts as valid only when at least one flag is on.
 */
using System.Collections.Generic;
 using FENROBEX.CommonUI.ViewModels.Wizard;
 using FENROBEX.Tasks.ExportPQZMessages;
 using FENROBEX.Tasks.ExportPQZTaskUI.Data;
 using FENROBEX.Translator;
 namespace FENROBEX.Tasks.ExportPQZTaskUI.ViewModels
 {
     public class PQZConfigurationPageViewModel : WizardPageBase
     {
         private PQZDataSource _dataSource;
         public PQZConfigurationPageViewModel(PQZDataSource dataSource) : base("PQZ settings")
         {
             _dataSource = dataSource;
             IncludeBinaryData = dataSource.IncludeBinary;
             IncludeHistoricalHarmonicsData = dataSource.IncludeHistoricalHarmonicsData;
             // Historical data is assigned last, so when the source starts with it off, its setter
             // also forces harmonics off. For example, false historical with true harmonics ends
             // with both false.
             IncludeHistoricalData = dataSource.IncludeHistoricalData;
         }
         public bool IncludeHistoricalData {
             get { return _dataSource.IncludeHistoricalData; }
             set {
                  _dataSource.IncludeHistoricalData = value;
                 if (!value)
                 {
                     IncludeHistoricalHarmonicsData = false;
                     RaisePropertyChanged(nameof(IncludeHistoricalHarmonicsData));
                 }
             }
         }
         public bool IncludeBinaryData
         {
             get { return _dataSource.IncludeBinary; }
             set { _dataSource.IncludeBinary = value; }
         }
         public bool IncludeHistoricalHarmonicsData
         {
             get { return _dataSource.IncludeHistoricalHarmonicsData; }
             set { _dataSource.IncludeHistoricalHarmonicsData = value; }
         }
         public override bool IsValid()
         {
             return IncludeHistoricalData || IncludeBinaryData|| IncludeHistoricalHarmonicsData;
         }
         public ExportDataOptions ExportOptions { get; set; }
         public IEnumerable<ValueAndDescription> ExportOptionList => EnumHelper.GetAllValuesAndDescriptions<ExportDataOptions>();
     }
}
