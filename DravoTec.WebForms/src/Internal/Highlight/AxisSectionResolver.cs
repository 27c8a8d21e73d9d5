using System;

namespace DravoTec.WebForms.Internal.Highlight
{
	/// <summary>
	/// <see cref="IHighlightResolver"/> implementation for axis sections.
	/// </summary>
	public class AxisSectionResolver : AxisValueResolver
	{
		double _from, _to;
		AxisSection _section;

		/// <summary>
		/// Determines whether the specified object equals the current resolver.
		/// </summary>
		/// <returns>True if both resolvers refer to the same section.</returns>
		public override bool Equals(object obj)
		{
			AxisSectionResolver a=(obj as AxisSectionResolver);
			return (a!=null && a._section==_section);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current Object</returns>
		public override int GetHashCode()
		{
			return _section.GetHashCode ();
		}

		/// <summary>
		/// Creates a new <see cref="AxisSectionResolver"/> instance.
		/// </summary>
		/// <param name="chart"></param>
		/// <param name="axis"></param>
		/// <param name="section"></param>
		public AxisSectionResolver(Chart chart, Axis axis, AxisSection section) : base(chart, axis, 0, HighlightCondition.GreaterThan, false)
		{
			_from=section.From;
			_to=section.To;
			_section=section;
		}

		/// <summary>
		/// Gets the state of a specific value in the current <see cref="Axis"/>.
		/// </summary>
		/// <param name="value">The value</param>
		/// <returns>Result state</returns>
		protected override HighlightState CheckDataValue(double value)
		{
			// Both bounds are inclusive; with shift pressed the test is inverted, so values
			// outside the section highlight instead.
			bool b=((value>=_from) && (value<=_to)) ^ shiftPressed;
			return b ? HighlightState.Highlighted : HighlightState.Dimmed;
		}

		/// <summary>
		/// Gets the state of an item in relation to the highlighted section.
		/// </summary>
		/// <param name="itemType">The type of this item</param>
		/// <param name="item">The item itself</param>
		/// <returns>The item's state relative to the highlighted section.</returns>
		public override HighlightState GetState(HighlightType itemType, object item)
		{
			switch(itemType)
			{
				case HighlightType.Axis:
					// Every axis dims while a section is highlighted, including the section's own
					// axis.
					return HighlightState.Dimmed;
				
				case HighlightType.AxisSectionText:
				case HighlightType.AxisSection:
					AxisSectionTest avt=(AxisSectionTest)item;
					// Sections and their texts compare by reference to the highlighted section;
					// all other sections dim.
					return (avt.Section==_section) ? HighlightState.Highlighted : HighlightState.Dimmed;
				
				default:
					return base.GetState(itemType, item);
			}
		}
	}

	/// <summary>
	/// Used with highlightable axis sections.
	/// </summary>
	public sealed class AxisSectionTest
	{
		private Axis _axis;
		private AxisSection _section;
		
		// methods:

		/// <summary>
		/// Creates a new <see cref="AxisSectionTest"/> object.
		/// </summary>
		/// <param name="axis"></param>
		/// <param name="section"></param>
		public AxisSectionTest(Axis axis, AxisSection section)
		{
			_axis=axis;
			_section=section;
		}

		/// <summary>
		/// Returns the current section.
		/// </summary>
		public AxisSection Section
		{
			get{return _section;}
		}

		/// <summary>
		/// Returns the current axis.
		/// </summary>
		public Axis Axis
		{
			get{return _axis;}
		}
	}
}
