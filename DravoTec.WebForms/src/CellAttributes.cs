using System;
using System.Drawing;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	/// <summary>
	/// CellAttributes is used for specifying the visual attributes of a cell.
	/// </summary>
	public class CellAttributes : MarshalByRefObject, IRequiresAmbient, IPersistable
	{
		private IAmbient	ambient;
		private Color		backColor;
		private Color		textColor;
		private Color		borderColor;
		private FontStyle	fontStyle;
		private int			borderWidth;

		/// <summary>
		/// Minus one marks the font style as unset. Zero cannot serve, since it is
		/// FontStyle.Regular, a real choice.
		/// </summary>
		private const FontStyle UnsetFontStyle=(FontStyle)(-1);

		/// <summary>
		/// Instantiate a CellAttributes
		/// </summary>
		public CellAttributes()
		{
			fontStyle=UnsetFontStyle;
			// Minus one marks the border width as unset. It is also the serialization default.
			borderWidth=-1;
		}
		/// <summary>
		/// Instantiate a CellAttributes
		/// </summary>
		public CellAttributes(IAmbient ambient) : this()
		{
			this.ambient=ambient;
		}

		void IRequiresAmbient.SetAmbient(IAmbient A_0)
		{
			this.ambient=A_0;
		}

		void IPersistable.Serialize(bool A_0,IPersistBase A_1)
		{
			A_1.Serialize("BackColor",ref this.backColor);
			A_1.Serialize("TextColor",ref textColor);
			A_1.Serialize("BorderColor",ref this.borderColor);
			A_1.Serialize("BorderWidth",ref this.borderWidth,-1);
			// The font style is passed as an Enum rather than by ref, so the restored value comes
			// back through the return.
			this.fontStyle=(FontStyle)(object)A_1.Serialize("FontStyle",(Enum)this.fontStyle,(Enum)UnsetFontStyle);
		}

		/// <summary>
		/// Copies only the values the source has set, so unset ones keep this cell's own values:
		/// empty colours, a width of zero or below, and the unset font style are skipped. It
		/// returns false only for a null source; otherwise it returns true even if nothing was
		/// copied.
		/// </summary>
		internal bool TryCopyFrom(CellAttributes A_0)
		{
			if(A_0==null) return false;
			if(A_0.BackColor!=Color.Empty) this.backColor=A_0.BackColor;
			if(A_0.TextColor!=Color.Empty) textColor=A_0.TextColor;
			if(A_0.BorderColor!=Color.Empty) this.borderColor=A_0.BorderColor;
			if(A_0.BorderWidth>0) this.borderWidth=A_0.BorderWidth;
			if(A_0.FontStyle!=UnsetFontStyle) this.fontStyle=A_0.FontStyle;
			return true;
		}

		/// <summary>
		/// Background color of the cell.
		/// </summary>
		public Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				this.backColor=value;
				SomethingChanged();
			}
		}
		/// <summary>
		/// The color of the text in the cell.
		/// </summary>
		public Color TextColor
		{
			get
			{
				return this.textColor;
			}
			set
			{
				this.textColor=value;
				SomethingChanged();
			}
		}
		/// <summary>
		/// The color of the cell's border.
		/// </summary>
		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor=value;
				SomethingChanged();
			}
		}
		/// <summary>
		/// The styles of the text in the cell.
		/// </summary>
		public FontStyle FontStyle
		{
			get
			{
				return this.fontStyle;
			}
			set
			{
				this.fontStyle=value;
				SomethingChanged();
			}
		}
		/// <summary>
		/// The width of the cell's border.
		/// </summary>
		public int BorderWidth
		{
			get
			{
				return this.borderWidth;
			}
			set
			{
				this.borderWidth=value;
				SomethingChanged();
			}
		}

		private void SomethingChanged()
		{
			// With no ambient attached, a change only updates the field and nothing is repainted.
			if(this.ambient!=null) this.ambient.Repaint(RepaintFlags.AppearanceChanged);
		}
	}
}
