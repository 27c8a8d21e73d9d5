using System.ComponentModel;

using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// The point label settings of a point or series, kept among the attributes of its owner;
	/// unset values fall back to the owner's defaults.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PointLabelAttributes
	{
		private readonly PointAttributes owner;

		internal PointLabelAttributes(PointAttributes owner)
		{
			this.owner = owner;
		}

		[NotifyParentProperty(true), EldevexDescription("PointLabelAttributes.Visible")]
		public bool Visible
		{
			get { return (bool)owner.GetAttribute(AttributeCode.PointLabels_Visible, true); }
			set { owner.SetAttribute(AttributeCode.PointLabels_Visible, value); }
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
