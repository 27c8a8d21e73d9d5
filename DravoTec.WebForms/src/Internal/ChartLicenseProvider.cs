/*
 * Supplies licenses to the .NET component licensing system and keeps one RuntimeLicense for the
 * whole process, shared by every caller. GetLicense builds that license through
 * LicenseHelper.CreateLicense, passing itself as the IResourceLookup. LookupString, from that
 * interface, reads a key from HKEY_CLASSES_ROOT under Licenses, or from a .Lic file in the bin
 * folder when the registry key is missing. Lookup failures come back as ElementFlags in the ref
 * status rather than as exceptions.
 */
namespace DravoTec.WebForms.Internal
{
	using global::System.Collections.Generic;
	using global::System;
	using global::System.Reflection;
	using global::System.ComponentModel;
	using global::System.Threading;

	internal sealed class ChartLicenseProvider : System.ComponentModel.LicenseProvider, DravoTec.WebForms.Internal.IResourceLookup
	{
		/// <summary>
		/// Shared by all threads; it is only replaced while syncRoot is held.
		/// </summary>
		internal static Internal.RuntimeLicense cachedLicense = null;

		private static object syncRoot = new object();

		public override System.ComponentModel.License 
			GetLicense (System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			// Double-checked locking: the outer test keeps the lock off the common path, and the
			// inner repeat stops two threads from both rebuilding. A rebuild happens when nothing
			// is cached, or when the cached license has the Option25 state flag and the request is
			// made at design time.
			if ((cachedLicense == null) 
				|| (((cachedLicense.GetStateFlags() & Internal.ElementFlags.Option25) != 0) 
				&& (context.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)))
			{
				Monitor.Enter (ChartLicenseProvider.syncRoot);
				try
				{
					if ((cachedLicense == null) 
						|| (((cachedLicense.GetStateFlags() & Internal.ElementFlags.Option25) != 0) 
						&& (context.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)))
					{
						cachedLicense = DravoTec.WebForms.Internal.LicenseHelper.CreateLicense(context, type, instance, allowExceptions, this);
					}
				}
				finally
				{
					Monitor.Exit (ChartLicenseProvider.syncRoot);
				}
			}
			else if ((context != null) 
				&& (context.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime))
			{
				// At design time a cached license that needs no rebuild still has its key saved
				// into the context for the requested type.
				context.SetSavedLicenseKey (type, cachedLicense.LicenseKey);
			}
			else if ((cachedLicense.GetFeatureFlags() != 0) 
				&& (cachedLicense.GetFeatureFlags() != DravoTec.WebForms.Internal.ElementFlags.Option27))
			{
				Monitor.Enter (ChartLicenseProvider.syncRoot);
				try
				{
					if ((cachedLicense != null) 
						&& (cachedLicense.GetFeatureFlags() != 0) 
						&& (cachedLicense.GetFeatureFlags() != DravoTec.WebForms.Internal.ElementFlags.Option27))
					{
						cachedLicense = DravoTec.WebForms.Internal.LicenseHelper.CreateLicense(context, type, instance, allowExceptions, this);
					}
				}
				finally
				{
					Monitor.Exit (ChartLicenseProvider.syncRoot);
				}
			}

			// Every path checks the caller's type against the license before returning it.
			cachedLicense.VerifyCaller(type);
			return cachedLicense;
		}

        /// <summary>
        /// Obtains the contents of the License file.
        /// </summary>
        private static string ReadLicenseFile(string path)
        {
            // A missing file gives null, just as an unreadable or empty one does.
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            System.IO.StreamReader reader = null;
            string result = null;
            System.Text.StringBuilder builder = null;
            string line = null;

            try
            {
                try
                {
                    reader = System.IO.File.OpenText(path);

                    // Skip the header up to the first empty line
                    do
                    {
                        // A file with no empty line makes ReadLine return null, so the Length
                        // check throws. The empty catch then leaves result null. Example: lines
                        // "H", "", "K1", "K2", "" give "K1\r\nK2".
                        result = reader.ReadLine();
                    }
                    while (result.Length != 0);

                    // Join the following lines up to the next empty line
                    builder = new System.Text.StringBuilder();
                    builder.Append(reader.ReadLine());

                    for (line = reader.ReadLine(); (line != null) && (line.Length != 0); line = reader.ReadLine())
                    {
                        builder.Append("\r\n");
                        builder.Append(line);
                    }

                    result = builder.ToString();
                }
                catch {}
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            if (DravoTec.WebForms.DrawingHelper.IsNullOrEmptyString(result))
            {
                return null;
            }

            return result;
        }

		#region DravoTec.WebForms.Internal.IResourceLookup Members

		string DravoTec.WebForms.Internal.IResourceLookup.LookupString(System.Type type, string subKey, ref DravoTec.WebForms.Internal.ElementFlags status)
		{
			// This resource name becomes the registry key name under Licenses.
			string source = DravoTec.WebForms.Internal.LicenseHelper.GetResourceName(type, "License.txt");
			return ChartLicenseProvider.LookupLicenseKey (source, subKey, type, ref status);
		}

		#endregion

		internal static string LookupLicenseKey(string name, string subKey, System.Type type, ref DravoTec.WebForms.Internal.ElementFlags status)
		{
			// Example: name "N" with subKey "S" opens Licenses\N\S.
			string keyPath = "Licenses\\" + name;
			Microsoft.Win32.RegistryKey key = null;

			if (subKey != null)
			{
				keyPath = keyPath + "\\" + subKey;
			}

			try
			{
				key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey (keyPath);
			}
			catch (Exception ex)
			{
				// A SecurityException is reported as Option31; any other failure to open is
				// reported as Option38.
				if (ex is System.Security.SecurityException)
				{
					status = Internal.ElementFlags.Option31;
				}
				else
				{
					status = Internal.ElementFlags.Option38;
				}

				return null;
			}

			if ((key == null) && (type != null))
			{
				// The fallback file is named after the type, such as Charts.Pie.Lic for type
				// Charts.Pie.
				string binPath = Internal.OutputSettings.GetBinPath();
				if (binPath != null)
				{
					string fileKey = ChartLicenseProvider.ReadLicenseFile (System.IO.Path.Combine(binPath, type.FullName + ".Lic"));
					if (fileKey != null)
					{
						return fileKey;
					}
				}

				status = Internal.ElementFlags.Option21;
				return null;
			}

			try
			{
				// Reads the key's default value. A missing value sets Option39 and returns null; a
				// non-string value fails the cast and sets Option40.
				string value = (string)key.GetValue (null);
				key.Close();
				if (value == null)
				{
					status = Internal.ElementFlags.Option39;
				}

				return value;
			}
			catch
			{
				status = Internal.ElementFlags.Option40;
				return null;
			}
		}
	}
}
