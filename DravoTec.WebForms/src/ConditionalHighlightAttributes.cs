using System.ComponentModel;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;

namespace DravoTec.WebForms
{
	/// <summary>
	/// An object encapsulating attributes required for conditional highlighting.
	/// </summary>
	public sealed class ConditionalHighlightAttributes : IPersistable
	{
		/// <summary>
		/// Series and point both start at -3, which is also the default used when persisting, so
		/// untouched values are not written out.
		/// </summary>
		public ConditionalHighlightAttributes()
		{
			m_index = m_point = -3;
			m_condition = HighlightCondition.GreaterThan;
		}

		#region IPersistable Members

		void IPersistable.Serialize(bool loading, IPersistBase storage)
		{
			storage.Serialize("Series", ref m_index, -3);
			storage.Serialize("Point", ref m_point, -3);
			// Condition persists with None as its default, while the constructor sets GreaterThan.
			// A stored value is therefore needed to keep None, and a missing entry does not bring
			// back the constructor's GreaterThan.
			m_condition = (HighlightCondition)storage.Serialize("Condition", m_condition, HighlightCondition.None);
		}

		#endregion
		
		#region private fields
		private int m_index;
		private int m_point;
		private HighlightCondition m_condition;
		#endregion

		#region public properties
		/// <summary>
		/// Gets/sets the series index.
		/// </summary>
		/// <seealso cref="Condition"/>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Series { get { return m_index; } set { m_index = value; } }


		/// <summary>
		/// Gets/sets the point index.
		/// </summary>
		/// <seealso cref="Condition"/>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Point { get { return m_point; } set { m_point = value; } }


		/// <summary>
		/// Gets/sets the condition that must be satisfied in order to invoke the <c>Highlight</c> event.
		/// </summary>
		/// <remarks>
		/// If <c>HighlightCondition.Click</c> is specified then the <c>Highlight</c> event will be raised when any object
		/// that has a <c>Highlight</c> event handler attached is clicked.<para/>
		/// If <c>HighlightCondition.GreaterThan</c> is specified then the <c>Highlight</c> event will be raised when the
		/// value is greater than that specified by the <c>Value</c> property.<para/>
		/// If <c>HighlightCondition.LessThan</c> is specified then the <c>Highlight</c> event will be raised when the
		/// value is less than that specified by the <c>Value</c> property.<para/>
		/// By default <c>HighlightCondition.GreaterThan</c> will be applied.
		/// </remarks>
		[Browsable(false)]
		public HighlightCondition Condition { get { return m_condition; } set { m_condition = value; } }
		#endregion
	}
}
