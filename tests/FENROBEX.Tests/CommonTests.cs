using System;
using System.Collections.Generic;
using FENROBEX.Common;
using Xunit;

namespace FENROBEX.Tests
{
    public class CommonTests
    {
        [Fact]
        public void NextExecutionSkipsPassedAndMissingDays()
        {
            var time = new DateTime(2007, 1, 1, 12, 0, 0);
            // 23 Feb 2007 13:00: today's 12:00 has passed and February has no 30th.
            Assert.Equal(new DateTime(2007, 3, 23, 12, 0, 0), NextExecutionDateTime.GetNextDate(new DateTime(2007, 2, 23, 13, 0, 0), new List<int> { 30, 23 }, time));
            Assert.Equal(new DateTime(2007, 2, 23, 12, 0, 0), NextExecutionDateTime.GetNextDate(new DateTime(2007, 2, 23, 11, 0, 0), new List<int> { 23 }, time));
            Assert.Equal(new DateTime(2008, 1, 5, 12, 0, 0), NextExecutionDateTime.GetNextDate(new DateTime(2007, 12, 31, 13, 0, 0), new List<int> { 5, 20 }, time));
            Assert.Equal(DateTime.MaxValue, NextExecutionDateTime.GetNextDate(DateTime.Now, new List<int> { 32 }, time));
            Assert.Equal(DateTime.MaxValue, NextExecutionDateTime.GetNextDate(DateTime.Now, new List<int>(), time));
        }

        [Fact]
        public void XmlComparerTakesARequestWithoutDeclarationAndWithComments()
        {
            var request = new System.Xml.XmlDocument();
            request.LoadXml("<a><!-- limits --><b>1</b><c><![CDATA[x]]></c></a>");
            var response = new System.Xml.XmlDocument();
            response.LoadXml("<a><b>1</b><c>y</c></a>");

            var comparer = new FENROBEX.Common.Xml.XmlComparer(request, response);
            System.Xml.XmlDocument result = comparer.Compare();

            Assert.False(comparer.IsEqual);
            Assert.Equal("Equal", result.SelectSingleNode("/a/b/@Result").Value);
            Assert.Equal("NotEqual", result.SelectSingleNode("/a/c/@Result").Value);
        }

        [Fact]
        public void FixedPointConvertersRoundTrip()
        {
            Assert.Equal(-1.0f, FENROBEXConverters.Convert511ToFloat(0x8800));
            Assert.Equal((ushort)0x0C00, FENROBEXConverters.ConvertFloatTo511(1.5f));
            Assert.Equal(-1.5f, FENROBEXConverters.Convert511ToFloat(FENROBEXConverters.ConvertFloatTo511(-1.5f)));
            Assert.Equal(1.5, FENROBEXConverters.Convert115ToDouble(FENROBEXConverters.ConvertDoubleTo115(1.5)));
            byte[] data = { 1, 2, 3, 4 };
            FENROBEXConverters.EndianSwitchByteArray(data);
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, data);
        }
    }
}
