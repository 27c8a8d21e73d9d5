using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDif.Common.PQDifBinary.Vectors;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using Xunit;

namespace FENROBEX.PQDIF.Tests
{
    public class PQDIFWriterTests
    {
        [Fact]
        public void EveryObservationOfTheLastRecordIsReadBack()
        {
            PQZDateTime start = new PQZDateTime(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            PQDIFContainerRecord container = new PQDIFContainerRecord();
            container.Application = container.Author = container.Title = container.FileName = "test";
            container.Creation = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            PQDIFDataSourceRecord dataSource = new PQDIFDataSourceRecord(null, null);
            dataSource.NameDS = "test";
            dataSource.DataSourceTypeID = FENROBEX.PQDif.Common.ID.DataSourceTypeID.MEASURE;
            PQDIFOneChannelDefinition channel = new PQDIFOneChannelDefinition();
            channel.ChannelName = "V1N";
            channel.QuantityTypeID = QuantityTypeTag.ID_QT_VALUELOG;
            channel.Phase = PhaseID.ID_PHASE_AN;
            channel.QuantityMeasured = QuantityMeasuredID.ID_QM_VOLTAGE;
            PQDIFOneSeriesDefinition seriesDefinition = new PQDIFOneSeriesDefinition();
            seriesDefinition.QuantityCharacteristicID = QuantityCharacteristicsTag.ID_QC_NONE;
            seriesDefinition.QuantityUnits = QuantityUnitsID.ID_QU_SECONDS;
            seriesDefinition.SeriesMethod = SeriesMethodID.ID_SERIES_METHOD_VALUES;
            seriesDefinition.ValueTypeID = SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TIME;
            seriesDefinition.SeriesNominalQuantity = double.NaN;
            channel.AddOneSeriesDefinition(seriesDefinition);
            dataSource.ChannelDefinitions.Add(channel);
            PQDIFMonitorRecord monitor = new PQDIFMonitorRecord();
            PQDIFOneChannelSetting channelSetting = new PQDIFOneChannelSetting();
            channelSetting.ChannelDefnIdx = 0;
            channelSetting.TriggerHigh = double.NaN;
            channelSetting.TriggerLow = double.NaN;
            monitor.AddChannelSetting(channelSetting);
            List<PQDIFObservationRecord> observations = new List<PQDIFObservationRecord>();
            for (int i = 0; i < 3; i++)
            {
                PQDIFObservationRecord observation = new PQDIFObservationRecord();
                observation.ObservationName = "observation " + i;
                observation.TriggerMethod = TriggerMethodID.ID_TRIGGER_METH_NONE;
                observation.TimeStart = observation.TimeCreate = observation.TimeTriggered = start.AddHours(i);
                PQDIFOneSeriesInstance series = new PQDIFOneSeriesInstance();
                series.SeriesValues = new List<BaseValue> { new FENROBEXValue<double>(0.0, FENROBEXType.REAL8) };
                series.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL8;
                series.SeriesBaseQuantity = series.SeriesScale = series.SeriesOffset = double.NaN;
                PQDIFSeriesInstaces seriesInstances = new PQDIFSeriesInstaces();
                seriesInstances.Add(series);
                observation.AddChannelInstance(new PQDIFOneChannelInstance(0, seriesInstances, double.NaN, -1, double.NaN));
                observations.Add(observation);
            }

            MemoryStream stream = new MemoryStream();
            PQDIFWriter writer = new PQDIFWriter(stream, true);
            writer.WritePQDIFRecord(new PQDIFRecord(container, dataSource, monitor, observations, true));
            writer.Flush();

            PQDIFReader reader = new PQDIFReader(new StreamReader(new MemoryStream(stream.ToArray())), false);
            List<string> names = new List<string>();
            PQDIFRecord record;
            while ((record = reader.GetNextRecord()) != null)
            {
                // The reader keeps one data source and adds each observation read to its list,
                // so the observation of this record is the last one there.
                names.Add(record.DataSourceRecords[0].InnerDataSourceDataAndInfo.OfType<PQDIFObservationRecord>().Last().ObservationName);
            }

            Assert.Equal(new[] { "observation 0", "observation 1", "observation 2" }, names);
        }

        [Fact]
        public void ReadCollectionSizeCountsInlineScalarsOnlyInTheirHeaders()
        {
            // As the reader builds it: a 4-byte uint held inside its 28-byte element header, a vector of two ints
            // (12 bytes with its count) linked after the headers.
            PQDifElement index = new PQDifElement(PQDIFTag.tagChannelDefnIdx);
            index.SetData(new PQDifScalar<uint>(3));
            PQDifElement triggers = new PQDifElement(PQDIFTag.tagChannelTriggerIdx);
            triggers.SetData(new IntVector(new List<int> { 0, 1 }));
            PQDifElementCollection collection = new PQDifElementCollection();
            collection.Add(index);
            collection.Add(triggers);

            Assert.Equal(4 + 2 * 28 + 12, collection.GetFullDataSize());
        }
    }
}
