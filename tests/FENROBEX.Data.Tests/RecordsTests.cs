using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.File;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class RecordsTests
    {
        private static BaseDataRecord Record(PQZDateTime start, uint channel, double value)
        {
            var parameter = new ChannelMeasurementParameter(channel, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B200MS, QuantityEnum.QAVG, AvgCalculationType.RMS);
            var values = new MeasurementParameterAndValuesContainer();
            values.Add(parameter, new List<BaseValue> { new BaseDataValue<double>(value, FENROBEXType.REAL8) });
            return new BaseDataRecord(null, PQZStatus.OK, start, start + PQZTimeSpan.FromMinutes(10), start, start, new List<PQZDateTime> { start }, values);
        }

        [Fact]
        public void DataRecordsOfOneTimeMergeIntoOne()
        {
            var start = new PQZDateTime(2024, 1, 1);
            var container = new FENROBEXRecordsContainer(new List<FENROBEXRecordBase>
            {
                Record(start, 1, 230.5), Record(start, 2, 231.5), Record(start + PQZTimeSpan.FromMinutes(10), 1, 229.0)
            });

            Assert.Equal(1, container.MergeBaseDataRecords());

            var merged = container.GetRecords().Cast<BaseDataRecord>().Single(r => r.StartTime == start);
            Assert.Equal(2, merged.MeasurementContainer.Count);
            Assert.Equal(2, container.RecordsCount);
        }

        [Fact]
        public void DirectoryDurationCoversItsDeepestLevel()
        {
            Assert.Equal(PQZTimeSpan.FromHours(1), PQZipUtils.GetDirectoryDuration("2016/05/10/09", out PQZDateTime end));
            Assert.Equal(new PQZDateTime(2016, 5, 10, 10, 0, 0), end);
            Assert.Equal(PQZTimeSpan.FromDays(1), PQZipUtils.GetDirectoryDuration("y2016/m05/d10", out end));
        }
    }
}
