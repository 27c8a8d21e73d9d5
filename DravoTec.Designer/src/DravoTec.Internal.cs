/*
 * Gathers reflection-based helpers for design-time code. Assembly names are split into substrings
 * to build a query string that also carries the file version of the installed assembly. A chart
 * reference is pushed into components by property name, wrapped in component change notifications.
 * Property descriptors are rebuilt with adjusted attributes and stored back into a property
 * dictionary. Members are invoked by name, with any failure returning null, and bitmap and icon
 * resources are loaded from a shared location.
 */
namespace DravoTec.Designer
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;
}
namespace DravoTec.Designer
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// Every member here is static or const, so the struct is never used as an instance.
	/// </summary>
	internal struct DesignHelpers
	{
		internal const double MaximumValue = double.MaxValue;

		internal static String ExtractValue(String s, String start, char c)
		{
			int startIndex;
			if (start != null)
			{
				startIndex = s.IndexOf(start);
				if (startIndex == -1)
				{
					return string.Empty;
				}
				startIndex += start.Length;
			}
			else
			{
				startIndex = 0;
			}
			int endIndex = s.IndexOf(c, startIndex);
			if (endIndex == -1)
			{
				return s.Substring(startIndex);
			}
			return s.Substring(startIndex, endIndex - startIndex);
		}

		/// <summary>
		/// For each component, tries to set a property named Chart to chart, and if it has none,
		/// tries a ChartId property instead. Changing and changed events are raised only when the
		/// component's site supplies an IComponentChangeService. The final TypeDescriptor.Refresh
		/// makes cached property data be read again.
		/// </summary>
		internal static void NotifyComponentsChanged(IComponent[] components, Object chart)
		{
			foreach (IComponent component in components)
			{
				IComponentChangeService changeService = null;
				if (component.Site != null)
				{
					changeService = (IComponentChangeService)component.Site.GetService(typeof(IComponentChangeService));
				}
				if (changeService != null)
				{
					changeService.OnComponentChanging(component, null);
				}
				try
				{
					Type componentType = component.GetType();
					string name = "Chart";
					object[] args = new object[] { chart };
					componentType.InvokeMember(name, BindingFlags.SetProperty, null, component, args);
				}
				catch (MissingMethodException)
				{
					// The ChartId fallback applies only when chart is a web control, since its ID
					// is the value passed. A component with neither property is left unchanged.
					System.Web.UI.Control control = chart as System.Web.UI.Control;
					if (control != null)
					{
						try
						{
							Type componentType = component.GetType();
							string idName = "ChartId";
							object[] idArgs = new object[] { control.ID };
							componentType.InvokeMember(idName, BindingFlags.SetProperty, null, component, idArgs);
						}
						catch (MissingMethodException)
						{
						}
					}
				}
				if (changeService != null)
				{
					changeService.OnComponentChanged(component, null, null, null);
				}
				TypeDescriptor.Refresh(component);
			}
		}

		/// <summary>
		/// Appends ".dll" to the install path and formats the four file-version parts as
		/// "major.minor.build.private". Any exception yields an empty string.
		/// </summary>
		internal static String GetAssemblyVersionString(String assemblyName)
		{
			String result;
			try
			{
				String fileName = ProductInfo.GetInstallFilePath(assemblyName);
				fileName += ".dll";
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fileName);
				result = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", new object[] { versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart });
			}
			catch
			{
				result = "";
			}
			return result;
		}

		internal static String BuildAssemblyQueryString(Object component)
		{
			Assembly assembly;
			if (component == null)
			{
				assembly = Assembly.GetExecutingAssembly();
			}
			else
			{
				assembly = component.GetType().Assembly;
			}
			StringBuilder stringBuilder = new StringBuilder();
			string fullName = assembly.FullName;
			string text = DesignHelpers.ExtractValue(fullName, null, ',');
			stringBuilder.Append("Assembly=");
			stringBuilder.Append(text);
			stringBuilder.Append("&AssemblyVersion=");
			stringBuilder.Append(DesignHelpers.ExtractValue(fullName, "Version=", ','));
			stringBuilder.Append("&Version=");
			stringBuilder.Append(DesignHelpers.GetAssemblyVersionString(text));
			return stringBuilder.ToString();
		}

		internal static void OpenInBrowser(string url)
		{
			WebBrowser webBrowser = new WebBrowser();
			webBrowser.Navigate(url, true);
		}

		/// <summary>
		/// Replaces the entry in place, because no new name is passed.
		/// </summary>
		public static void RegisterProperty(String name, object component, IDictionary properties)
		{
			DesignHelpers.RegisterNamedProperty(name, component, properties, null, PropertyFilterFlags.a);
		}

		public static void RegisterNamedProperty(String name, object component, IDictionary properties, String newName, PropertyFilterFlags flags)
		{
			DesignHelpers.RegisterPropertyWithAttributes(name, component, properties, newName, flags, null);
		}

		/// <summary>
		/// Rebuilds properties[name] as a descriptor for the property newName (or name) on the
		/// component's type. Flag c keeps the attributes of the existing descriptor and appends
		/// attributes. Without c, the declared attributes of the reflected property are used and
		/// attributes is ignored. Flag b turns the first BrowsableAttribute into Browsable(true).
		/// If the name changes, flag a removes the old key.
		/// </summary>
		public static void RegisterPropertyWithAttributes(String name, object component, IDictionary properties, String newName, PropertyFilterFlags flags, Attribute[] attributes)
		{
			PropertyDescriptor propertyDescriptor = (PropertyDescriptor)properties[name];
			Type type = component.GetType();
			if (newName == null)
			{
				newName = name;
			}
			PropertyInfo property = type.GetProperty(newName);
			Attribute[] newAttributes;
			if ((flags & PropertyFilterFlags.c) != 0)
			{
				int extraCount;
				if (attributes == null)
				{
					extraCount = 0;
				}
				else
				{
					extraCount = attributes.Length;
				}
				AttributeCollection existingAttributes = propertyDescriptor.Attributes;
				int count = existingAttributes.Count;
				// The checked addition throws on overflow instead of allocating a wrong-sized
				// array.
				newAttributes = new Attribute[checked(count + extraCount)];
				existingAttributes.CopyTo(newAttributes, 0);
				if (extraCount != 0)
				{
					attributes.CopyTo(newAttributes, count);
				}
			}
			else
			{
				object[] customAttributes = property.GetCustomAttributes(false);
				newAttributes = new Attribute[customAttributes.Length];
				customAttributes.CopyTo(newAttributes, 0);
			}
			if ((flags & PropertyFilterFlags.b) != 0)
			{
				for (int i = 0; i < newAttributes.Length; i++)
				{
					BrowsableAttribute browsable = newAttributes[i] as BrowsableAttribute;
					if (browsable != null)
					{
						newAttributes[i] = new BrowsableAttribute(true);
						break;
					}
				}
			}
			propertyDescriptor = TypeDescriptor.CreateProperty(component.GetType(), newName, property.PropertyType, newAttributes);
			if (newName != name)
			{
				if ((flags & PropertyFilterFlags.a) != 0)
				{
					properties.Remove(name);
				}
				properties[newName] = propertyDescriptor;
			}
			else
			{
				properties[name] = propertyDescriptor;
			}
		}

		/// <summary>
		/// Reads a public property through its getter, which may be non-public. A missing property,
		/// a null target or a throwing getter all give null, so null does not show whether the
		/// property exists.
		/// </summary>
		public static object GetPropertyValue(object target, string propertyName)
		{
			object result;
			try
			{
				Type type = target.GetType();
				PropertyInfo property = type.GetProperty(propertyName);
				MethodInfo getMethod = property.GetGetMethod(true);
				result = getMethod.Invoke(target, new object[0]);
				return result;
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// The interface name is matched case-insensitively. A missing interface, a missing method
		/// or any exception returns null.
		/// </summary>
		public static object InvokeInterfaceMethod(object target, string interfaceName, string methodName, object[] args)
		{
			object result;
			try
			{
				Type type = target.GetType();
				Type interfaceType = type.GetInterface(interfaceName, true);
				MethodInfo method = interfaceType.GetMethod(methodName);
				if (method == null)
				{
					result = null;
				}
				else
				{
					result = method.Invoke(target, args);
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Only public methods are found, and an ambiguous overload throws inside the try, which
		/// gives null.
		/// </summary>
		public static object InvokeMethod(object target, string methodName, object[] args)
		{
			object result;
			try
			{
				Type type = target.GetType();
				MethodInfo method = type.GetMethod(methodName);
				if (method == null)
				{
					result = null;
				}
				else
				{
					result = method.Invoke(target, args);
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}

		public static Bitmap LoadBitmapResource(String resourceName)
		{
			Type type;
			String text;
			DesignHelpers.GetResourceLocation(out type, out text);
			// The resource is resolved as "Res." plus resourceName, scoped to the namespace of the
			// resource type.
			return new Bitmap(type, text + resourceName);
		}

		public static Icon LoadIconResource(String resourceName)
		{
			Type type;
			String text;
			DesignHelpers.GetResourceLocation(out type, out text);
			return new Icon(type, text + resourceName);
		}

		/// <summary>
		/// Supplies the one type and prefix used by both loaders.
		/// </summary>
		private static void GetResourceLocation(out Type resourceType, out String prefix)
		{
			resourceType = typeof(ImageResources);
			prefix = "Res.";
		}
	}
}
