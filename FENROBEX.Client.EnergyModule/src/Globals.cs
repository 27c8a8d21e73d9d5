/*
 * Resolves the client data folder: bin/FENROBEX beside the nearest solution file when SCADA_ENV is
 * "development", otherwise FENROBEX under roaming application data.
 */
using System;
using System.IO;
using System.Linq;

namespace FENROBEX.Client.EnergyModule
{
	public static class Globals
	{
		public const string MainModuleName = "EnergyModule";
		public static string FENROBEXClientPath
		{
			get
			{
				string debugEnv = Environment.GetEnvironmentVariable("SCADA_ENV");
				if (!string.IsNullOrEmpty(debugEnv) && debugEnv == "development")
				{
					return Path.Combine(TryGetSolutionDirectoryInfo().FullName,
						   "bin",
						   "FENROBEX");
				}
				else
				{
					return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FENROBEX");
				}
			}
		}
		/// <summary>
		/// Walks from currentPath, or the working directory, to the first ancestor containing a
		/// .sln file, and returns null if no ancestor has one.
		/// </summary>
		static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
		{
			var directory = new DirectoryInfo(
				currentPath ?? Directory.GetCurrentDirectory());
			while (directory != null && !directory.GetFiles("*.sln").Any())
			{
				directory = directory.Parent;
			}
			return directory;
		}

		public static string ToolBarItemImageName = "settingsToolBarButton.png";
		public static string ToolbarDisplayName = "Energy";
		/// <summary>
		/// Computed once, when the class is first used, whereas FENROBEXClientPath re-reads
		/// SCADA_ENV on every access.
		/// </summary>
		public static string EnergyPath = Path.Combine(FENROBEXClientPath, "Energy");
	}
}
