/*
 * Orders measurement parameter and value pairs by harmonic number first, then puts network-feeder
 * parameters before channel parameters. Feeder pairs are ranked by phase and channel pairs by
 * channel number, and within either kind the ALL quantity comes before Seg.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.CommonReport
{
	public class SortHarmonicMsrPrm : IComparer<MeasurementParameterAndValues>
	{
		/// <summary>
		/// For example, harmonic 3 on any parameter sorts before harmonic 5, and at equal harmonic
		/// a channel 1 Seg entry sorts after channel 1 ALL.
		/// </summary>
		public int Compare(MeasurementParameterAndValues a, MeasurementParameterAndValues b)
		{
			// ascending by harmonic number
			if (a.MeasurementParameter.HarmonicNum > b.MeasurementParameter.HarmonicNum)
				return 1;

			if (a.MeasurementParameter.HarmonicNum < b.MeasurementParameter.HarmonicNum)
				return -1;

			// Both are feeder parameters at the same harmonic, so phase decides, then ALL before
			// Seg; any other pairing of quantities ties.
			if (a.MeasurementParameter is NetworkFeederMeasurementParameter &&
			    b.MeasurementParameter is NetworkFeederMeasurementParameter)
			{
				var aAsNtw = a.MeasurementParameter as NetworkFeederMeasurementParameter;
				var bAsNtw = b.MeasurementParameter as NetworkFeederMeasurementParameter;

				if (aAsNtw.Phase > bAsNtw.Phase)
					return 1;
				if (aAsNtw.Phase < bAsNtw.Phase)
					return -1;

				// NetworkFeederMeasurementParameter & same phase

				// order by CHANNEL (all, then seg) 
				if (a.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.Seg &&
				    b.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.ALL)
					return 1;

				if (a.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.ALL &&
				    b.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.Seg)
					return -1;

				return 0;
			}

			// Mixed kinds at the same harmonic: the feeder parameter sorts first.
			if(a.MeasurementParameter is NetworkFeederMeasurementParameter)
				return -1;

			if (b.MeasurementParameter is NetworkFeederMeasurementParameter)
				return 1;


			// A non-feeder parameter must be a ChannelMeasurementParameter, otherwise the cast
			// yields null and reading ChannelNumber throws.
			var aAsChnl = a.MeasurementParameter as ChannelMeasurementParameter;
			var bAsChnl = b.MeasurementParameter as ChannelMeasurementParameter;

			// order by CHANNEL
			if (aAsChnl.ChannelNumber > bAsChnl.ChannelNumber)
				return 1;

			if (aAsChnl.ChannelNumber < bAsChnl.ChannelNumber)
				return -1;

			// order by CHANNEL (all, then seg) 
			if (a.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.Seg &&
			    b.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.ALL)
				return 1;

			if (a.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.ALL &&
			    b.MeasurementParameter.Quantity == Data.Measurements.Enums.QuantityEnum.Seg)
				return -1;

			// Returning 0 leaves such ties in no fixed order under an unstable sort such as
			// List.Sort.
			return 0;
		}
	}
}
