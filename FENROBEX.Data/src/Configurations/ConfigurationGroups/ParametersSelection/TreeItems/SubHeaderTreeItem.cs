using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.TreeItems
{
	/// <summary>
	/// Заголовок группы параметров.</summary>
	public class SubHeaderTreeItem : BaseParametersTreeItem
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса SubHeaderTreeItem.</summary>
		/// <param name="headerCode">
		/// Код заголовка.
		/// </param>
		public SubHeaderTreeItem(ParameterGroupTypeEnum headerCode)
		{
			// Sub-headers never hold children, but get an empty list so code walking Children
			// needs no null check.
			this.TreeItemCode = headerCode;
			this.Children = new List<BaseParametersTreeItem>();
		}
	}
}
