using System;

namespace DravoTec.WebForms.Internal.Highlight
{
	/// <summary>
	/// <see cref="IHighlightResolver"/> implementation for series point objects.
	/// </summary>
	public sealed class SeriesPointResolver : IHighlightResolver
	{
		/// <summary>
		/// -1 in the constructor's series argument selects every series; the range fields are then
		/// left at their defaults.
		/// </summary>
		const int AllSeries=-1;
		const int AllPoints=-1;
		/// <summary>
		/// A SeriesPointInfo whose Point equals this value matches any point in eq, whatever point
		/// this resolver holds.
		/// </summary>
		const int AllLabels=-2;

		int _seriesFrom, _point, _seriesc;
		Pane _pane;
		Chart _chart;
		Axis _axisY;
		Axis _axisX;
		bool _inBetween=false;
		bool _connectedMarkers=false;
        int

            // this is the series-local the index where the point can be found
            _realPoint;


		// methods:

		/// <summary>
		/// Creates a SeriesPointResolver instance.
		/// </summary>
		/// <param name="chart"></param>
		/// <param name="series">The series index or -1 for all series</param>
		/// <param name="point">The point index or -1 for all points.</param>
		/// <param name="pane">The <see cref="Pane"/> object to compare highlighted objects against, null if not restricted to any panes.</param>
		/// <param name="inBetween">True if points are in-between, false if ticked.</param>
		/// <param name="connectedMarkers">True if points are connected with lines, false if not.</param>
        /// <param name="realPoint">The REAL index of the point in the actual series.</param>
		public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween, bool connectedMarkers, int realPoint)
		{
			_chart=chart;
			_point=point;
			if(series==AllSeries){
				_seriesFrom=AllSeries;
			} else {
                int ip;
				chart.MapSeriesIndex(series, out ip, out _seriesc);
				_seriesFrom=ip;
				// MapSeriesIndex returns a start index and a count; _seriesc becomes the exclusive
				// end, so series 2 with count 3 covers 2, 3 and 4.
				_seriesc=ip+_seriesc;
			}
			// Only an all-points resolver remembers the series axes, so GetState can leave those
			// axes Normal while dimming the others.
			if(chart!=null && point==AllPoints && series!=AllSeries){
				SeriesAttributes sa=chart.Series[series];
				_axisY=sa.AxisY;
				_axisX=sa.AxisX;
			}
			_pane=pane;
			_inBetween=inBetween;
			_connectedMarkers=connectedMarkers;
            _realPoint = realPoint;
		}

		/// <summary>
		/// Creates a SeriesPointResolver instance.
		/// </summary>
		/// <param name="chart"></param>
		/// <param name="series">The series index or -1 for all series</param>
		/// <param name="point">The point index or -1 for all points.</param>
		/// <param name="pane">The <see cref="Pane"/> object to compare highlighted objects against, null if not restricted to any panes.</param>
		/// <param name="inBetween">True if points are in-between, false if ticked.</param>
		/// <param name="connectedMarkers">True if points are connected with lines, false if not.</param>
		public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween, bool connectedMarkers) : this(chart, series, point, pane, inBetween, connectedMarkers, point)
        {
		}

		/// <summary>
		/// Creates a SeriesPointResolver instance.
		/// </summary>
		/// <param name="chart"></param>
		/// <param name="series">The series index or -1 for all series</param>
		/// <param name="point">The point index or -1 for all points.</param>
		public SeriesPointResolver(Chart chart, int series, int point) : this(
			chart,
			series,
			point,
			null,
			false,
			false)
		{
		}

		/// <summary>
		/// Determines whether the specified object equals the current resolver.
		/// </summary>
		/// <returns>True if both resolvers refer to the same series and point.</returns>
		public override bool Equals(object obj)
		{
			SeriesPointResolver spr;
			// Equality ignores _connectedMarkers, _realPoint and _pane, so two resolvers differing
			// only there count as equal.
			return ((spr=(obj as SeriesPointResolver))!=null) && (spr._point==_point) && (spr._seriesFrom==_seriesFrom) && (spr._inBetween==_inBetween);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

        /// <summary>
        /// Compares a point index against this resolver's point, using _realPoint when the info
        /// forces it. With connected markers on both sides, an in-between segment also matches its
        /// neighbour: for point 4, a ticked info with Point 5 or an in-between info with Point 3
        /// also counts.
        /// </summary>
        bool eq(SeriesPointInfo spi)
        {
            int p = spi.Point;
            if (p == AllLabels)
                return true;
            int ri = spi.ForcePoint ? _realPoint : _point;
            if (_connectedMarkers && spi.ConnectedMarkers)
            {
                if (_inBetween)
                {
                    if (spi.InBetween)
                        return p == ri;
                    return (p == ri) || (p - 1 == ri);
                }
                if (spi.InBetween)
                    return (p == ri) || (p == ri - 1);
            }
			return p==ri;
        }

        /// <summary>
        /// A Series of -2 in the info matches every series; otherwise the index must fall in the
        /// half-open range [_seriesFrom, _seriesc).
        /// </summary>
        bool eqSeries(SeriesPointInfo spi)
        {
            if (spi.Series == -2)
                return true;
            return spi.Series >= _seriesFrom && spi.Series < _seriesc;
        }

		/// <summary>
		/// Gets the state of an item in relation to a highlightable set.
		/// </summary>
		/// <param name="itemType">The type of this item</param>
		/// <param name="item">The item itself</param>
		/// <returns>The item's state relative to the highlighted set.</returns>
		HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
		{
			bool b=false;
			SeriesPointInfo spi=null;
            int ri = _point;
			// Only these three item types carry a SeriesPointInfo; if the item is another type,
			// spi stays null and ForcePoint throws.
			if (itemType==HighlightType.Series || itemType==HighlightType.Point || itemType==HighlightType.SeriesPoint)
			{
				spi=item as SeriesPointInfo;
				if (spi.ForcePoint)
					ri=_realPoint;
			}
			switch(itemType)
			{
				case HighlightType.Series:
					// A series as a whole reacts only when the resolver covers all points; a
					// single point leaves whole series unchanged.
					if(ri!=AllPoints)
						return HighlightState.Normal;
					if(eqSeries(spi))
						return HighlightState.Highlighted;
					// With no pane restriction every other series dims; with one, only series in
					// the same pane dim.
					if(_pane==null || _chart==null || _chart.Series[spi.Series].Pane==_pane)
						return HighlightState.Dimmed;
					return HighlightState.Normal;
					
				default:
					return HighlightState.Normal;

				case HighlightType.Axis:
				case HighlightType.AxisValue:
					// Axes react only for a whole-series highlight; the series' own axes stay
					// Normal and axes elsewhere dim unless they lie outside the restricted pane.
					if(ri!=AllPoints || _seriesFrom==AllSeries)
						return HighlightState.Normal;
					AxisValue av=(AxisValue)item;
					if(_axisY==av.Axis || _axisX==av.Axis)
						return HighlightState.Normal;
					return (_pane==null || av.Axis.GetPane()==_pane) ? HighlightState.Dimmed : HighlightState.Normal;
				
				case HighlightType.AxisSection:
					AxisSection section=((AxisSectionTest)item).Section;
					// A section tied to a series is highlighted only for the first series of the
					// range; -3 marks sections that stay Normal, and any other negative value
					// dims.
					if(section.Series>=0)
						return (section.Series==_seriesFrom) ? HighlightState.Highlighted : HighlightState.Dimmed;
					return (section.Series==-3) ? HighlightState.Normal : HighlightState.Dimmed;

                case HighlightType.CustomGridLine:
                    DravoTec.WebForms.CustomGridLine cg = (DravoTec.WebForms.CustomGridLine)item;
                    if (cg.Highlight.Series >= 0)
                        return (cg.Highlight.Series == _seriesFrom) ? HighlightState.Highlighted : HighlightState.Dimmed;
                    return (cg.Highlight.Series == -3) ? HighlightState.Normal : HighlightState.Dimmed;
				
				case HighlightType.Point:
                    // Point items react only when every series is selected, so the point index is
                    // compared across all series.
                    if (_seriesFrom != AllSeries)
                    return HighlightState.Normal;
					return eq(spi) ? HighlightState.Highlighted : HighlightState.Dimmed;
				
				case HighlightType.SeriesPoint:
					b=true;
					// For all series, points in another pane stay Normal; otherwise the point's
					// series must fall within the range.
					if(_seriesFrom==AllSeries){
						if(_pane!=null && _chart.Series[spi.Series].Pane!=_pane)
							return HighlightState.Normal;
					} else
						b &= eqSeries(spi);
					if(ri!=AllPoints)
						b &= eq(spi);
					break;
				
				case HighlightType.AxisSectionText:
					return HighlightState.Normal;
				
				case HighlightType.Attributes:
					return HighlightState.Normal;
			}
			if(!b)
				return HighlightState.Dimmed;
			return HighlightState.Highlighted;
		}

		Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item)
		{
			SeriesPointInfo spi=null;
			int ri=_point;
			if (itemType==HighlightType.Series || itemType==HighlightType.Point || itemType==HighlightType.SeriesPoint)
			{
				spi=item as SeriesPointInfo;
				if (spi.ForcePoint)
					ri=_realPoint;
			}
			switch(itemType)
			{
				case HighlightType.Series:
					// CanHighlight writes the resolved indexes back into the info, so callers read
					// the target series or point from it.
					if (_seriesFrom==AllSeries || ri!=AllPoints)
						return Highlightable.No;
					spi.Series=_seriesFrom;
					return Highlightable.Yes;
				
				case HighlightType.Point:
					if (ri==AllPoints || _seriesFrom!=AllSeries)
						return Highlightable.No;
					spi.Point = ri;
					return Highlightable.Yes;

				case HighlightType.Axis:
					if (ri!=AllPoints || _seriesFrom==AllSeries)
						return Highlightable.No;
					// Unknown is added because the caller cannot know in advance which axis will
					// match.
					return Highlightable.Yes | Highlightable.Unknown;
				
				case HighlightType.SeriesPoint:
					if(_seriesFrom==AllSeries || ri==AllPoints)
						return Highlightable.No;
					spi.Point=ri;
					spi.Series=_seriesFrom;
					return Highlightable.Yes;
				
				default:
					return Highlightable.No;
			}
		}

		bool IHighlightResolver.OnKey(bool shift, System.Windows.Forms.KeyEventArgs key) { return false; }

		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(new PointHitElement(_chart, _seriesFrom, _point, !_inBetween, _connectedMarkers));
		}
	}
}
