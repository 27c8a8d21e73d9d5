using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
	/// <summary>
	/// Holds one graph's values with, per point, its volume in ticks and start and end times; the
	/// lists are expected to line up by index.
	/// </summary>
	public class BasicGraph
	{
		private ParameterCode _GraphCode;
		private CodesAttribute _Attribute;
		protected List<float> _Data;
		private List<long> _GraphsVolumeInTicks;
		private List<long> _StartTime;
		private List<long> _EndTime;

		public BasicGraph()
		{
			_Data = new List<float>();
			_GraphsVolumeInTicks = new List<long>();

			_StartTime = new List<long>();
			_EndTime = new List<long>();
		}

		/// <summary>
		/// This method should be called by inheritors to finalize parameters
		/// that require additional processing by composer
		/// </summary>
		public virtual void FinalizeAverageParmeters()
		{
			// finalize parameters that require processing (Average is just special case)
			if (_Attribute != CodesAttribute.Avg)
				return;

			// loop through collected data and replace unavailable data with NaN
			List<float> datapoints = _Data;
			// Volumes must have at least as many entries as the data, or the loop below throws.
			List<long> volumes = _GraphsVolumeInTicks;

			for (int i = 0; i < datapoints.Count; i++)
			{
				// A zero volume means nothing was averaged into this point; for example, volumes
				// {5, 0} turn data {1.2, 3.4} into {1.2, NaN}.
				if (volumes[i] == 0)
					datapoints[i] = float.NaN;
			}

			// The volumes are dropped once used, so the property returns null afterwards and a
			// second call on an Average graph throws.
			_GraphsVolumeInTicks = null;
		}

		#region Properties

		public ParameterCode GraphCode
		{
			get { return _GraphCode; }
			set { _GraphCode = value; }
		}

		public CodesAttribute Attribute
		{
			get { return _Attribute; }
			set { _Attribute = value; }
		}

		public List<float> Data
		{
			get { return _Data; }
			set { _Data = value; }
		}

		public List<long> GraphsVolumeInTicks
		{
			get { return _GraphsVolumeInTicks; }
			set { _GraphsVolumeInTicks = value; }
		}

		public List<long> StartTime
		{
			get { return _StartTime; }
			set { _StartTime = value; }
		}

		public List<long> EndTime
		{
			get { return _EndTime; }
			set { _EndTime = value; }
		}
		#endregion
	}
}
