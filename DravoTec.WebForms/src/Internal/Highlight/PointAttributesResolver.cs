using System;

namespace DravoTec.WebForms.Internal.Highlight
{
	/// <summary>
	/// <see cref="IHighlightResolver"/> implementation for series point attributes.
	/// </summary>
	public sealed class PointAttributesResolver : IHighlightResolver
	{
		PointAttributes _attributes;
		Chart _chart;

		// methods:

		/// <summary>
		/// Creates a new PointAttributesResolver instance.
		/// </summary>
		/// <param name="chart"></param>
		/// <param name="attributes"></param>
		public PointAttributesResolver(Chart chart, PointAttributes attributes)
		{
			_chart=chart;
			_attributes=attributes;
		}

		/// <summary>
		/// Determines whether the specified object equals the current resolver.
		/// </summary>
		/// <returns>True if both resolvers refer to the same attributes.</returns>
		public override bool Equals(object obj)
		{
			PointAttributesResolver pa;
			return ((pa=(obj as PointAttributesResolver))!=null) && (pa._attributes==_attributes);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
		{
			switch(itemType)
			{
				case HighlightType.Series:
					// Whole series never take part in an attributes highlight, so they return
					// Never rather than Normal.
					return HighlightState.Never;
				
				default:
					return HighlightState.Normal;
				
				case HighlightType.Attributes:
					return ((PointAttributes)item==_attributes) ? HighlightState.Highlighted : HighlightState.Dimmed;
				
				case HighlightType.SeriesPoint:
					SeriesPointInfo spi=(SeriesPointInfo)item;
					// Negative indexes, as used for all series or all labels, cannot be looked up
					// and stay Normal.
					if (spi.Series >= 0 && spi.Point >= 0)
					{
						// A point matches by reference to the same PointAttributes object, not by
						// equal values.
						PointAttributes p = _chart.Points.GetPointAttributes(spi.Series, spi.Point);
						return p == _attributes ? HighlightState.Highlighted : HighlightState.Dimmed;
					}
					else
					{
						return HighlightState.Normal;
					}
			}
		}

		Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item)
		{
			switch(itemType)
			{
				default:
					return Highlightable.No;
				
				case HighlightType.Attributes:
					return Highlightable.Yes;
				
				case HighlightType.SeriesPoint:
					// Whether a given point shares the attributes is known only after its lookup
					// in GetState.
					return Highlightable.Yes | Highlightable.Unknown;
			}
		}

		bool IHighlightResolver.OnKey(bool shift, System.Windows.Forms.KeyEventArgs key) { return false; }

		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(_attributes);
		}
	}
}
