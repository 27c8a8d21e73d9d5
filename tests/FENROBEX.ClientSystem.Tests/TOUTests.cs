using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Utils.XMLStreamer;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace FENROBEX.ClientSystem.Tests
{
    /// <summary>
    /// The system module's billing (TOU) view models as the System workspace joins them: a calendar edited in its
    /// TOUMainViewModel, and what BillingConfigurationViewModel.GetUpdatedValues hands the save dialog to send to the server.
    /// </summary>
    public class TOUTests
    {
        /// <summary>The shell's MEF container as the configuration groups ask it for the event aggregator.</summary>
        private class Shell : ServiceLocatorImplBase
        {
            private readonly EventAggregator _events = new EventAggregator();
            protected override object DoGetInstance(Type serviceType, string key) => serviceType == typeof(IEventAggregator) ? _events : null;
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }

        static TOUTests()
        {
            var shell = new Shell();
            ServiceLocator.SetLocatorProvider(() => shell);
        }

        /// <summary>The controller's name dialog as a user answers it with a new calendar's name.</summary>
        private class NameDialog : RealProxy
        {
            public NameDialog() : base(typeof(ISystemController)) { }
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(call.MethodName == nameof(ISystemController.NewTOUConfigurationNameDialog) ? "Tariff B" : null, null, 0, call.LogicalCallContext, call);
            }
        }

        internal static BillingConfigurationViewModel Billing(out TOUMainViewModel tou, ServerCompositeKey? serverKey = null, ISystemController controller = null)
        {
            var data = new TOUConfigurationData("Tariff A") { TouConfigurationID = Guid.NewGuid() };
            tou = new TOUMainViewModel(data, null, null, true);
            var configuration = new BaseDataSourceConfiguration { ServerKey = serverKey ?? new ServerCompositeKey("net.pipe://localhost/FENROBEX5Local", Guid.NewGuid()) };
            var billing = new BillingConfigurationViewModel(configuration, Dispatcher.CurrentDispatcher, null, controller);
            billing.TouConfigurationsList.Add(tou);
            return billing;
        }

        internal static PlanBaseViewModel AddSeason(TOUMainViewModel tou, string name, int startMonth, int endMonth)
        {
            tou.SeasonListVM.Add();
            var season = tou.SeasonListVM.PlanBaseList.Last();
            season.Name = name;
            season.StartMonth = startMonth;
            season.StartDay = 1;
            season.EndMonth = endMonth;
            season.EndDay = 30;
            return season;
        }

        [Fact]
        public void ASeasonSetInTheCalendarIsInTheConfigurationSentToTheServer()
        {
            var billing = Billing(out TOUMainViewModel tou);
            AddSeason(tou, "Summer", 6, 9);

            Assert.True(billing.IsConfigurationChanged());
            var sent = billing.GetUpdatedValues();
            var calendars = (Dictionary<Guid, Tuple<string, string>>)sent.GetType().GetProperty("TouXmlConfigurations").GetValue(sent);
            var read = new TOUXmlRead(calendars[tou.GetConfigurationID].Item2).ReadData().Data;
            var summer = read.Seasons.Single(s => s.Name == "Summer");
            Assert.Equal(new DateTime(4, 6, 1), summer.StartDate);
            Assert.Equal(new DateTime(4, 9, 30), summer.EndDate);
            Assert.Equal("Tariff A", calendars[tou.GetConfigurationID].Item1);
        }

        [Fact]
        public void ACalendarEditedBeforeAnotherIsAddedIsStillSentToTheServer()
        {
            var billing = Billing(out TOUMainViewModel tou, controller: (ISystemController)new NameDialog().GetTransparentProxy());
            billing.SelectedConfigurationWorkspace = tou;
            AddSeason(tou, "Summer", 6, 9);

            billing.AddTOUCommand.Execute();

            Assert.Equal("Tariff B", billing.TouConfigurationsList.Last().DisplayName);
            var sent = billing.GetUpdatedValues();
            var calendars = (Dictionary<Guid, Tuple<string, string>>)sent.GetType().GetProperty("TouXmlConfigurations").GetValue(sent);
            Assert.True(calendars.ContainsKey(tou.GetConfigurationID));
        }

        [Fact]
        public void OverlappingSeasonsStopTheSaveBeforeTheServerIsAsked()
        {
            // The System workspace's save asks the billing group for invalid values first.
            var billing = Billing(out TOUMainViewModel tou);
            AddSeason(tou, "Summer", 6, 9);
            Assert.False(billing.HasInvalidValues());

            AddSeason(tou, "Autumn", 9, 11);

            Assert.True(billing.HasInvalidValues());
        }

        [Fact]
        public void AWorkDayOrWeekendDaySetShowsThePartsStoredForItsOwnDays()
        {
            var dataModel = new DataModel(new TOUConfigurationData("Tariff A"));
            var template = new DailyGroupData(DayType.Monday);
            var peak = new DayPartData(new HoursAndMinutesData(8, 0), new HoursAndMinutesData(20, 0), TariffData.Empty);
            var offPeak = new DayPartData(new HoursAndMinutesData(0, 0), new HoursAndMinutesData(8, 0), TariffData.Empty);
            new DaySetViewModel(dataModel, template, WeekDays.WorkDay, true, null).DayParts = new List<DayPartData> { peak };
            new DaySetViewModel(dataModel, template, WeekDays.Weekend, true, null).DayParts = new List<DayPartData> { offPeak };

            Assert.Equal(new[] { peak }, new DaySetViewModel(dataModel, template, WeekDays.WorkDay, true, null).DayParts);
            Assert.Equal(new[] { offPeak }, new DaySetViewModel(dataModel, template, WeekDays.Weekend, true, null).DayParts);
        }

        [Fact]
        public void ATariffStaysInvalidWhileAnyOfItsPricesHasAnInvalidDate()
        {
            var data = new TOUConfigurationData("Tariff A") { TouConfigurationID = Guid.NewGuid() };
            data.TariffCollection.Add(new TariffData(1, "Peak", "#FF00008B") { PriceList = new List<PriceData> { new PriceData(), new PriceData() } });
            var tou = new TOUMainViewModel(data, null, null, true);
            var tariff = tou.TariffsVM.TariffList.Single();
            var prices = tariff.PriceList.ToList();
            prices[0].StartDate = new DateTime(1900, 1, 1);
            prices[1].StartDate = new DateTime(1900, 2, 1);

            prices[0].StartDate = new DateTime(2024, 1, 1);

            Assert.False(tariff.IsValid);
            Assert.Single(tou.TarrifErrorList);
            prices[1].StartDate = new DateTime(2024, 2, 1);
            Assert.True(tariff.IsValid);
            Assert.Empty(tou.TarrifErrorList);
        }
    }
}
