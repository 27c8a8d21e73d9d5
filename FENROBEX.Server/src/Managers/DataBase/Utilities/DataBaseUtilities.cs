/*
 * Brings a database schema to a required version by running script resources and code upgrade
 * items through a DataAgent, with subclasses supplying the create and upgrade entry points for
 * component and server databases. An upgrade reads the stored version and walks the sorted upgrade
 * records. For each record that applies, it runs the common scripts, then the component or server
 * scripts, then the code items. It then stamps the required version. Creation runs each sorted
 * create script in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.Managers.DataBase.Enums;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;

namespace FENROBEX.Server.Managers.DataBase.Utilities
{
	public abstract class DataBaseUtilities
	{
		protected static readonly TimeSpan SCRIPT_TIMEOUT = TimeSpan.FromHours(3);

		public abstract void CreateComponentDB(string ConnectionString, Version prmVersion);
		public abstract void CreateServerDB(string ConnectionString, Version prmVersion);
		public abstract void UpgradeComponentDB(string ConnectionString, Version prmVersion);
		public abstract void UpgradeServerDB(string ConnectionString, Version prmVersion);

		protected void UpgradeDBScript(DataAgent dataAgent, DatabaseScriptType prmDirectory, DataBaseType prmDatabaseType, Version prmRequiredVersion)
		{
			// Captured once before any script runs, so the stored timestamp marks when the upgrade
			// began.
			PQZDateTime timeStamp = PQZDateTime.UtcNowTelroLor;
			Version versionDB = dataAgent.GetDatabaseVersion();

			if (versionDB.Equals(prmRequiredVersion))
				return;

			List<Resources.UpgradeDirectoryRecord> files = Resources.GetUpgradeFileList(prmDatabaseType, prmDirectory);
			files.Sort();

			foreach (Resources.UpgradeDirectoryRecord record in files)
			{
				// Stops at the first record that goes past the target and stamps the target
				// version without running that record; e.g. with target 3.0, a 2.5→3.1 record
				// halts the walk.
				if (record.ToVersion > prmRequiredVersion)
				{
					dataAgent.SetDatabaseVersion(prmRequiredVersion, timeStamp.TicksTelroLor);
					return;
				}

				// Skips records that start below the current version; with the database at 2.0, a
				// 1.0→2.0 record is skipped while a 2.0→2.1 record runs.
				if (!(record.FromVersion < versionDB))
				{
					record.CommonResourcesNames.Sort();
					foreach (string resourceName in record.CommonResourcesNames)
						RunScripts(dataAgent, resourceName);

					switch (prmDirectory)
					{
						case DatabaseScriptType.Component:
							record.ComponentResourcesNames.Sort();
							foreach (string resourceName in record.ComponentResourcesNames)
								RunScripts(dataAgent, resourceName);
							break;

						case DatabaseScriptType.Server:
							record.ServerResourcesNames.Sort();
							foreach (string resourceName in record.ServerResourcesNames)
								RunScripts(dataAgent, resourceName);
							break;
					}

					// Code items run after all of the record's scripts. The same list is passed
					// twice, and RunCode keeps only items of the given type, so common items run
					// before directory-specific ones.
					RunCode(DatabaseScriptType.Common, dataAgent, record.CodeUpgradeResource);
					RunCode(prmDirectory, dataAgent, record.CodeUpgradeResource);
				}
			}

			dataAgent.SetDatabaseVersion(prmRequiredVersion, timeStamp.TicksTelroLor);
		}

		protected void RunCreationScripts(DataAgent prmDataAgent, DatabaseScriptType prmDirectory, DataBaseType dataBaseType)
		{
			List<Resources.CreateFileRecord> files = Resources.GetCreateFileList(dataBaseType, prmDirectory);
			files.Sort();

			foreach (Resources.CreateFileRecord record in files)
			{
				Stream s = Resources		.GetFileData(record.ResourceName);

				try
				{
                    // Unlike upgrade scripts, whose continue-on-error defaults to true, creation
                    // passes false here.
                    prmDataAgent.ExecuteScript(s, SCRIPT_TIMEOUT, true, false, true);
				}
				finally
				{
					s.Dispose();
				}
			}
		}

        /// <summary>
        /// A null resource name is ignored. Any failure is rethrown as a new exception that carries
        /// the resource name and the inner message text.
        /// </summary>
        private void RunScripts(DataAgent DataAgent, string ResourceName, bool prmContinueOnError = true, bool isOpenConnection = false)
        {
            if (ResourceName != null)
            {
                Stream s = null;
                s = Resources.GetFileData(ResourceName);
                try
                {
                    DataAgent.ExecuteScript(s, SCRIPT_TIMEOUT, true, prmContinueOnError, isOpenConnection);
                }
                catch (Exception ex)
                {
                    throw new Exception("Fail to run script " + ResourceName + " error : " + ex.Message);
                }
                finally
                {
                    s.Dispose();
                }
            }
        }

		private void RunCode(DatabaseScriptType databaseScriptType, DataAgent DataAgent, List<IUpgradeItem> codeUpgradeResource)
		{
			if (codeUpgradeResource == null)
				return;

			foreach (IUpgradeItem item in codeUpgradeResource)
			{
				try
				{
					// Types are matched by their string names, so an item's type needs only the
					// same name as the requested DatabaseScriptType value.
					if (item.DBScriptType.ToString() == databaseScriptType.ToString())
						item.DoUpgrade(DataAgent);
				}
				catch (Exception ex)
				{
					throw new Exception("Fail to run code, error : " + ex.Message );
				}
			}
		}
	}
}
