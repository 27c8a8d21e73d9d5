/*
 * Wraps a Quartz simple trigger in the scheduler's Trigger type. Each constructor builds or
 * receives a Quartz.SimpleTrigger and hands it to the base constructor. The properties and methods
 * cast the base's _Trigger back to Quartz.SimpleTrigger and delegate to it, and every constructor
 * here passes that type, which keeps those casts valid.
 */
using System;
namespace FENROBEX.Scheduler {
	public class SimpleTrigger : Trigger {
		#region constructors
		public SimpleTrigger()
			: base(new Quartz.SimpleTrigger()) {
		}
		/// <summary>
		/// Wraps an existing Quartz trigger as is.
		/// </summary>
		internal SimpleTrigger(Quartz.SimpleTrigger SimpleTrigger)
			: base(SimpleTrigger) {
		}
		public SimpleTrigger(String prmName, String prmGroup)
			: base(new Quartz.SimpleTrigger(prmName, prmGroup)) {
		}
		public SimpleTrigger(String prmName, String prmGroup, String prmJobName, String prmJobGroup)
			: base(new Quartz.SimpleTrigger(prmName, prmGroup)) {
			// Set after the base constructor has stored the trigger in _Trigger, because the
			// Quartz constructor used here takes no job name or group.
			_Trigger.JobName = prmJobName;
			_Trigger.JobGroup = prmJobGroup;
		}
		public SimpleTrigger(String prmName, String prmGroup, Int32 prmRepeatCount, TimeSpan prmRepeatInterval)
			: base(new Quartz.SimpleTrigger(prmName, prmGroup, prmRepeatCount, prmRepeatInterval)) {
		}
		public SimpleTrigger(String prmName, String prmGroup, DateTime prmStartTimeUtc)
			: base(new Quartz.SimpleTrigger(prmName, prmGroup, prmStartTimeUtc)) {
		}
		/// <summary>
		/// The UTC start and end times and the repeat values reach Quartz unchanged.
		/// </summary>
		public SimpleTrigger(String prmName, String prmGroup, DateTime prmStartTimeUtc, DateTime? prmEndTimeUtc, Int32 prmRepeatCount, TimeSpan prmRepeatInterval)
			: base(new Quartz.SimpleTrigger(prmName, prmGroup, prmStartTimeUtc, prmEndTimeUtc, prmRepeatCount, prmRepeatInterval)) {
		}
		public SimpleTrigger(String prmName, String prmGroup, String prmJobName, String prmJobGroup, DateTime prmStartTimeUtc, DateTime? prmEndTimeUtc, Int32 prmRepeatCount, TimeSpan prmRepeatInterval)
			: base(new Quartz.SimpleTrigger(prmName, prmGroup, prmJobName, prmJobGroup, prmStartTimeUtc, prmEndTimeUtc, prmRepeatCount, prmRepeatInterval)) {
		}
		#endregion constructors

		#region public properties
		public Int32 RepeatCount {
			get {
				return ((Quartz.SimpleTrigger)_Trigger).RepeatCount;
			}
			set {
				((Quartz.SimpleTrigger)_Trigger).RepeatCount = value;
			}

		}
		public TimeSpan RepeatInterval {
			get {
				return ((Quartz.SimpleTrigger)_Trigger).RepeatInterval;
			}
			set {
				((Quartz.SimpleTrigger)_Trigger).RepeatInterval = value;
			}

		}
		/// <summary>
		/// Writable, so callers can overwrite the firing count that Quartz keeps.
		/// </summary>
		public Int32 TimesTriggered {
			get {
				return ((Quartz.SimpleTrigger)_Trigger).TimesTriggered;
			}
			set {
				((Quartz.SimpleTrigger)_Trigger).TimesTriggered = value;
			}
		}
		#endregion public properties

		#region public methods
		/// <summary>
		/// This method and the next pass their arguments unchanged to the Quartz trigger and return
		/// its result.
		/// </summary>
		public DateTime? GetFireTimeBefore(DateTime? prmEndUtc) {
			return ((Quartz.SimpleTrigger)_Trigger).GetFireTimeBefore(prmEndUtc);
		}
		public Int32 ComputeNumTimesFiredBetween(DateTime? prmStartTimeUtc, DateTime? prmEndTimeUtc) {
			return ((Quartz.SimpleTrigger)_Trigger).ComputeNumTimesFiredBetween(prmStartTimeUtc, prmEndTimeUtc);
		}
		#endregion public methods
	}
}
