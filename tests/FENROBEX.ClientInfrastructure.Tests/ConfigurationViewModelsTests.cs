using System;
using System.Globalization;
using System.Threading;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations.Numeric;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using Xunit;

namespace FENROBEX.ClientInfrastructure.Tests
{
    public class ConfigurationViewModelsTests
    {
        [Fact]
        public void FloatEditorShowsAndKeepsTheStoredValueInTheConfiguredNumberFormat()
        {
            // A user on an English Windows who picked the German number format in the client settings.
            var culture = Thread.CurrentThread.CurrentCulture;
            var format = LocalizationSettings.Instance.NumberFormatSettings;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                LocalizationSettings.Instance.NumberFormatSettings = new NumbersFormatSettings(NumbersFormatEnum.Manual, "de-DE");
                var parameter = new CustomConfiguration("Ratio", FENROBEXType.REAL4);
                var editor = new FloatConfigurationViewModel(new ClientConfigurationParameterAndValue(parameter, new FENROBEXValue<float>(1.5f, FENROBEXType.REAL4)));

                Assert.Equal("1,5", editor.NumericValue);
                Assert.Equal(1.5f, ((FENROBEXValue<float>)editor.Value).Value);

                editor.SetNewValue(new FENROBEXValue<float>(2.5f, FENROBEXType.REAL4));
                Assert.Equal(2.5f, ((FENROBEXValue<float>)editor.Value).Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                LocalizationSettings.Instance.NumberFormatSettings = format;
            }
        }

        [Fact]
        public void CalibrationTimeIsShownOnTheDateItHasForAUserWestOfUtc()
        {
            // A user in New York; the channel was calibrated at 10:20 UTC, which is 06:20 there on the same day.
            var offset = LocalizationSettings.Instance.UtcOffset;
            try
            {
                LocalizationSettings.Instance.UtcOffset = new TimeZoneUtcOffsetSettings("America/New_York");
                var channel = new ChannelConfiguration(StandardConfigurationEnum.G4_PQZIP_Translator_ChannelConfiguration, FENROBEXType.STRING, 1);

                var shown = ConfigurationParameterFactory.CreateParameter(new ClientConfigurationParameterAndValue(channel, new FENROBEXValue<string>("CAL TIME=2020-03-15 10:20:30", FENROBEXType.STRING)), false);

                string format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDateStandard, true);
                Assert.Equal(new DateTime(2020, 3, 15, 6, 20, 30).ToString(format), ((FENROBEXValue<string>)shown.Value).Value);
            }
            finally
            {
                LocalizationSettings.Instance.UtcOffset = offset;
            }
        }

        [Fact]
        public void DownloadScheduleWithUnreadableStoredXmlStillShowsItsDays()
        {
            var schedule = new DownloadScheduleViewModel("<DownloadSchedule");

            Assert.False(schedule.Sunday);
        }
    }
}
