/*
 * Holds a weekly download schedule: a set of weekdays plus a start and end time of day.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Data.DataFetcher
{
	public class DataFetcherSchdeule {

		public HashSet<DayOfWeek> DownloadDays {
			get;
			set;
		}

		public TimeSpan StartTime {
			get;
			set;
		}

		public TimeSpan EndTime {
			get;
			set;
		}

		public DataFetcherSchdeule(HashSet<DayOfWeek> downloadDays, TimeSpan stratTime,TimeSpan endTime){
			DownloadDays = downloadDays;
			StartTime = stratTime;
			EndTime = endTime;
		}

		public DataFetcherSchdeule(){
			DownloadDays = new HashSet<DayOfWeek>();
		}

		/// <summary>
		/// Rebuilds the day set instead of sharing it, so later edits to the source set don't reach
		/// this one. A null argument or a null source set throws before any assignment and is
		/// swallowed, which leaves everything unchanged.
		/// </summary>
		public void Update(DataFetcherSchdeule dataFetcher){
			try
			{
				this.DownloadDays = new HashSet<DayOfWeek>(dataFetcher.DownloadDays);
				this.StartTime = dataFetcher.StartTime;
				this.EndTime = dataFetcher.EndTime;
			}
			catch (Exception)
			{
			}
		}


	}
	}
