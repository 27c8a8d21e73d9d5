using System;

namespace DravoTec.WebForms.Internal.Highlight
{
	/// <summary>
	/// <see cref="IHighlightResolver"/> implementation for axes.
	/// </summary>
	public class AxisResolver : IHighlightResolver
	{
		Axis _axis;

		// methods:

		/// <summary>
		/// Creates a new <see cref="AxisResolver"/> instance.
		/// </summary>
		/// <param name="axis">The highlighted <see cref="Axis"/></param>
		public AxisResolver(Axis axis)
		{
			_axis=axis;
		}

		/// <summary>
		/// Determines whether the specified object equals the current resolver.
		/// </summary>
		/// <returns>True if both resolvers refer to the same axis.</returns>
		public override bool Equals(object obj)
		{
			AxisResolver a;
			return ((a=(obj as AxisResolver))!=null) && (a._axis==_axis);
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
				case HighlightType.Axis:
					AxisValue av=(AxisValue)item;
					if (av.Axis==_axis)
						return HighlightState.Highlighted;
					// Only axes in the same direction, X against X or Y against Y, are dimmed;
					// axes in the other direction stay Normal.
					return (av.Axis.IsY()==_axis.IsY()) ? HighlightState.Dimmed : HighlightState.Normal;
				
				default:
					return HighlightState.Normal;
			}
		}

		Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item)
		{
			if(itemType==HighlightType.Axis)
			{
				AxisValue av=(AxisValue)item;
				// CanHighlight replaces the axis in the given value with the highlighted one,
				// changing the caller's object.
				av.Axis=_axis;
				return Highlightable.Yes;
			}
			return Highlightable.No;
		}

		bool IHighlightResolver.OnKey(bool shift, System.Windows.Forms.KeyEventArgs key) { return false; }

		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(_axis);
		}
	}

	/// <summary>
	/// Used with highlightable axis values.
	/// </summary>
	public sealed class AxisValue
	{
		private Axis _axis;
		private double _value;
		
		// methods:

		/// <summary>
		/// Creates a highlightable AxisValue that only tells that an Axis and a value are highlighted.
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="value"></param>
		public AxisValue(Axis axis, double value)
		{
			_axis=axis;
			_value=value;
		}

		/// <summary>
		/// Creates a highlightable AxisValue that only tells that an Axis is highlighted.
		/// </summary>
		/// <param name="axis"></param>
		public AxisValue(Axis axis)
		{
			// Value keeps its default of zero when this overload is used.
			_axis=axis;
		}

		/// <summary>
		/// Gets/sets the axis object.
		/// </summary>
		public Axis Axis
		{
			get{return _axis;}
			set{_axis=value;}
		}

		/// <summary>
		/// Gets/sets the associated axis value.
		/// </summary>
		public double Value
		{
			get{return _value;}
			set{_value=value;}
		}
	}
}
