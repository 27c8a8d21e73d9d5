/*
 * Draws high-low-close, open-high-low-close and candlestick charts by treating each group of three
 * or four consecutive series as one price bar per point. The engine first queries GetAttr for
 * DynamicSeries, which fixes the group's start, end and lowest series, decides whether the group
 * can be drawn and whether it is rising, and then calls Paint once per series of the group. Paint
 * draws each series as a segment running from the pixel left by the previous series to its own
 * pixel. So lastPixel and lastClipped carry state between consecutive calls, and a group must be
 * painted in order starting from startSeries. Reset makes the next DynamicSeries query begin a new
 * group.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Resources;
using System.ComponentModel;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;


namespace DravoTec.WebForms.Galleries 
{
	///<summary>
	///Provides the implementation for the HighLowClose, OpenHighLowClose and Candlestick
	///	gallery types.
	///</summary>
	public sealed class HighLow  : IGalleryType, IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// When true, the next DynamicSeries query starts a new group at the current series.
		/// </summary>
		private bool resetSeries = true;
		/// <summary>
		/// First and last series of the current group in painting order; endSeries lies below
		/// startSeries when series run in descending order.
		/// </summary>
		private int startSeries;
		private int endSeries;

		/// <summary>
		/// Clamp flag and axis pixel of the previous series' value; each Paint draws from lastPixel
		/// to its own pixel.
		/// </summary>
		bool lastClipped;
		int lastPixel;
		/// <summary>
		/// Lowest-numbered series of the group, used as the base index into the Y data.
		/// </summary>
		int firstSeries;
		/// <summary>
		/// True when the third series is at least the second at the current point; it picks the
		/// side of the open and close marks and the attribute series.
		/// </summary>
		bool rising;
		/// <summary>
		/// Set when the group does not fit the data or is misaligned; Paint then draws nothing for
		/// it.
		/// </summary>
		bool skipGroup;
		bool highLowClose4Series;
		string designString;
		IAmbient ambient;

		///<summary>
		/// Initializes an instance of the <see cref="DravoTec.WebForms.Galleries.HighLow"/> class.
		///</summary>
		public HighLow()
		{
		
		}

		void IPersistable.Serialize(bool serializing, IPersistBase ar)
		{
			// Only the four-series flag is persisted; the group state is rebuilt while painting.
			ar.Serialize("HiLowClose4Series", ref this.highLowClose4Series, false);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void IGalleryType.Reset()
		{
			resetSeries = true;
		}

		int IGalleryType.GetNumSeries(int series)
		{
			return this.GetSeriesCount(series);
		}

		// get the properties of this chart type
		GalleryProp IGalleryType.GetProperties( int nDimension )
		{
			return GalleryProp.Horz | GalleryProp.SideBySide | GalleryProp.Cylinder | GalleryProp.Axis | GalleryProp.InfoString;
		}

		// get the specified attribute data cast to object
		object IGalleryType.GetAttr( int nPointIdx, GalleryAttribute attr, object nVal, PaintMarkBase pm )      
		{
			switch (attr) 
			{
				case GalleryAttribute.DynamicSeries:
					// Descending order, e.g. firstSeries 7 and lastSeries 4, builds the group
					// downward.
					bool bAutoSide = pm.m_firstSeries > pm.m_lastSeries;
					int nSeriesCount = this.GetSeriesCount((int)pm.m_attributesThis.gallery);

					if (resetSeries || pm.m_bFirst)
					{
						this.startSeries = pm.m_currentSeries;

						// With startSeries 0 and four series the group is 0..3; descending from 7
						// it is 7..4, so firstSeries becomes 4.
						if (bAutoSide)
							this.endSeries = this.startSeries - (nSeriesCount - 1);
						else
							this.endSeries = this.startSeries + (nSeriesCount - 1);

						resetSeries = false;

						this.firstSeries = Math.Min(this.startSeries, this.endSeries);

						this.rising = true;
						this.skipGroup = false;
					}
					else if (pm.m_currentSeries == this.endSeries && (pm.m_currentPoint == pm.m_lastPoint || !pm.IsFlag(AttributesFlags.Cluster)))
						resetSeries = true;

					// For the HighLowClose index only the lowest series is returned, before the
					// skip and rising checks run.
					if (nPointIdx == (int)Gallery.HighLowClose)
						return Math.Min(this.firstSeries, pm.m_scaleInfo.m_seriesCount - 1);

					IData data = pm.m_scaleInfo.m_data;
					IDataArray m = data.Y;

					// In multi-gallery charts a group only has to fit in the series count;
					// otherwise it must also start at a multiple of the group size, so with four
					// series a group starting at series 2 is skipped.
					if (pm.IsMulti(MultiFlag.Gallery))
						this.skipGroup = this.firstSeries + nSeriesCount > pm.m_scaleInfo.m_seriesCount;
					else
						this.skipGroup = (this.firstSeries + nSeriesCount > pm.m_scaleInfo.m_seriesCount) || (this.firstSeries % nSeriesCount != 0);

					if (this.skipGroup)
						resetSeries = true;
					else
						this.rising = m[2 + this.firstSeries, pm.m_currentPoint] >= m[1 + this.firstSeries, pm.m_currentPoint];

					int nBaseItem = this.firstSeries;

					// The series carrying the bar body takes its attributes from the second or
					// third series depending on direction; every other series uses the first.
					if (bAutoSide ? pm.m_currentSeries == this.firstSeries + 1 : pm.m_currentSeries == this.firstSeries + 2)
						nBaseItem = this.rising ? this.firstSeries + 1 : this.firstSeries + 2;

					// Clamped so a group running past the data never yields an index beyond the
					// last series.
					return Math.Min(nBaseItem, pm.m_scaleInfo.m_seriesCount - 1);

				case GalleryAttribute.DesignObject:
					return new RandomGalleryDesign(nPointIdx, highLowClose4Series);

				case GalleryAttribute.DesignString:
					designString = nVal as string;
					return null;

				case GalleryAttribute.InfoString:
					string strMask;

					// Picks the string-table key of the info mask; HighLowClose uses a four-value
					// mask when the fourth series is enabled.
					if (nPointIdx == (int)Gallery.OpenHighLowClose || nPointIdx == (int)Gallery.Candlestick)
						strMask = "Mask.OHLC";
					else if (nPointIdx != (int)Gallery.HighLowClose)
						strMask = "Mask.Default";
					else if (HighLowClose4Series)
						strMask = "Mask.HLC_O";
					else
						strMask = "Mask.HLC";

					return this.ambient.GetStringFromTable(strMask);

				case GalleryAttribute.Highlight:
					// Highlighting reuses the bar gallery's point attributes.
					return Chart.GetPointAttributes(Gallery.Bar, nVal);

				default:
					return null;
			}
		}
		
		// paint the bar or the tick of the current series
		void IGalleryType.Paint( int nPointIdx, PaintMarkBase pm, out int nBitmapCacheIdx, out int piPaintChunk )   
		{			
			// A skipped group paints nothing and reports a cluster of one so the engine moves on.
			if (this.skipGroup)
			{
				pm.m_nThisCluster = 1;
				nBitmapCacheIdx = 1;
				piPaintChunk = 0;
				return;
			}

			IData data = pm.m_scaleInfo.m_data;
			IDataArray m = data.Y;
			int nOffsetZ = 0;
			int nDepth = pm.m_zWidth;
			int nPos;

			// Hidden series keep only their position and leave the drawing state untouched.
			if (pm.m_hidden)
			{
				nPos = pm.m_xyIndex;
			}
			else
			{
				int nSeriesCount = this.GetSeriesCount((int)pm.m_attributesThis.gallery);
				bool bAutoSide = pm.m_firstSeries > pm.m_lastSeries;
				int nIndex = pm.m_currentSeries - this.firstSeries;
				bool bReverse = pm.m_bDetecting ? !bAutoSide : bAutoSide;
				int nAngle = pm.m_scaleInfo.m_bHorizontal ? pm.m_engine3D.AngleY : pm.m_engine3D.AngleX;
				bool bRotated = pm.m_engine3D.Rotated;

				// Mirrors the position within the group when the drawing order disagrees with the
				// rotated view, e.g. index 0 of four becomes 3.
				if (bReverse == (bRotated && nAngle > 180))
				{
					nIndex = nSeriesCount - 1 - nIndex;
					bAutoSide = !bAutoSide;
				}

				int nFirst = this.firstSeries;
				int nSecond = 1 + this.firstSeries;
				int nThird = 2 + this.firstSeries;
				int nFourth;

				// Three-series HighLowClose has no fourth value. The third series serves as the
				// fourth, the second as the third, and index 2 shifts to 3, so positions match the
				// four-series layout.
				if (pm.m_attributesThis.gallery == Gallery.HighLowClose && !this.highLowClose4Series)
				{
					nFourth = nThird;
					nThird = nSecond;

					if (nIndex == 2)
						nIndex = 3;
				}
				else
					nFourth = 3 + this.firstSeries;

				bool bTick;

				// Ticks are the thin segments and the other positions are bar bodies; HighLowClose
				// has a single body position.
				if (pm.m_attributesThis.gallery == Gallery.HighLowClose)
					bTick = bAutoSide ? nIndex != 1 : nIndex != 3;
				else
					bTick = bAutoSide ? (nIndex & 1) == 0 : nIndex % 2 != 0;

				int nWidth = pm.m_xyWidth / pm.m_nSideBySide;

				if (pm.IsFlag(AttributesFlags.Cluster))
					nPos = pm.m_xyIndex + pm.m_scaleInfo.m_xSign * ((pm.m_scaleInfo.m_xyDist + 1) / 2);
				else
					nPos = pm.m_xyIndex + pm.m_scaleInfo.m_xSign * ((pm.m_scaleInfo.m_xyDist - pm.m_xyWidth + nWidth + 1) / 2 + nWidth * pm.m_nSide);

				// Ticks and all non-candlestick segments are a third as wide and deep, and move a
				// third deeper so they sit centred in the slot.
				if (bTick || pm.m_attributesThis.gallery != Gallery.Candlestick)
				{
					nWidth /= 3;
					nDepth /= 3;
					nOffsetZ += nDepth;
				}

				// In four-series HighLowClose the series at position 2 draws nothing and keeps the
				// previous lastPixel.
				if (!(pm.m_attributesThis.gallery == Gallery.HighLowClose && this.highLowClose4Series && nIndex == 2))
				{
					if (pm.m_attributesThis.gallery == Gallery.HighLowClose && this.highLowClose4Series)
						nSecond = nThird;

					// Each position takes the larger or smaller of a pair of series, so a segment
					// spans the right extremes whichever value is higher.
					switch ((OpenHighLowClose) nIndex)
					{
						case OpenHighLowClose.Low:
							pm.m_dValue = Math.Max(m[nFourth, pm.m_currentPoint], m[nFirst, pm.m_currentPoint]);
							break;

						case OpenHighLowClose.Open:
							pm.m_dValue = Math.Max(m[nSecond, pm.m_currentPoint], m[nThird, pm.m_currentPoint]);
							break;

						case OpenHighLowClose.Close:
							pm.m_dValue = Math.Min(m[nThird, pm.m_currentPoint], m[nSecond, pm.m_currentPoint]);
							break;

						case OpenHighLowClose.High:
							pm.m_dValue = Math.Min(m[nFourth, pm.m_currentPoint], m[nFirst, pm.m_currentPoint]);
							break;

						default:
							nBitmapCacheIdx = 1;
							piPaintChunk = 0;
							return;
					}

					// Values beyond the axis are clamped and flagged, so no side mark is drawn at
					// the clamp.
					bool bClipped = true;

					if (pm.m_dValue > pm.m_maxY)
						pm.m_dValue = pm.m_maxY;
					else if (pm.m_dValue < pm.m_minY)
						pm.m_dValue = pm.m_minY;
					else
						bClipped = false;

					int nPixel = pm.m_axisY.ValueToPixel(pm.m_scaleInfo, pm.m_dValue);

					// The start series only records its pixel; drawing begins with the next
					// series, because each segment needs the previous pixel.
					if (pm.m_bPaint && pm.m_currentSeries != this.startSeries)
					{
						int nLeft = nPos - pm.m_scaleInfo.m_xSign * nWidth / 2;
						int nMarkWidth = Math.Max(nWidth, (int)pm.m_attributesThis.markerSize);

						// Open-high-low-close draws a flat side mark at the previous or current
						// pixel, on the side set by the rising flag.
						if (!this.lastClipped && !bTick && pm.m_attributesThis.gallery == Gallery.OpenHighLowClose)
						{
							int nMark = bAutoSide ? this.lastPixel : nPixel;
							Bar.PaintBarShape(pm, this.rising ? nLeft - nMarkWidth : nLeft + nWidth, nMark, nMarkWidth, nMark, pm.m_p3DMarker.z + nOffsetZ, nDepth, Face.Top | Face.Bottom);
						}

						// A tick of zero height is skipped unless it is drawn in 3D.
						if (!bTick || this.lastPixel != nPixel || pm.IsFlag(AttributesFlags.Show3D))
							Bar.PaintBarShape(pm, nLeft, nPixel, nWidth, this.lastPixel, pm.m_p3DMarker.z + nOffsetZ, nDepth, Face.All);

						if (!bClipped && !bTick && pm.m_attributesThis.gallery != Gallery.Candlestick)
						{
							// Without borders the mark is pulled in by one pixel at the end nearer
							// the previous series.
							int nTop = bAutoSide ? (pm.m_bBorders ? nPixel : nPixel + 1) : this.lastPixel;
							int nBottom = bAutoSide ? nPixel : (pm.m_bBorders ? this.lastPixel : this.lastPixel - 1);
							Bar.PaintBarShape(pm, this.rising ? nLeft + nWidth : nLeft - nMarkWidth, nBottom, nMarkWidth, nTop, pm.m_p3DMarker.z + nOffsetZ, nDepth, Face.Top | Face.Bottom);
						}
					}

					this.lastPixel = nPixel;
					this.lastClipped = bClipped;
				}
			}

			// At the end of a clustered group the series rewinds to startSeries for the next
			// point, and the engine is told to paint a chunk.
			if (pm.IsFlag(AttributesFlags.Cluster) && pm.m_currentSeries == this.endSeries)
			{
				if (pm.m_currentPoint != pm.m_lastPoint)
				{
					int nSeries = pm.m_currentSeries;
					pm.m_currentSeries = this.startSeries;
					pm.m_nThisCluster = pm.GetReqSeries(nSeries);
				}

				nBitmapCacheIdx = 0;
				piPaintChunk = 1;
				return;
			}

			// Publishes the computed slot position and applies the same depth offset used for
			// drawing.
			pm.m_xyIndex = nPos;
			pm.GetPointPos();
			pm.m_p3DMarker.z = pm.m_p3DMarker.z + nOffsetZ;

			nBitmapCacheIdx = 1;
			piPaintChunk = 0;
		}

		private int GetSeriesCount(int gallery)
		{
			// HighLowClose uses three series, or four with the flag set; the other galleries
			// always use four.
			return (gallery == (int)Gallery.HighLowClose)? (this.highLowClose4Series? 4: 3): 4;
		}

		public override string ToString()
		{
			return this.designString == null? "HighLow": this.designString;
		}

		///<summary>
		/// Indicates whether a HighLowClose chart uses a fourth series for each point.
		///</summary>
		[Browsable(false),  DefaultValue(false)]
		public bool HighLowClose4Series
		{
			get 
			{
				return this.highLowClose4Series;
			}
			set 
			{
				this.highLowClose4Series = value;
			}
		}
	}
}
