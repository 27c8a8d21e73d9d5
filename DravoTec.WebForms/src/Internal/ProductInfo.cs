/*
 * Finds install folders from a machine-wide registry key. RegistryPath names the key,
 * ReadMachineConfiguration opens it as an IPersistBase, and GetSubdirectory reads PathName from
 * it. ResolvePath and ResolveUrl build file paths or file URLs, preferring InstallRoot when it is
 * set.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;

namespace DravoTec.WebForms.Internal
{
	public sealed class ProductInfo
	{
		public const string Version = "7.0";
		public const string VirtualFolder = "dravotec70";
		public const string Name = "DravoTec for .NET";
		public const string NetClientDll = "DravoTec.NetIEClient.dll";
		public const string ActiveXClientClassId = "80017034-d4f8-410d-9b03-0e713c34cead";
		public const string ActiveXClientDll = "DravoTec.ComIEClient.Core.dll";
		/// <summary>
		/// When set, ResolvePath uses it instead of reading the registry.
		/// </summary>
		internal static string InstallRoot;

		private ProductInfo()
		{
		}

		public static string RegistryPath => string.Format(CultureInfo.InvariantCulture, "Software\\SysaVo, Inc.\\{0}\\{1}", new object[2]
		{
			"DravoTec for .NET",
			"7.0"
		});

		/// <summary>
		/// With no PathName value the base is empty, so GetSubdirectory("bin") returns the relative
		/// "bin".
		/// </summary>
		public static string GetSubdirectory(string folder)
		{
			string str = null;
			IPersistBase persistBase = ReadMachineConfiguration(null);
			persistBase.Serialize("PathName", ref str);
			((IDisposable)persistBase).Dispose();
			if (str == null)
			{
				str = string.Empty;
			}
			if (folder != null)
			{
				str = Path.Combine(str, folder);
			}
			return str;
		}

		/// <summary>
		/// Adds value under RegistryPath with exactly one backslash between them: "Sub" and "\Sub"
		/// both give RegistryPath followed by "\Sub".
		/// </summary>
		public static IPersistBase ReadMachineConfiguration(string value)
		{
			string subkeyName = RegistryPath;
			if (value != null)
			{
				if (value[0] != '\\')
				{
					subkeyName += "\\";
				}
				subkeyName += value;
			}
			IPersistBase persistBase = new RegistryPersist(Registry.LocalMachine, subkeyName);
			if (persistBase.Start(null, null, PersFlags.Silent))
			{
				return persistBase;
			}
			// When the key cannot be opened, a loading-mode stub is returned instead, so callers
			// can still call Serialize and Dispose.
			return new SerializerStub(PersFlags.Loading);
		}

		internal static string ResolvePath(string path)
		{
			// Path.Combine returns path unchanged when it is rooted.
			return Path.Combine(InstallRoot ?? GetSubdirectory("bin"), path);
		}

		internal static string ResolveUrl(string path, bool asUrl)
		{
			string text = ResolvePath(path);
			if (asUrl)
			{
				return "file:///" + text.Replace("\\", "/");
			}
			return text;
		}
	}
}
