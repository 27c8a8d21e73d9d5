namespace DravoTec.WebForms.Internal
{
	using System;
	using System.Globalization;
	using System.Text;
	using System.Collections;
	using System.Reflection;
	using System.Web;

	/// <summary>
	/// Represents a structure which has static methods that allow to get and process 
	/// local computer information.
	/// </summary>
	internal struct SystemInfoCollector
	{
		#region Private members
		
		/// <summary>
		/// Options of a management query.
		/// </summary>
		private enum QueryOptions
		{
			/// <summary>
			/// Only the first suitable result is appended.
			/// </summary>
			None = 0x00,

			/// <summary>
			/// All suitable results are appended, followed by a separator.
			/// </summary>
			AppendUnknown = 0x01,

			/// <summary>
			/// Values are trimmed before they are appended.
			/// </summary>
			TrimValues = 0x02
		}

		/// <summary>
		/// Carries the current result of a management query to a handler.
		/// </summary>
		private class WmiQueryEventArgs : EventArgs
		{
			/// <summary>
			/// The current managed object.
			/// </summary>
			internal SystemInfoCollector.ManagementObjectWrapper Searcher;

			/// <summary>
			/// Set by the handler when the current object must be skipped.
			/// </summary>
			internal bool AdapterValid;

			/// <summary>
			/// The Windows directory read by the handler.
			/// </summary>
			internal object WindowsDirectory;
		}

		/// <summary>
		/// Provides access to properties of the ManagementObject class.
		/// </summary>
		[DefaultMember("Item")]
		private class ManagementObjectWrapper
		{
			/// <summary>
			/// Represents a type of managed object class.
			/// </summary>
			private static Type managementObjectType;

			/// <summary>
			/// Represents a managed object.
			/// </summary>
			private object managementObject;

			/// <summary>
			/// Represents a constructor of class.
			/// </summary>
			public ManagementObjectWrapper(object item)
			{
				// System.Management is loaded by name the first time it is needed. The static type
				// is then shared by all wrappers.
				if (managementObjectType == null)
				{
					Assembly assembly = Assembly.Load("System.Management, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
					managementObjectType = assembly.GetType("System.Management.ManagementObject");
				}
				
				// A null item gets an empty ManagementObject instead.
				this.managementObject = (item != null) ? item : Activator.CreateInstance (managementObjectType, null);
			}

			/// <summary>
			/// Gets property of object by name.
			/// </summary>
			public object GetProperty (string name)
			{
				// Reads the ManagementObject indexer by property name.
				return managementObjectType.InvokeMember ("Item", BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.Instance, null, this.managementObject, new object[] {name});
			}
		}

		/// <summary>
		/// Represents a collection of managed objects that is retrieved according to a query.
		/// </summary>
		private class ManagementSearcher : IDisposable     
		{
			/// <summary>
			/// Represents a type of search object class.
			/// </summary>
			private static Type searcherType;

			/// <summary>
			/// Represents an object searcher.
			/// </summary>
			private object searcher;

			/// <summary>
			/// Represents a constructor of class.
			/// </summary>
			public ManagementSearcher(string scope, string query)
			{
				if (searcherType == null)
				{
					Assembly assembly = Assembly.Load("System.Management, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
					searcherType = assembly.GetType("System.Management.ManagementObjectSearcher");
				}
				
				this.searcher = Activator.CreateInstance (searcherType, scope, query);
			}

			/// <summary>
			/// Gets a collection of ManagementObject instances that are the result of the 
			/// query represented by this instance.
			/// </summary>
			public IEnumerable Enumerate()
			{
				// The query runs only when enumeration starts, not when the searcher is built.
				IEnumerable results = (IEnumerable)SystemInfoCollector.ManagementSearcher.searcherType.InvokeMember ("Get", BindingFlags.Public | BindingFlags.InvokeMethod | BindingFlags.Instance, null, this.searcher, null);
				foreach (object rawItem in results)
				{
					yield return new ManagementObjectWrapper (rawItem);
				}
			}

			/// <summary>
			/// Releases all resources used by the ManagementObjectSearcher. 
			/// </summary>
			public void Dispose()
			{
				((IDisposable)this.searcher).Dispose();
			}
		}

		/// <summary>
		/// Represents a delegate that processes the current result of a query.
		/// </summary>
		private delegate void WmiResultHandler (SystemInfoCollector.WmiQueryEventArgs args);

		#endregion

		#region Public methods and supporting procedures

		/// <summary>
		/// Appends a property of a managed object followed by a separator.
		/// </summary>
		private static void AppendProperty (SystemInfoCollector.ManagementObjectWrapper item, string name, StringBuilder builder, SystemInfoCollector.QueryOptions options)
		{
			// The "?" separator is always added, even when reading fails or the value is null.
			// This keeps the fields of the fingerprint at fixed positions.
			try
			{
				string value = (string)item.GetProperty(name);
				if ((options & SystemInfoCollector.QueryOptions.TrimValues) != 0)
				{
					// A null value throws here, is caught, and adds only "?".
					value = value.Trim();
				}

				builder.Append (value);
			}
			catch
			{
			}

			builder.Append ("?");
		}

		/// <summary>
		/// Runs a query and appends the hardware information of the system.
		/// </summary>
		private static object RunQuery (string query, string firstProperty, string secondProperty, StringBuilder builder, SystemInfoCollector.QueryOptions options, SystemInfoCollector.WmiResultHandler handler)
		{
			// Runs the query with any handler's args shared across items. With AppendUnknown,
			// every item is appended, then one more "?" ends the group with an empty part.
			// MatchesLicenseKey uses that empty part as its group boundary.
			SystemInfoCollector.WmiQueryEventArgs args = null;

			using (SystemInfoCollector.ManagementSearcher searcher = new SystemInfoCollector.ManagementSearcher ("root\\cimv2", query))
			{
				if (handler != null)
				{
					args = new SystemInfoCollector.WmiQueryEventArgs();
				}

				foreach (SystemInfoCollector.ManagementObjectWrapper item in searcher.Enumerate())
				{   
					if (handler != null)
					{
						args.Searcher = item;
						handler(args);
						// AdapterValid set to true means skip this item. It does not mean accept.
						if (args.AdapterValid)
						{
							continue;
						}
					}
					
					AppendProperty (item, firstProperty, builder, options);
					if (secondProperty != null)
					{
						AppendProperty (item, secondProperty, builder, options);
					}

					if ((options & SystemInfoCollector.QueryOptions.AppendUnknown) == 0)
					{
						break;
					}
				}

				if ((options & SystemInfoCollector.QueryOptions.AppendUnknown) != 0)
				{
					builder.Append ("?");
				}
			}
			
			if (handler == null)
			{
				return null;
			}

			// Returns the WindowsDirectory set by the handler during the last item it saw.
			return args.WindowsDirectory;
		}

		private static void CheckNetworkAdapter (SystemInfoCollector.WmiQueryEventArgs args)
		{
			string manufacturer, macAddress;
			
			try
			{
				manufacturer = (string)args.Searcher.GetProperty("Manufacturer");
				macAddress = (string)args.Searcher.GetProperty("MACAddress");
			}
			catch 
			{
				args.AdapterValid = true;
				return;
			}

			// Adapters with no manufacturer or MAC, or with a VMware manufacturer, are skipped.
			args.AdapterValid = (manufacturer == null) || (manufacturer.Length == 0) || (macAddress == null) || (macAddress.Length == 0) || (manufacturer.StartsWith("VMware"));
		}

		private static void ReadWindowsDirectory (SystemInfoCollector.WmiQueryEventArgs args)
		{
			try
			{
				args.WindowsDirectory = (string)args.Searcher.GetProperty("WindowsDirectory");
			}
			catch 
			{}
		}

		/// <summary>
		/// Gets name and top level domain of server.
		/// </summary>
		internal static void AppendHostInfo(StringBuilder builder)
		{
			HttpContext context = HttpContext.Current;

			string host = context.Request.Url.Host;
			string domain = host;
			int lastDot = host.LastIndexOf('.');
			if (lastDot != -1)
			{
				int previousDot = host.LastIndexOf ('.', lastDot - 1);
				
				int start;
				if (previousDot != -1)
				{
					start = previousDot;
				}
				else
				{
					start = lastDot;
				}

				int first = start;
				++first;
				domain = host.Substring(first);
			}

			builder.AppendFormat ("{0}?{1}?", context.Server.MachineName, domain);
		}

		/// <summary>
		/// Returns the identity of the hosting web server.
		/// </summary>
		internal static string BuildHostIdentity()
		{
			StringBuilder builder = new StringBuilder();

			try
			{
				// The prefix splits into "W" then an empty part, so the first group holds only
				// "W".
				builder.Append ("W??");
				SystemInfoCollector.AppendHostInfo (builder);
			}
			catch
			{
				return null;
			}

			return builder.ToString();
		}

		/// <summary>
		/// Returns the hardware fingerprint of the system.
		/// </summary>
		internal static string GetSystemFingerprint()
		{
			StringBuilder builder;
			string query;
			string windowsDirectory = null;

			builder = new StringBuilder();
			try
			{
				// The layout is MAC?…?? (ends with an empty part), then Manufacturer?Model?, then
				// SerialNumber?InstallDate?, then the VolumeSerialNumber of the system drive
				// followed by "?".
				SystemInfoCollector.RunQuery ("select MACAddress,Manufacturer from win32_networkadapter where Manufacturer<>'Microsoft'", "MACAddress", null, builder, SystemInfoCollector.QueryOptions.AppendUnknown, new SystemInfoCollector.WmiResultHandler(SystemInfoCollector.CheckNetworkAdapter));

				SystemInfoCollector.RunQuery ("select Manufacturer,Model from win32_computersystem", "Manufacturer", "Model", builder, SystemInfoCollector.QueryOptions.TrimValues, null);
				
				windowsDirectory = (string)SystemInfoCollector.RunQuery ("select WindowsDirectory,SerialNumber,InstallDate from win32_operatingsystem", "SerialNumber", "InstallDate", builder, SystemInfoCollector.QueryOptions.None, new SystemInfoCollector.WmiResultHandler(SystemInfoCollector.ReadWindowsDirectory));

				if (windowsDirectory != null)
				{
					CultureInfo culture = CultureInfo.CurrentCulture;
					// Builds the drive name from the first two characters of the Windows
					// directory, e.g. "C:\WINDOWS" gives Name='C:'.
					query = string.Format
					(
						culture,
						"select VolumeSerialNumber from win32_logicaldisk where DriveType=3 and Name='{0}{1}'", 
						windowsDirectory[0], windowsDirectory[1]
					);

					SystemInfoCollector.RunQuery (query, "VolumeSerialNumber", null, builder, SystemInfoCollector.QueryOptions.None, null);
				}
			}
			catch
			{
				// Any WMI failure makes the whole fingerprint null, not a partial one.
				return null;
			}

			return builder.ToString();
		}

		internal static bool MatchesLicenseKey 
		(
			DravoTec.WebForms.Internal.ElementFlags flags, 
			string licenseKey, 
			ref DravoTec.WebForms.Internal.ElementFlags status
		)
		{
			string system = null;
			
			// Option19 compares against the web server identity instead of the machine
			// fingerprint.
			if ((flags & Internal.ElementFlags.Option19) != 0)
			{
				system = SystemInfoCollector.BuildHostIdentity();
			}
			else
			{
				system = SystemInfoCollector.GetSystemFingerprint();
			}

			if (system == null)
			{
				// When no identity can be read, the key passes unless Option20 is set.
				return (flags & Internal.ElementFlags.Option20) == 0;
			}

			if (system == licenseKey)
			{
				return true;
			}

			string[] keyParts = licenseKey.Split ('?');
			string[] systemParts = system.Split ('?');

			// The count leaves out the empty part after a trailing "?". For example "a?b?" gives
			// 2.
			int keyCount = keyParts.Length - 1;
			if (keyParts[keyCount].Length != 0)
			{
				++keyCount;
			}

			int systemCount = systemParts.Length - 1;
			if (systemParts[systemCount].Length != 0)
			{
				++systemCount;
			}

			// The first empty part ends the leading group. If there is none, the separator stays 0
			// and the group check below is skipped.
			int keySeparator = 0;
			for (int i = 0; i < keyCount; ++i)
			{
				if (keyParts[i].Length == 0)
				{
					keySeparator = i;
					break;
				}
			}

			int systemSeparator = 0;
			for (int i = 0; i < systemCount; ++i)
			{
				if (systemParts[i].Length == 0)
				{
					systemSeparator = i;
					break;
				}
			}

			// One shared entry in the leading groups, such as one matching MAC, is enough.
			for (int i = 0; i < keySeparator; ++i)
			{
				string part = keyParts[i];
				for (int j = 0; j < systemSeparator; ++j)
				{
					if (part == systemParts[j])
					{
						return true;
					}
				}
			}
			
			// The remaining fields are compared in pairs, ignoring case. A mismatch at field n
			// adds n << 20 to status, e.g. the 2nd field gives 0x200000.
			int position = 1;
			CultureInfo culture = CultureInfo.InvariantCulture;

			int keyIndex = keySeparator + 1;
			int systemIndex = systemSeparator + 1;
			while ((keyIndex < keyCount) && (systemIndex < systemCount))
			{
				if (string.Compare(keyParts[keyIndex], systemParts[systemIndex], true, culture) != 0)
				{
					status |= (DravoTec.WebForms.Internal.ElementFlags) (position << 20);
					return false;
				}

				++keyIndex;
				++systemIndex;
				++position;
			}
			
			// Comparison stops when either side runs out of fields, so a shorter key or
			// fingerprint still matches.
			return true;
		}
		#endregion		
	}
}
