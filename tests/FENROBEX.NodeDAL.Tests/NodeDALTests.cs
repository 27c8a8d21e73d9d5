using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FENROBEX.DBFramework;
using FENROBEX.Node.DAL.DalComponents.Shared;
using FENROBEX.Node.DAL.Database;
using FENROBEX.Node.DAL.Shared;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using Xunit;

namespace FENROBEX.NodeDAL.Tests
{
    /// <summary>
    /// The rules the node's SQL Server DAL (FENROBEX.Node.DAL) applies before a database is reached:
    /// the Sig_SupportedParameters key of a code, and the packing of summary values into the node's
    /// storage format and back.
    /// </summary>
    public class NodeDALTests
    {
        private static ParameterCode Code(string Name, CodesAttribute Attribute)
        {
            return CodeFactory.GenerateNewCodeItem(Name).First(c => c.ParameterAttribute == Attribute);
        }

        /// <summary>The field mapping that CodeTranslator reads from Sig_SupportedParameters.</summary>
        private static Summaries.DBParameterMapping Mapping(ParameterCode Code, ParameterClass Class)
        {
            return (Summaries.DBParameterMapping)Activator.CreateInstance(typeof(Summaries.DBParameterMapping),
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { Code, Class, IndexType.General, "field", DBDataType.ByteArray, "group", DBDataType.Real }, null);
        }

        [Theory]
        [InlineData("RMS_V1", "RMS_V1_Avg")]
        [InlineData("THD_L12", "THD_L12_Avg")]
        [InlineData("FREQUENCY", "FREQUENCY_Avg")]
        [InlineData("RMS_V1_CLASSA", "ClsA_RMS_V1_Avg")]
        [InlineData("RMS_V1_3SECAGGREGATION_CLASSA", "ThreeSec_RMS_V1_Avg")]
        [InlineData("RMS_V1_10MINAGGREGATION_CLASSA", "TenMin_RMS_V1_Avg")]
        [InlineData("HARMONIC_RMS_I3_5", "HARMONIC_RMS_I3")]
        [InlineData("HARMONIC_RMSPERCENT_V1_10MINAGGREGATION_CLASSA_3", "TenMin_HARMONIC_RMSPERCENT_V1")]
        [InlineData("THD_V1_STATISTICS", "THD_STATISTICS_V1")]
        [InlineData("FREQUENCYDEVICE_STATISTICS", "FREQUENCYDEVICE_STATISTICS")]
        [InlineData("IO_RELAY_2", "IO_RELAY")]
        public void EachCodeIsLookedUpUnderItsSupportedParameterKey(string CodeName, string Key)
        {
            ParameterCode code = CodeFactory.GenerateNewCodeItem(CodeName)
                .First(c => c.ParameterAttribute == CodesAttribute.Avg || c.ParameterAttribute == CodesAttribute.Base || c is IOCode);
            Assert.Equal(Key, new CodeTranslator().GetParameterKeyValue(code));
        }

        [Fact]
        public void AGroupWithoutATableIsRefused()
        {
            Assert.Throws<NotSupportedException>(() => new CodeTranslator().GetParameterKeyValue(Code("TRUERMS_V1", CodesAttribute.Avg)));
        }

        [Fact]
        public void DigitalChannelsArePackedTwoBitsEachFromTheTop()
        {
            ParameterCode channel0 = Code("IO_DIGITALINPUT_0", CodesAttribute.Max), channel1 = Code("IO_DIGITALINPUT_1", CodesAttribute.Max);
            DALRequestParameter parameter = new DALRequestParameter(Mapping(channel0, ParameterClass.SimpleParameter));
            parameter.AddChannelData(channel0, new List<object> { DigitalStatus.On, DigitalStatus.OnOff });
            parameter.AddChannelData(channel1, new List<object> { DigitalStatus.Off, DigitalStatus.NotExist });

            Assert.Equal((2L << 62) | (1L << 60), parameter.GetSimpleValue(0));
            Assert.Equal(3L << 62, parameter.GetSimpleValue(1));
        }

        [Fact]
        public void HarmonicRowsArePackedSparseAndReadBackPerChannel()
        {
            ParameterCode h2 = Code("HARMONIC_RMS_V1_2", CodesAttribute.Avg), h5 = Code("HARMONIC_RMS_V1_5", CodesAttribute.Avg);
            DALRequestParameter written = new DALRequestParameter(Mapping(h2, ParameterClass.MultiChannelParameter));
            written.AddChannelData(h2, new List<object> { 1.5 });
            written.AddChannelData(h5, new List<object> { 4.25 });
            byte[] row = (byte[])written.GetMultiChannelValue(CodesAttribute.Avg, 0);

            // The row is stored for index counter 2, so counter 1 reads back as an empty row.
            DALRequestParameter read = new DALRequestParameter(Mapping(h2, ParameterClass.MultiChannelParameter));
            read.SubmitRawData(CodesAttribute.Avg, row, 2);
            Assert.Equal(new List<object> { 0f, 4.25f }, read.GetMultiChannelSimpleData(h5, 5));
            Assert.Equal(new List<object> { 0f, 1.5f }, read.GetMultiChannelSimpleData(h2, 2));
            Assert.Equal(new List<object> { 0f, 0f }, read.GetMultiChannelSimpleData(h2, 3));
        }

        [Fact]
        public void StatisticsArePackedWithTheirKeysAndReadBack()
        {
            ParameterCode code = Code("THD_V1_STATISTICS", CodesAttribute.Base);
            StatisticData data = new StatisticData { TrueStartTime = 100, TrueEndTime = 200, SumDuration = 12.5, StatisticsValueStepEnum = StatisticDataStep.Step_05 };
            data.DataMap.Add(150, new StatisticDouble(3));
            data.DataMap.Add(400, new StatisticDouble(7.5));
            DALRequestParameter written = new DALRequestParameter(Mapping(code, ParameterClass.Statistic));
            written.AddChannelData(code, new List<object> { data, new StatisticData() });
            Assert.Null(written.GetSimpleValue(1));

            DALRequestParameter read = new DALRequestParameter(Mapping(code, ParameterClass.Statistic));
            read.SubmitRawData(CodesAttribute.Base, written.GetSimpleValue(0), 1);
            StatisticData back = (StatisticData)read.GetStatisticValue().Single();
            Assert.Equal(new long[] { 100, 200 }, new[] { back.TrueStartTime, back.TrueEndTime });
            Assert.Equal(12.5, back.SumDuration);
            Assert.Equal(StatisticDataStep.Step_05, back.StatisticsValueStepEnum);
            Assert.Equal(new[] { 150, 400 }, back.DataMap.Keys);
            Assert.Equal(new[] { 3.0, 7.5 }, back.DataMap.Values.Select(v => v.Value));
        }
    }
}
