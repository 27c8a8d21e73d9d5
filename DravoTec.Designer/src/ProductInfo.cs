/*
 * Builds the product's registry key path under HKEY_LOCAL_MACHINE and derives install paths from
 * it. ReadMachineConfiguration opens a RegistryPersister on that key or a subkey and falls back to
 * an InMemoryPersister when Start fails. GetSubdirectory reads the PathName value through it, and
 * the install-file helpers join a file name onto its bin folder unless InstallPath is already set.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Globalization;
using DravoTec.WebForms.Internal;

namespace DravoTec.Designer
{
	/// <summary>
	/// Common product information
	/// </summary>
	public sealed class ProductInfo
	{
		public const string Version = "7.0";
		public const string VirtualFolder = "dravotec70";
		public const string Name = "DravoTec for .NET";

		internal static string InstallPath;

		private ProductInfo()
		{
		}

		/// <summary>
		/// Returns full path to designer's registry key
		/// </summary>
		public static string RegistryPath {
			get {
				return string.Format(CultureInfo.InvariantCulture, @"Software\Northwind Labs\{0}\{1}", Name, Version);
			}
		}

		public static string GetSubdirectory(string folder) {
			string s = null;
			IPersistBase p = ReadMachineConfiguration(null);
			p.Serialize("PathName", ref s);
			p.Dispose();

			if (s == null) {
				s = string.Empty;
			}
			if (folder != null) {
				s = Path.Combine(s, folder);
			}
			return s;
		}

		public static IPersistBase ReadMachineConfiguration(string value)
		{
			string s = RegistryPath;
			if (value != null) {
				// An empty string throws IndexOutOfRangeException here. A separator is added only
				// when value lacks a leading backslash, e.g. "Sub" gives RegistryPath + "\Sub".
				if (value[0] != '\\') {
					s += "\\";
				}
				s += value;
			}

			IPersistBase p = new RegistryPersister(Registry.LocalMachine, s);
			if (!p.Start(null, null, PersFlags.User)) {
				// With KeepOldValues, string reads leave the caller's value alone, so
				// GetSubdirectory's null stays null and becomes empty, giving a relative result
				// such as "bin".
				p = new InMemoryPersister(PersFlags.KeepOldValues);
			}
			return p;
		}

		internal static string GetInstallFilePath(string shortFileName)
		{
			string path = InstallPath;
			if (path == null) {
				path = GetSubdirectory("bin");
			}
			return Path.Combine(path, shortFileName);
		}

		internal static string GetInstallFileUrl(string shortFileName, bool isUri)
		{
			string fullName = GetInstallFilePath(shortFileName);
			if (isUri) {
				return "file:///" + fullName.Replace("\\", "/");
			}
			return fullName;
		}
	}
}
