using System;
using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.TreeItems
{
	/// <summary>
	/// Параметр с описанием для формирования иерархии параметров.</summary>
	public class ParameterTreeItem : BaseParametersTreeItem
	{
		/// <summary>
		/// Показывает, что выбран этот параметр или нет.
		/// </summary>
		public bool IsEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Defines whether this instance is checked or not.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is checked; otherwise, <c>false</c>.
		/// </value>
		public bool IsChecked
		{
			get;set;
		}

		/// <summary>
		/// Gets or sets the selected data source type (calculated or fetched).
		/// </summary>
		public DataSourceTypeEnum SelectedDataSourceType { get; set; }

		/// <summary>
		/// Gets the available fetching methods.
		/// </summary>
		/// <value>
		/// The available fetching methods.
		/// </value>
		public AvailableFetchingMethodsEnum AvailableFetchingMethods { get; set; }

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ParameterTreeItem"/>.</summary>
		/// <param name="parameterCode">
		/// Код параметра.
		/// </param>
		/// <param name="availableFetchingMethods">
		/// Set of available calculation and fetching methods for this parameter
		/// </param>
		/// <param name="isEnabled">
		/// Управлять ли видимостью или нет.
		/// </param>
		/// <param name="isChecked">
		/// Выбран ли данный параметр.
		/// </param>
		/// <param name="isCalc">
		/// Использовать ли расчетный метод.
		/// </param>
		/// <param name="children">
		/// Дочерние деталезации.
		/// </param>
		public ParameterTreeItem(ParameterGroupTypeEnum parameterCode, AvailableFetchingMethodsEnum availableFetchingMethods, bool isEnabled = false, bool isChecked = true,
            DataSourceTypeEnum isCalc = DataSourceTypeEnum.Calc, List<BaseParametersTreeItem> children = null)
		{
			this.TreeItemCode = parameterCode;
			this.IsEnabled = isEnabled;
			this.IsChecked = isChecked;
			this.AvailableFetchingMethods = availableFetchingMethods;
            this.SetSelectedDataSourceType(isCalc);

			if (children != null)
			{
				// Copies the list, so later changes to the caller's list do not reach this item.
				this.Children = new List<BaseParametersTreeItem>(children);
			}
			else
			{
				this.Children = new List<BaseParametersTreeItem>();
			}
		}

        /// <summary>
        /// Only FetchAndCalc honours the requested source; other modes force one, e.g. OnlyFetch
        /// always gives Fetch and NoFetchNoCalc gives Calc.
        /// </summary>
        private void SetSelectedDataSourceType(DataSourceTypeEnum isCalc)
        {
            switch (AvailableFetchingMethods)
            {
                case AvailableFetchingMethodsEnum.NoFetchNoCalc:
                    SelectedDataSourceType = DataSourceTypeEnum.Calc;
                    break;
                case AvailableFetchingMethodsEnum.OnlyFetch:
                    SelectedDataSourceType = DataSourceTypeEnum.Fetch;
                    break;
                case AvailableFetchingMethodsEnum.OnlyCalc:
                    SelectedDataSourceType = DataSourceTypeEnum.Calc;
                    break;
                case AvailableFetchingMethodsEnum.FetchAndCalc:
                    SelectedDataSourceType = isCalc;
                    break;
                default:
                    // An undefined enum value, such as a number cast to the type, ends up here and
                    // fails construction.
                    throw new NotSupportedException("Fetching method not supported");
            }
        }
	}
}
