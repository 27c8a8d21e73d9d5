/*
 * Fills sample points with random high, low, open and close values for the high-low galleries.
 * SetRange must run first, because minVal and maxVal bound every value. GetRandomData then writes
 * one point's slots in the layout its gallery expects.
 */
using System;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Galleries
{
	internal sealed class RandomGalleryDesign : IGalleryDesign
	{
		private Gallery gallery;
		private double maxVal;
		private double minVal;
		private bool ohlc;

		public RandomGalleryDesign(int gallery, bool ohlc)
		{
			this.gallery = (Gallery) gallery;
			this.ohlc = ohlc;
		}

		void IGalleryDesign.GetRandomData(double[] data, Random random,
			int requiredSeries,
			int totalSeries, int zero, int currentPoint)
		{
			int 
				high,
				closing,
				low,
				open;

			double 
				closeValue,
				openValue;

			double 
				topRange,
				lowRange;

			// Four-value galleries use high 0, close 1, open 2, low 3; three-series HighLowClose
			// uses high 0, open 1, low 2 and has no close. Any other gallery leaves data
			// untouched.
			if (this.gallery == Gallery.OpenHighLowClose || this.gallery == Gallery.Candlestick
				|| (this.gallery == Gallery.HighLowClose && ohlc))
			{
				high = 0;
				closing = 1;
				low = 3;
				open = 2;
			}
			else if (this.gallery == Gallery.HighLowClose)
			{
				high = 0;
				closing = -1;
				low = 2;
				open = 1;
			}
			else
				return;

			// High falls in the last quarter of the range and low in the first quarter, so high
			// never falls below low here.
			topRange = this.minVal + (this.maxVal - this.minVal)*(0.75 + random.NextDouble()/4.0);
			lowRange = this.minVal + (this.maxVal - this.minVal)*(random.NextDouble()/4.0);

			// Close and open fall between the extremes and are then swapped at random so bars rise
			// or fall. For example, on range 0..100 with high 90 and low 10, close lands in 50..90
			// and open in 10..50.
			closeValue = topRange + random.NextDouble()*(lowRange - topRange)/2.0;
			openValue = lowRange - random.NextDouble()*(lowRange - topRange)/2.0;

			if (random.NextDouble() < 0.5)
			{
				DrawingHelper.SwapDoubles(ref closeValue, ref openValue);
			}

			data[high] = topRange;
			data[low] = lowRange;
			data[open] = openValue;

			if (closing != -1)
				data[closing] = closeValue;
		}	
	
		void IGalleryDesign.SetRange(double minVal, double maxVal)
		{
			this.maxVal = maxVal;
			this.minVal = minVal;
		}

		int IGalleryDesign.DesiredSeries
		{
			get
			{
				return -1;
			}
		}

		int IGalleryDesign.DesiredPoints
		{
			get
			{
				return -1;
			}
		}

		string IGalleryDesign.GetLabel(int index)
		{
			return null;
		}
	}
}
