/*
 * Converts a parameters-selection tree between XML text and group objects. ReadGroupsFromXML walks
 * a ParametersSelection root of Group elements through ReadOneGroup, which reads nested Child
 * elements by recursion in ReadOneTreeItemChild. WriteGroupsToXML emits the same layout through
 * WriteGroupsToXMLOneGroup and WriteOneTreeItemChild. Reading is strictly positional: each element
 * must come in the exact order the writers produce, so a change to field order on one side must be
 * matched on the other. Bad values throw ArgumentException, which the top-level read swallows,
 * keeping only the groups completed before the failure.
 */
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection.TreeItems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection
{
	/// <summary>
	/// Параметры селекшн. Утилиты для работы с xml описанием группировки настроек для параметров селекшн.
	/// </summary>
	public class ParametersSelectionUtils
	{
		/// <summary>
		/// Конструкция с данными по настройкам параметров селекшн из xml
		/// Чтение узла строки xml.</summary>
		/// <param name="inputXML">
		/// The input xml.
		/// </param>
		/// <returns>
		/// </returns>
		public static List<ParametersGroupData> ReadGroupsFromXML(string inputXML)
		{
			List<ParametersGroupData> groups = new List<ParametersGroupData>();

			using (XmlReader reader = XmlReader.Create(new StringReader(inputXML)))
			{
				if (!reader.IsEmptyElement)
				{
					try
					{
						// A wrong root name or an empty input string throws here; the catch below
						// turns that into an empty list.
						reader.ReadStartElement(Attributes.ParametersSelection.ToString());
						reader.MoveToContent();
						// IsStartElement skips whitespace and stops the loop at the first node
						// that is not a Group start tag, normally the closing ParametersSelection
						// tag.
						while (reader.IsStartElement(Attributes.Group.ToString()))
						{
							groups.Add(ReadOneGroup(reader));
						}

						reader.ReadEndElement();
						reader.MoveToContent();
					}
					catch (Exception)
					{
						// скорее всего пусто, благородно продолжим работу 
					}
				}
			}

			return groups;
		}

		/// <summary>
		/// Читает одну группу.</summary>
		/// <param name="reader">
		/// The reader.
		/// </param>
		/// <returns>
		/// </returns>
		private static ParametersGroupData ReadOneGroup(XmlReader reader)
		{
			reader.ReadStartElement(Attributes.Group.ToString());
			reader.MoveToContent();
			ParameterGroupTypeEnum groupCode;
			// Enum.TryParse also accepts numeric text such as "3", so a number passes this check
			// even if it names no defined member.
			bool result = Enum.TryParse(reader.ReadElementString(Attributes.ParameterCode.ToString()), out groupCode);

			if (!result)
			{
				throw new ArgumentException("Unknown group code error");
			}

			reader.MoveToContent();
			bool isChecked;
			result = bool.TryParse(reader.ReadElementString(Attributes.IsChecked.ToString()), out isChecked);

			if (!result)
			{
				throw new ArgumentException("IsGroupCheckecd argument error");
			}

			reader.MoveToContent();
			AvailableFetchingMethodsEnum availableFetchingMethods;
			result = Enum.TryParse(reader.ReadElementString(Attributes.AvailableFetchingMethods.ToString()), out availableFetchingMethods);

			if (!result)
			{
				throw new ArgumentException("AvailableFetchingMethods argument error");
			}

			reader.MoveToContent();
			DataSourceTypeEnum selectedGroupAction;
			result = Enum.TryParse(reader.ReadElementString(Attributes.SourceType.ToString()), out selectedGroupAction);

			if (!result)
			{
				throw new ArgumentException("SourceType argument error");
			}

			reader.MoveToContent();
			// Children stay null, not empty, when a group has no Child elements.
			List<BaseParametersTreeItem> children = null;
			if (reader.IsStartElement(Attributes.Child.ToString()))
			{
				children = new List<BaseParametersTreeItem>();
				while (reader.IsStartElement(Attributes.Child.ToString()))
				{
					children.Add(ReadOneTreeItemChild(reader));
				}
			}

			// пошли закрываться
			reader.ReadEndElement();
			reader.MoveToContent();

			return new ParametersGroupData(groupCode, availableFetchingMethods, isChecked, selectedGroupAction, children);
		}

		/// <summary>
		/// Читает один дочерний параметр группы.
		/// </summary>
		/// <param name="reader">
		/// The reader.
		/// </param>
		/// <returns>
		/// The <see cref="BaseParametersTreeItem"/>.
		/// </returns>
		/// <exception cref="ArgumentException">
		/// </exception>
		private static BaseParametersTreeItem ReadOneTreeItemChild(XmlReader reader)
		{
			// Each Child holds Type and ParameterCode first; the remaining fields depend on Type,
			// which is why both are read before the switch.
			reader.ReadStartElement(Attributes.Child.ToString());
			reader.MoveToContent();

			// тип
			ParametersSelectionTreeItemTypeEnum childType;
			bool result = Enum.TryParse(reader.ReadElementString(Attributes.Type.ToString()), out childType);

			if (!result)
			{
				throw new ArgumentException("ChildType argument error");
			}

			reader.MoveToContent();

			// код детального параметра
			ParameterGroupTypeEnum childCode;
			result = Enum.TryParse(reader.ReadElementString(Attributes.ParameterCode.ToString()), out childCode);

			if (!result)
			{
				throw new ArgumentException("Unknown parameter code error");
			}

			reader.MoveToContent();
			// A SubHeader carries no fields after its code, so its end tag must follow at once;
			// any extra element inside it makes ReadEndElement throw.
			switch (childType)
			{
				case ParametersSelectionTreeItemTypeEnum.Parameter:
					bool isEnabled;
					result = bool.TryParse(reader.ReadElementString(Attributes.IsEnabled.ToString()), out isEnabled);

					if (!result)
					{
						throw new ArgumentException("IsChildEnabled argument error");
					}

					reader.MoveToContent();
					bool isChecked;
					result = bool.TryParse(reader.ReadElementString(Attributes.IsChecked.ToString()), out isChecked);

					if (!result)
					{
						throw new ArgumentException("IsChildChecked argument error");
					}

					reader.MoveToContent();
					AvailableFetchingMethodsEnum availableFetchingMethods;
					result = Enum.TryParse(reader.ReadElementString(Attributes.AvailableFetchingMethods.ToString()), out availableFetchingMethods);

					if (!result)
					{
						throw new ArgumentException("AvailableFetchingMethods argument error");
					}

					reader.MoveToContent();
					DataSourceTypeEnum dataSourceType;
					result = Enum.TryParse(reader.ReadElementString(Attributes.SourceType.ToString()), out dataSourceType);

					if (!result)
					{
						throw new ArgumentException("SourceType argument error");
					}

					reader.MoveToContent();

					List<BaseParametersTreeItem> children = null;
					// Parameters nest: a Parameter child may hold further Child elements, read by
					// calling this method again, so depth follows the XML nesting.
					if (reader.IsStartElement(Attributes.Child.ToString()))
					{
						children = new List<BaseParametersTreeItem>();
						while (reader.IsStartElement(Attributes.Child.ToString()))
						{
							children.Add(ReadOneTreeItemChild(reader));
						}
					}

					// пошли закрываться
					reader.ReadEndElement();
					reader.MoveToContent();

					// The constructor may override the stored SourceType: for OnlyFetch it forces
					// Fetch and for OnlyCalc or NoFetchNoCalc it forces Calc; only FetchAndCalc
					// keeps the value read here.
					ParameterTreeItem parameterTreeItem = new ParameterTreeItem(childCode, availableFetchingMethods, isEnabled, isChecked, dataSourceType, children);

					// Links each nested child back to this parameter; Children is never null here
					// because the constructor always creates a list.
					foreach (var child in parameterTreeItem.Children)
					{
						child.Parent = parameterTreeItem;
					}

					return parameterTreeItem;

				case ParametersSelectionTreeItemTypeEnum.SubHeader:
					reader.ReadEndElement();
					reader.MoveToContent();

					return new SubHeaderTreeItem(childCode);
			}

			// Reached when Type parses to an enum member that is neither Parameter nor SubHeader.
			throw new NotSupportedException("Parameters Selection Tree Item Type Not Supported");
		}

		/// <summary>
		/// Запись группировки параметров в xml
		/// Утилита для записи в xml.
		/// </summary>
		/// <param name="groups">
		/// Список групп.
		/// </param>
		/// <param name="isUTF8">
		/// Кодировка файла.
		/// </param>
		/// <returns>
		/// </returns>
		public static string WriteGroupsToXML(List<ParametersGroupData> groups, bool isUTF8)
		{
			Encoding encoding;
			// No XML declaration is written because WriteStartDocument is not called, so the
			// output starts directly with the ParametersSelection element.
			MemoryStream ms = new MemoryStream();
			if (isUTF8)
			{
				encoding = new UTF8Encoding();
			}
			else
			{
				encoding = new UnicodeEncoding();
			}

			using (XmlTextWriter writer = new XmlTextWriter(ms, encoding))
			{
				writer.WriteStartElement(Attributes.ParametersSelection.ToString());

				// A null or empty list yields an empty ParametersSelection element; reading that
				// back ends in the swallowed exception and gives an empty list.
				if (groups != null && groups.Count > 0)
				{
					foreach (var group in groups)
					{
						WriteGroupsToXMLOneGroup(writer, group);
					}
				}

				writer.WriteEndElement();
			}

			// StreamReader decodes as UTF-8 unless the bytes start with a byte-order mark, in
			// which case it uses the encoding that mark indicates.
			return new StreamReader(new MemoryStream(ms.ToArray())).ReadToEnd();
		}

		/// <summary>
		/// Записывает одну группу в xml.
		/// </summary>
		/// <param name="writer">
		/// The writer.
		/// </param>
		/// <param name="group">
		/// The group.
		/// </param>
		private static void WriteGroupsToXMLOneGroup(XmlTextWriter writer, ParametersGroupData group)
		{
			writer.WriteStartElement(Attributes.Group.ToString());
			writer.WriteElementString(Attributes.ParameterCode.ToString(), group.GroupCode.ToString());
			writer.WriteElementString(Attributes.IsChecked.ToString(), group.IsChecked.ToString());
			writer.WriteElementString(Attributes.AvailableFetchingMethods.ToString(), group.AvailableFetchingMethods.ToString());
			// SelectedGroupAction is stored under the SourceType tag, which ReadOneGroup reads
			// back into the same group field.
			writer.WriteElementString(Attributes.SourceType.ToString(), group.SelectedGroupAction.ToString());

			// Children are written after the four fixed fields because the reader looks for Child
			// elements only once those have been consumed.
			if (group.ComponentsNodes != null && group.ComponentsNodes.Count > 0)
			{
				foreach (var child in group.ComponentsNodes)
				{
					WriteOneTreeItemChild(writer, child);
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Записывает один дочерний параметр в xml.
		/// </summary>
		/// <param name="writer">
		/// The writer.
		/// </param>
		/// <param name="node">
		/// The node.
		/// </param>
		private static void WriteOneTreeItemChild(XmlTextWriter writer, BaseParametersTreeItem node)
		{
			writer.WriteStartElement(Attributes.Child.ToString());

			// Only SubHeaderTreeItem and ParameterTreeItem get fields; any other node type
			// produces a Child element without Type, which the reader cannot parse.
			SubHeaderTreeItem subHeader = node as SubHeaderTreeItem;
			if (subHeader != null)
			{
				writer.WriteElementString(Attributes.Type.ToString(), ParametersSelectionTreeItemTypeEnum.SubHeader.ToString());
				writer.WriteElementString(Attributes.ParameterCode.ToString(), subHeader.TreeItemCode.ToString());
			}

			ParameterTreeItem parameterTreeItem = node as ParameterTreeItem;
			if (parameterTreeItem != null)
			{
				writer.WriteElementString(Attributes.Type.ToString(), ParametersSelectionTreeItemTypeEnum.Parameter.ToString());
				writer.WriteElementString(Attributes.ParameterCode.ToString(), parameterTreeItem.TreeItemCode.ToString());
				writer.WriteElementString(Attributes.IsEnabled.ToString(), parameterTreeItem.IsEnabled.ToString());
				writer.WriteElementString(Attributes.IsChecked.ToString(), parameterTreeItem.IsChecked.ToString());
				writer.WriteElementString(Attributes.AvailableFetchingMethods.ToString(), parameterTreeItem.AvailableFetchingMethods.ToString());
				writer.WriteElementString(Attributes.SourceType.ToString(), parameterTreeItem.SelectedDataSourceType.ToString());

				// Only parameter items write children, matching the reader, which expects none
				// inside a SubHeader.
				if (parameterTreeItem.Children != null && parameterTreeItem.Children.Count > 0)
				{
					foreach (var child in parameterTreeItem.Children)
					{
						WriteOneTreeItemChild(writer, child);
					}
				}
			}

			writer.WriteEndElement();
		}
	}
}
