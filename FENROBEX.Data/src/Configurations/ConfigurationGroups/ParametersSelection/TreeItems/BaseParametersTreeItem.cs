using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.TreeItems
{
	/// <summary>
	/// Базовая строка для иерархии ParameterTreeView.</summary>
	public class BaseParametersTreeItem
	{
		/// <summary>
		/// Код параметра или хедера детального параметра.</summary>
		public ParameterGroupTypeEnum TreeItemCode
		{
			get;
			set;
		}

		/// <summary>
		/// Родительская запись.</summary>
		public BaseParametersTreeItem Parent
		{
			get;
			set;
		}

		/// <summary>
		/// Дети внутри иерархии (группы для заголовков для параметров)</summary>
		public List<BaseParametersTreeItem> Children
		{
			get;
			set;
		}
	}
}
