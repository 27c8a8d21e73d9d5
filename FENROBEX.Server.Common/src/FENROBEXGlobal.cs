/*
 * Holds process-wide settings: the product version, the data root directory, the application and
 * manufacturer labels, and two shared task schedulers. The static constructor creates both
 * schedulers before any member is first used. The request scheduler runs its threads at
 * AboveNormal priority and the summary scheduler at Lowest, and both are capped at the processor
 * count. SetApplicationAndManufaturerName reads Version, so Version must be assigned first or the
 * caption ends with a bare trailing space.
 */
using System;
using System.IO;
using System.Xml;
using System.Net.NetworkInformation;
using FENROBEX.Server.Common.Parallel;

#region Additional References
using System.Threading;
#endregion

namespace FENROBEX.Server.Common
{
    public static class FENROBEXGlobal
    {
        private const string FENROBEX_LABEL = "FENROBEXLabel.xml";
        private static String DEFAULT_MANUFACTURERNAME = "Company";
        private static String DEFAULT_APPLICATIONCAPTION = "FENROBEX Management Studio";

        private static String _ApplicationName;
        private static String _ManufacturerName;
        private static Version _Version;

        private static String _DataRootDirectory;

        /// <summary>
        /// If reading the processor count or setting the cap throws, the scheduler falls back to a
        /// cap of 32 rather than failing type initialization.
        /// </summary>
        static FENROBEXGlobal()
        {
            _RequestProcessingScheduler = new PQTaskScheduler();
            _RequestProcessingScheduler.DefaultThreadPriority = ThreadPriority.AboveNormal;
            try
            {
                _RequestProcessingScheduler.SetMaximumConcurrencyLevel=Environment.ProcessorCount;
            }
            catch
            {
                _RequestProcessingScheduler.SetMaximumConcurrencyLevel = 32;
            }

            _SummaryProcessingScheduler = new PQTaskScheduler();
            _SummaryProcessingScheduler.DefaultThreadPriority = ThreadPriority.Lowest;
            try
            {
                _SummaryProcessingScheduler.SetMaximumConcurrencyLevel = Environment.ProcessorCount;
            }
            catch
            {
                _SummaryProcessingScheduler.SetMaximumConcurrencyLevel = 32;
            }
        }

		public static Version Version
		{
			get { return _Version; }
			set { _Version = value; }
		}

        public static String DataRootDirectory
        {
            get { return _DataRootDirectory; }
            set { _DataRootDirectory = value; }
        }

        public static string ApplicationName
        {
            get { return _ApplicationName; }
        }

        public static string ManufacturerName
        {
            get { return _ManufacturerName; }
        }

        /// <summary>
        /// Each call first restores the defaults, so calling it again does not append the version
        /// twice. The label file is looked up in the process's current working directory, which is
        /// not necessarily the executable's folder.
        /// </summary>
        public static void SetApplicationAndManufaturerName()
        {
            _ManufacturerName = DEFAULT_MANUFACTURERNAME;
            _ApplicationName = DEFAULT_APPLICATIONCAPTION;

            String currentDir = Environment.CurrentDirectory;
            String labelFileFullPath = Path.Combine(currentDir, FENROBEX_LABEL);

            // With no label file, the defaults are kept and only the version is appended.
            if (File.Exists(labelFileFullPath))
            {
                try
                {
                    using (XmlReader labelFileReader = XmlReader.Create(labelFileFullPath))
                    {
                        // Every node is visited and matched by element name, so the two elements
                        // may appear at any depth and in either order; a later duplicate
                        // overwrites an earlier one.
                        while (labelFileReader.Read())
                        {
                            labelFileReader.MoveToElement();
                            switch (labelFileReader.Name)
                            {
                                case "ManufacturerName":
                                    _ManufacturerName = labelFileReader.ReadElementString();
                                    break;
                                case "ApplicationCaption":
                                    _ApplicationName = labelFileReader.ReadElementString();
                                    break;
                            }
                        }
                    }
                }
                catch
                {
                }
            };

            // With Version 2.1 and no label file this gives "FENROBEX Management Studio 2.1".
            _ApplicationName = _ApplicationName + " " + Version;

        }

        private static PQTaskScheduler _RequestProcessingScheduler;
        private static PQTaskScheduler _SummaryProcessingScheduler;

        public static PQTaskScheduler RequestProcessingScheduler
        {
            get { return _RequestProcessingScheduler; }
        }

        public static PQTaskScheduler SummaryProcessingScheduler
        {
            get { return _SummaryProcessingScheduler; }
        }
    }
}
