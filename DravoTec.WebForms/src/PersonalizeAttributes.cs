/*
 * Holds a chart's personalization settings: a bit set of flags, a name, and one saved default view
 * state. It also moves chart state to and from streams. Save exports the chart as a binary
 * template and passes it to the chart's OnPersonalized. Load calls OnPersonalized with no stream
 * and imports whatever stream comes back in the event arguments. SetAsDefault captures the current
 * view state once, and RestoreDefault replays that state and then clears it. The chart reference
 * must be set through the constructor or SetChart before any of these run.
 */
using DravoTec.WebForms.Internal;
using System;
using System.ComponentModel;
using System.IO;

namespace DravoTec.WebForms
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PersonalizeAttributes : IPersistable, IDisposable
	{
		private Chart chart;

		private string name;

		private PersonalizeFlags flags;

		private Stream restoreStream;

		private string defaultState;

		private const char SaveActionChar = 'S';

		private const char LoadActionChar = 'L';

		public PersonalizeAttributes()
		{
			// These flags match the DefaultValue(true) of the Enabled and EnableRestore
			// properties, so a new instance reports its defaults.
			this.flags = PersonalizeFlags.Enabled | PersonalizeFlags.EnableRestore;
		}

		internal PersonalizeAttributes(Chart chart) : this()
		{
			this.chart = chart;
		}

		void IPersistable.Serialize(bool reading, IPersistBase persist)
		{
			persist.Serialize("Name", ref this.name);
			// In designer mode each flag is written as its own named boolean. Otherwise the whole
			// flag set and the default state are serialized unnamed, so defaultState survives only
			// on that path.
			if ((persist.Flags & PersFlags.Designer) != PersFlags.None)
			{
				this.SerializeFlag(persist, "AutoLoad", PersonalizeFlags.AutoLoad, false);
				this.SerializeFlag(persist, "AutoSave", PersonalizeFlags.AutoSave, false);
				this.SerializeFlag(persist, "EnableRestore", PersonalizeFlags.EnableRestore, true);
				this.SerializeFlag(persist, "Enabled", PersonalizeFlags.Enabled, true);
				return;
			}
			this.flags = (PersonalizeFlags)persist.Serialize(null, this.flags, PersonalizeFlags.None);
			persist.Serialize(null, ref this.defaultState);
		}

		public void Dispose()
		{
			if (this.restoreStream != null)
			{
				this.restoreStream.Close();
			}
		}

		private void SerializeFlag(IPersistBase persist, string propertyName, PersonalizeFlags flag, bool defaultValue)
		{
			// Reads the current bit, lets persist read or write it, then stores the result back,
			// so one call serves both reading and writing.
			bool value = (this.flags & flag) != PersonalizeFlags.None;
			persist.Serialize(propertyName, ref value, defaultValue);
			this.SetFlag(flag, value);
		}

		internal PersonalizeFlags Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}

		private void SetFlag(PersonalizeFlags flag, bool value)
		{
			if (value)
			{
				this.flags |= flag;
			}
			else
			{
				this.flags &= ~flag;
			}
		}

		/// <summary>
		/// Uses Name, or the chart's UniqueID when Name is null or empty, drops one leading slash
		/// and turns the other slashes into dots; for example "/reports/sales" becomes
		/// "reports.sales.chf".
		/// </summary>
		private string GetFileName()
		{
			string text = this.name;
			if (!string.IsNullOrEmpty(text))
			{
				if (text[0] == '/')
				{
					text = text.Substring(1);
				}
			}
			else
			{
				text = this.chart.UniqueID;
			}
			text = text.Replace("/", ".");
			return text + ".chf";
		}

		internal void SetChart(Chart chart)
		{
			this.chart = chart;
		}

		public override string ToString()
		{
			return "Personalization Attributes";
		}

		[DefaultValue(null)]
		[EldevexDescription("PersonalizeAttributes.Name")]
		[NotifyParentProperty(true)]
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[EldevexDescription("PersonalizeAttributes.AutoLoad")]
		public bool AutoLoad
		{
			get
			{
				return (this.flags & PersonalizeFlags.AutoLoad) != PersonalizeFlags.None;
			}
			set
			{
				this.SetFlag(PersonalizeFlags.AutoLoad, value);
			}
		}

		[DefaultValue(false)]
		[EldevexDescription("PersonalizeAttributes.AutoSave")]
		[NotifyParentProperty(true)]
		public bool AutoSave
		{
			get
			{
				return (this.flags & PersonalizeFlags.AutoSave) != PersonalizeFlags.None;
			}
			set
			{
				this.SetFlag(PersonalizeFlags.AutoSave, value);
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[EldevexDescription("PersonalizeAttributes.EnableRestore")]
		public bool EnableRestore
		{
			get
			{
				return (this.flags & PersonalizeFlags.EnableRestore) != PersonalizeFlags.None;
			}
			set
			{
				this.SetFlag(PersonalizeFlags.EnableRestore, value);
			}
		}

		[Browsable(false)]
		public bool CanRestore
		{
			get
			{
				return !string.IsNullOrEmpty(this.defaultState);
			}
		}

		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		[EldevexDescription("PersonalizeAttributes.Enabled")]
		public bool Enabled
		{
			get
			{
				return (this.flags & PersonalizeFlags.Enabled) != PersonalizeFlags.None;
			}
			set
			{
				this.SetFlag(PersonalizeFlags.Enabled, value);
			}
		}

		public void RestoreDefault()
		{
			if (this.CanRestore)
			{
				// If decoding gives null, the method returns without clearing defaultState, so
				// CanRestore stays true.
				byte[] bufferAsBytes = this.chart.DecodeState(this.defaultState);
				if (bufferAsBytes == null)
				{
					return;
				}
				Chart tempChart = new Chart();
				Stream stream = new MemoryStream(bufferAsBytes, false);
				// The stored state is imported into a throwaway chart and exported as
				// BinaryTemplate, so the real chart receives the same template format that Save
				// and Load use.
				tempChart.Import(FileFormat.Binary, stream);
				stream.Close();
				this.restoreStream = new MemoryStream();
				tempChart.Export(FileFormat.BinaryTemplate, this.restoreStream);
				tempChart.Dispose();
				this.restoreStream.Position = 0L;
				this.chart.Import(FileFormat.BinaryTemplate, this.restoreStream);
				this.restoreStream.Close();
				this.restoreStream = null;
				// Clearing the state makes CanRestore false and lets a later SetAsDefault capture
				// a new default.
				this.defaultState = null;
			}
		}

		public void SetAsDefault()
		{
			// Only the first capture is kept; later calls do nothing until RestoreDefault clears
			// the stored state.
			if (this.defaultState == null)
			{
				this.defaultState = this.chart.CurrentViewState;
			}
		}

		public bool Save()
		{
			// The Disable flag is checked here, not Enabled. Save returns true even when it skips
			// the export.
			if ((this.flags & PersonalizeFlags.Disable) == PersonalizeFlags.None)
			{
				MemoryStream memoryStream = new MemoryStream();
				this.chart.Export(FileFormat.BinaryTemplate, memoryStream);
				memoryStream.Position = 0L;
				this.chart.OnPersonalized(new PersonalizeEventArgs(PersonalizeAction.Save, memoryStream));
			}
			return true;
		}

		public bool Load()
		{
			if ((this.flags & PersonalizeFlags.Disable) == PersonalizeFlags.None)
			{
				PersonalizeEventArgs personalizeEventArgs = new PersonalizeEventArgs(PersonalizeAction.Load, null);
				this.chart.OnPersonalized(personalizeEventArgs);
				// A handler must set Stream on the event arguments for anything to load. Without
				// it Load returns false and the chart is left unchanged.
				if (personalizeEventArgs.Stream != null)
				{
					this.chart.Import(FileFormat.BinaryTemplate, personalizeEventArgs.Stream);
					return true;
				}
			}
			return false;
		}

		internal static PersonalizeAction ParseAction(string action)
		{
			// Only the first character is examined: 'S' gives Save, and every other character
			// gives Load.
			char c = action[0];
			if (c == 'S')
			{
				return PersonalizeAction.Save;
			}
			return PersonalizeAction.Load;
		}
	}
}
