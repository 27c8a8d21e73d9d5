/*
 * Wraps a TOUConfigurationData container so editors can read and replace its collections and be
 * told about changes. Every property reads or writes straight through to the container, so this
 * object keeps no copy of its own. Tariff and shift edits go through AddTariff/RemoveTariff and
 * AddShift/RemoveShift, which change the collection and then raise TariffsChanged or
 * ShiftsChanged. Configuration changes are announced through OnConfigurationChanged with a
 * ConfigType.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.SystemModule.Events.TOU;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Data.TOU.ItemCollection;


namespace FENROBEX.Client.SystemModule.Data.TOU
{
    public class DataModel
    {
        #region fields

        private TOUConfigurationData _dataContainer;

        #endregion


        #region constructors

        public DataModel(TOUConfigurationData dataContainer)
        {
            // The container is used as given, so changes made here are seen by every other holder
            // of it; a null container throws on the next line.
            _dataContainer = dataContainer;
            // Only the configuration and charge collections are created when missing; the other
            // properties return whatever the container holds.
            if (_dataContainer.ConfigurationCollection == null)
            {
                _dataContainer.ConfigurationCollection = new ConfigurationDataCollection();
            }
            if (_dataContainer.ChargeCollection == null)
            {
                _dataContainer.ChargeCollection = new ChargeDataCollection();
            }
            // Runs after the null checks so Configuration is non-null when read.
            this.SetConfigurationWeekStartsAt(this.Configuration.WeekStartAt);
        }

        #endregion



        #region public properties

        public ConfigurationDataCollection Configuration
        {
            get 
            { 				
				return _dataContainer.ConfigurationCollection; 
			}
            set { _dataContainer.ConfigurationCollection = value; }
        }

        public TariffDataCollection Tariffs
        {
            get 
            { 				
				return _dataContainer.TariffCollection; 
			}
            set { _dataContainer.TariffCollection = value; }
        }

        public List<PlanRecordSeasonData> SeasonsAndSpecialDays
        {
            get 
            { 				
				return _dataContainer.Seasons; 
			}
            set { _dataContainer.Seasons = value; }
        }

        public ChargeDataCollection Charges
        {
            get 
            { 				
				return _dataContainer.ChargeCollection; 
			}
            set { _dataContainer.ChargeCollection = value; }
        }

        public ShiftDataCollection Shifts
        {
            get 
            { 				
				return _dataContainer.Shifts;
				
			}
            set { _dataContainer.Shifts = value; }
        }

        public GroupDataCollection GroupsCollection
        {
            get 
            { 				
				return	_dataContainer.GroupCollection;
			}
            set { _dataContainer.GroupCollection = value; }
        }

        public RangeGroupDataCollection StepGroupsCollection
        {
            get 
            { 				
				return _dataContainer.RangeGroupCollection;
			}
            set { _dataContainer.RangeGroupCollection = value; }
        }

        public List<BaseRecordData> TemplatesList
        {
            get 
            { 				
				return _dataContainer.TemplatesCollection;
			}
            set { _dataContainer.TemplatesCollection = value; }
        }

        /// <summary>
        /// searches collection for available index
        /// </summary>
        /// <param name="defaultname"> type of item: e.g. "Season"</param>
        /// <returns> string like "Season 3"(3 - first index that does not contains </returns>
        public string GetFirstAvailableNameForSeasonAndSpecialDay(string defaultname)
        {
			// Example: with seasons named "Season 1" and "Season 3", id 1 is taken and id 2 is
			// free, so "Season 2" is returned. Names are compared exactly, and Seasons must not be
			// null.
			int id = 1;
			while (_dataContainer.Seasons.Exists(x => x.Name == defaultname + " " + id))
			{
				id++;
			}
			return defaultname + " " + id;
        }
		
		public TOUConfigurationData DataContainer
		{
			get { return _dataContainer; }
		}

        #endregion

		#region events

        /// <summary>
        /// Handlers run synchronously on the thread that made the change; the tariff and shift
        /// handlers receive null event arguments.
        /// </summary>
        public EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;
        public EventHandler TariffsChanged;
        public EventHandler ShiftsChanged;

		#endregion


        #region public functions

        /// <summary>
        /// A null tariff is ignored and raises nothing; otherwise TariffsChanged fires after the
        /// add.
        /// </summary>
        public void AddTariff(TariffData tariffData)
        {
            if (tariffData == null)
            {
                return;
            }                                                              

            this.Tariffs.Add(tariffData);
            OnTariffsChanged();
        }


        public void RemoveTariff(TariffData tariffData)
        {
            if (tariffData == null)
            {
                return;
            }

            // TariffsChanged fires after the call whether or not the collection held the tariff.
            this.Tariffs.Remove(tariffData);
            OnTariffsChanged();
        }

        public void AddShift(ShiftData shiftData)
        {
            if (shiftData == null)
            {
                return;
            }
            this.Shifts.Add(shiftData);
            OnShiftsChanged();
        }

        public void RemoveShift(ShiftData shiftData)
        {
            if (shiftData == null)
            {
                return;
            }

            this.Shifts.Remove(shiftData);
            OnShiftsChanged();
        }

        /// <summary>
        /// Unlike tariffs and shifts, removing a template raises no event.
        /// </summary>
        public void RemoveTemplate(DailyRecordData recordData)
        {
            if (recordData == null)
            {
                return;
            }

            this.TemplatesList.Remove(recordData);
      
        }

        /// <summary>
        /// Delegates entirely to the container; no change event is raised here.
        /// </summary>
        public void SetDefaultValues(string confName)
        {
            this._dataContainer.SetDefaultValues(confName);
        }

        /// <summary>
        /// The argument is not read; the method only raises ConfigurationChanged for
        /// ConfigType.Calendar.
        /// </summary>
        public void SetConfigurationWeekStartsAt(WeekStartsAtEnum weekStartAutoSunMon)
        {
            OnConfigurationChanged(ConfigType.Calendar);
        }
        #endregion public functions

        #region public methods

        /// <summary>
        /// Public so other code can announce a change of any ConfigType; nothing happens when no
        /// handler is attached.
        /// </summary>
        public void OnConfigurationChanged(ConfigType configType)
        {
            if (ConfigurationChanged != null)
            {
                ConfigurationChanged(this, new ConfigurationChangedEventArgs(configType));
            }
        }

        #endregion public methods


        #region  private functions

        /// <summary>
        /// The null check covers the case of no subscribers.
        /// </summary>
        private void OnTariffsChanged()
        {
            if (this.TariffsChanged != null)
            {
                this.TariffsChanged(this, null);
            }
        }

        private void OnShiftsChanged()
        {
            if (this.ShiftsChanged != null)
            {
                this.ShiftsChanged(this, null);
            }
        }

        #endregion
    }
}
