using System;
using System.Collections.Generic;
using System.Reflection;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataFetcher;
using TelroLor;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The data fetcher's retry of a refused request and its periodic historical calc attempt.</summary>
    public class DataFetcherManagerTests
    {
        private static object Call(string method, params object[] args)
        {
            MethodInfo info = typeof(FENROBEXDataFetcherManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            return info.Invoke(FENROBEXDataFetcherManager.Instance, args);
        }

        [Fact]
        public void AConfigurationRequestOfSingleParameterRecordsIsNotSplitAgainWhenTheDeviceRefusesIt()
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(new GetBaseConfigurationRecord(null, PQZDateTime.MinValue, PQZDateTime.MinValue,
                new List<ConfigurationParameterBase> { new StandardConfiguration(StandardConfigurationEnum.DeviceSerialNumber, FENROBEXType.STRING) }));

            // Nothing can be split, so the caller must keep counting attempts instead of starting over.
            Assert.False((bool)Call("ChangeConfigurationRequestIfNeeded", request, PQZStatus.FetchConfig_Device_NotSupported, null));
        }

        [Fact]
        public void APeriodicCalcAttemptOnAComponentWithoutFetchedHistoryStartsNothing()
        {
            FENROBEXPhysicalComponent comp = new FENROBEXPhysicalComponent(Guid.NewGuid(), null, false, "Unit", false);
            comp.LastHistoricalDataEndTime = new Dictionary<FetchParametersInfo, long>();
            comp.LastTimeTryingToInsertCalcGeneralCase = PQZDateTime.MinValue;

            Call("TryToStartHistoricalCalcAfterWaitingSomeTime", comp);

            Assert.Equal(0, comp.LastDataTimeUpdateFetchToStartHistoricalCalc);
        }
    }
}
