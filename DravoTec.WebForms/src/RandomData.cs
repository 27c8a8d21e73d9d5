namespace DravoTec.WebForms 
{
	using System.ComponentModel;
	using DravoTec.WebForms.Internal;

	/// <summary>
	/// Provides settings for random data plotting.
	/// </summary>
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[DisplayName("Data")]
	public class RandomData : DravoTec.WebForms.Internal.IPersistable {
		private DataValues data;

		private RandomDataStyles style;

		/// <summary>
		/// Constructs RandomData.
		/// </summary>
		public RandomData() { }

		internal RandomData(DataValues values) {
			this.data = values;
		}

		/// <summary>
		/// Requires a DataValues to be attached. A RandomData built with the public constructor has
		/// none until Attach is called.
		/// </summary>
		private bool DesignMode { get { return data.Ambient.DesignMode; } }

		/// <summary>
		/// Recreates the random data set.
		/// </summary>
		public void Update() { UpdateData(0, 0, DravoTec.WebForms.Internal.RandomFlags.Invalidate); }

		/// <summary>
		/// A zero series or points count is passed through as it stands. Nothing is regenerated
		/// while the Disabled style is set.
		/// </summary>
		private void UpdateData(int series, int points, DravoTec.WebForms.Internal.RandomFlags randomFlags) {
			if ((this.style & RandomDataStyles.Disabled) != 0) {
				return;
			}

			data.ResizeRandom(series, points, randomFlags);
		}
	
		#region Internal methods
		internal void Attach(DataValues values) {
			data = values;
		}

		#endregion

		/// <internalonly/>
		public override string ToString() {
			return "Data Settings";
		}

		#region Properties

		/// <summary>
		/// Gets or sets the binary file containing the complete data set represented by
		/// this DataValues object.
		/// </summary>
		[DefaultValue(null)]
		[NotifyParentProperty(true)]
		[Browsable(false)]
		public string File {
			get { return data.RandomDataFile; }
			set { data.RandomDataFile = value; }
		}
	
		/// <summary>
		/// Gets or sets the number of series (input streams) of data in the chart.
		/// </summary>
		[EldevexDescription("Data.Series")]
		[NotifyParentProperty(true)]
		[DefaultValue(3)]
		public int Series { 
			get { return data.Series; }
			set {
				// Only the series count is passed; the point count goes as 0.
				this.UpdateData(value, 0, DravoTec.WebForms.Internal.RandomFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets the number of data points per series.
		/// </summary>
		[EldevexDescription("Data.Points")]
		[DefaultValue(10)]
		[NotifyParentProperty(true)]
		public int Points { 
			get { return data.Points; }
			set {
				// Only the point count is passed; the series count goes as 0.
				this.UpdateData(0, value, DravoTec.WebForms.Internal.RandomFlags.Invalidate);
			}
		}

		/// <summary> 
		/// Gets or sets style of random data generator.
		/// </summary>
		[NotifyParentProperty(true)]
		[Browsable(false)]
		[DefaultValue(RandomDataStyles.None)]
		public RandomDataStyles Style { 
			get { return style; }

			set {
				RandomDataStyles previous;
				
				previous = style;
				this.style = value;
				// When only the Disabled bit toggles, data is left as it is. Any other style
				// change regenerates data, but only if the new style is not disabled.
				if ((this.style ^ previous) == RandomDataStyles.Disabled) {
					return;
				}
			
				this.UpdateData(0, 0, DravoTec.WebForms.Internal.RandomFlags.Invalidate);
			}
		}

		/// <summary>
		/// Allows data compacting by a given ratio.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Data.CompactedBy")]
		[DefaultValue(0.0)]
		public double CompactedBy { 
			get { return data.CompactedBy; }
			set { data.CompactedBy = value; } 
		} 

		#endregion

		/// <summary>
		/// Resets all settings.
		/// </summary>
		public void Reset() {
			// Cleared first so a Disabled style cannot block regenerating the 3×10 data set.
			this.style = RandomDataStyles.None;
			this.UpdateData(3, 10, DravoTec.WebForms.Internal.RandomFlags.Invalidate);
		}

		/// <internalonly/>
		void DravoTec.WebForms.Internal.IPersistable.Serialize(bool reading, DravoTec.WebForms.Internal.IPersistBase persist) {
			// Only the style is persisted. The series, points and compacting values shown here
			// read from and write to the attached DataValues.
			this.style = (RandomDataStyles)persist.Serialize("RandomDataStyles", this.style, RandomDataStyles.None);
		}
	}
}
