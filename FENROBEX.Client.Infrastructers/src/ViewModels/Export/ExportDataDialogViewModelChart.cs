/*
 * Export dialog view model for charts. It carries either one chart layout provider or lists of
 * widget layout providers, and DoExportData picks the matching exporter call on the object
 * ExportDataFactory creates for the chosen ExportDataType. Both paths create or overwrite the
 * target file and write through a stream. For Word output, both paths then let the base class
 * resave the result through Word.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Export
{
    public class ExportDataDialogViewModelChart : ExportDataDialogViewModelBase
    {
        private IChartLayoutProvider _layoutProvider;
        private List<IChartLayoutProvider> _widgetsLayoutProvider;
        private List<IWidgetBillingLayoutProvider> _billingWidgetsLayoutProvider;
        private List<IWidgetTableLayoutProvider> _tableLayout;
        private List<IWidgetCommonLayoutProvider> _commonLayoutProviderList;
        private List<int> _numOfWidgetsOnPage;

        private bool _scaleUnits;
        

        /// <summary>
        /// Single-chart form. It leaves every widget list null, which sends DoExportData down the
        /// chart path.
        /// </summary>
        public ExportDataDialogViewModelChart(string filePath, ExportDataType exportDataType, ILoggerFacade logger, IChartLayoutProvider layoutProvider, bool scaleUnits, string templateFilePath = null)
            : base(filePath, exportDataType, logger, templateFilePath)
        {
            _layoutProvider = layoutProvider;
            _scaleUnits = scaleUnits;
        }

        /// <summary>
        /// Widget form. The lists and numOfWidgetsOnPage are handed to the exporter as given, and
        /// _layoutProvider stays null.
        /// </summary>
        public ExportDataDialogViewModelChart(string filePath, ExportDataType exportDataType, ILoggerFacade logger, List<IChartLayoutProvider> widgetsLayoutProvider, List<IWidgetBillingLayoutProvider> billingWidgetsLayoutProvider, List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList, List<int> numOfWidgetsOnPage, bool scaleUnits,  bool exportWidgets, string templateFilePath = null)
            : base(filePath, exportDataType, logger, templateFilePath)
        {
            _scaleUnits = scaleUnits;
            _widgetsLayoutProvider = widgetsLayoutProvider;
            _billingWidgetsLayoutProvider = billingWidgetsLayoutProvider;
            _tableLayout = tableLayout;
            _commonLayoutProviderList = commonLayoutProviderList;
            _numOfWidgetsOnPage = numOfWidgetsOnPage;
            _templateFilePath = templateFilePath;
        }

        protected override PQZStatus DoExportData()
        {
            // A non-null widget, billing or table list selects the widget export; a non-null
            // _commonLayoutProviderList on its own does not.
            if (_widgetsLayoutProvider != null || _billingWidgetsLayoutProvider != null || _tableLayout != null)
            {
                return DoExportWidgetsData();
            }

            PQZStatus status;
            // FileMode.Create overwrites an existing file. If another process holds the file open,
            // the constructor throws an IOException, which the base class reports as a locked
            // file.
            using (FileStream fStream = new FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite))
            {
                status = ExportDataFactory.Create(_exportDataType).ExportFromChart(fStream, _layoutProvider,_scaleUnits, _templateFilePath);            
            }

            // Runs after the using block has closed the stream, so this process no longer holds
            // the file when Word opens it. The exporter's status is returned whatever the Word
            // step does.
            if (_exportDataType == ExportDataType.Word)
            {
                SaveDocWithWordApplication();
            }

            return status;
        }

        /// <summary>
        /// Follows the same sequence as the chart path, passing every widget list, the per-page
        /// widget counts and the template path to ExportFromWidgets.
        /// </summary>
        protected PQZStatus DoExportWidgetsData()
        {
            PQZStatus status;
            using (FileStream fStream = new FileStream(_filePath, FileMode.Create, FileAccess.ReadWrite))
            {
                status = ExportDataFactory.Create(_exportDataType).ExportFromWidgets(fStream, _scaleUnits, _widgetsLayoutProvider, _billingWidgetsLayoutProvider, _tableLayout, _commonLayoutProviderList, _numOfWidgetsOnPage, _templateFilePath);
            }

            if (_exportDataType == ExportDataType.Word)
            {
                SaveDocWithWordApplication();
            }

            return status;
        }
    }
}
