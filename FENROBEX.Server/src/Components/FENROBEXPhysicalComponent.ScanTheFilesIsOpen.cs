/*
 * When the ScanFilesIsFinished flag is set, this repeatedly switches it to false and back to true
 * while the component is both scanning and downloading. Each pass writes false, blocks the calling
 * thread for two seconds, then writes true. Both writes are stamped with the current time. The
 * loop only ends when IsComponentScanning or IsComponentDownloading turns false elsewhere, and it
 * leaves the flag true. Nothing happens if the flag is already false on entry.
 */
using MathNet.Numerics.LinearAlgebra.Complex;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        void ScanTheFilesIsOpenForSCVFiles()
        {
            if (GetLastConfiguration<bool>(StandardConfigurationEnum.ScanFilesIsFinished))
            {
                // Neither condition is changed inside the loop, so the exit depends on other code
                // clearing one of these two properties.
                while (IsComponentScanning && IsComponentDownloading)
                {
                    SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.ScanFilesIsFinished, new FENROBEXValue<bool>(false), null), PQZDateTime.NowTelroLor);
                    // The Wait() blocks the calling thread for the whole two seconds.
                    Task.Delay(2000).Wait();
                    SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.ScanFilesIsFinished, new FENROBEXValue<bool>(true), null), PQZDateTime.NowTelroLor);
                }
            }
        }
    }
}
