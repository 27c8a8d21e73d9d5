/*
 * Finds an exported type, in the assemblies of one folder, that implements a named interface and
 * carries an attribute of a given type whose ToString matches a name, ignoring case. The folder
 * and file mask start as the bin path and a writer mask, and Persist can replace them from
 * configuration. Files are scanned in the order the directory returns them, and the first match
 * wins.
 */
namespace DravoTec.WebForms
{
	using DravoTec.WebForms.Internal;
	using System;
	using System.Drawing.Drawing2D;
	using System.Drawing.Text;
	using System.IO;
	using System.Web;
	using System.Web.UI;
	using System.Web.Security;

	internal sealed class ExtensionLoader
	{
		string extensionsFolder;
		string extensionsMask;

		public ExtensionLoader()
		{
			extensionsFolder = OutputSettings.GetBinPath();
			extensionsMask = "DravoTec.WebForms.Writer.*";
		}

		public void Persist(IPersistBase config)
		{
			// Passed by ref, so loaded values overwrite the constructor defaults.
			config.Serialize("ExtensionsFolder", ref extensionsFolder);
			config.Serialize("ExtensionsMask", ref extensionsMask);
		}

		public Type FindExtensionType(string interfaceType, string typeName, Type attributeType)
		{
			if (extensionsFolder == null)
				return null;
			if (!Directory.Exists(extensionsFolder))
				return null;
			string[] files = Directory.GetFiles(extensionsFolder, extensionsMask);
			for (int i = 0; i < files.Length; i++)
			{
				string file = files[i];
				// Unreadable files and files that are not assemblies are skipped, and the search
				// goes on with the next file.
				try
				{
					System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(file);
					System.Type[] types = assembly.GetExportedTypes();
					for (int j = 0; j < types.Length; j++)
					{
						System.Type type = types[j];
						// The interface is matched by name, not by Type identity.
						Type implemented = type.GetInterface(interfaceType);
						if (implemented == null)
							continue;
						Attribute[] attributes = Attribute.GetCustomAttributes(type);
						for (int k = 0; k < attributes.Length; k++)
						{
							Attribute attribute = attributes[k];
							// The attribute type must match exactly, so subclasses of
							// attributeType are ignored.
							if (attribute.GetType() != attributeType)
								continue;
							if (String.Compare(attribute.ToString(), typeName, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
								break;
							return type;
						}
					}
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
				catch (System.Security.SecurityException) {}
				catch (BadImageFormatException) {}
			}
			// Null when no file holds a matching type.
			return null;
		}
	}
}
