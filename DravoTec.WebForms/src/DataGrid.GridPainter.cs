/*
 * Paints the cells of a DataGrid one at a time. The constructor captures the owner's font, padding
 * scaled to the device and, when highlighting is on, a HighlightResources set. a() then sets the
 * highlight kind and the DrawText objects for the cells that follow, and PaintItem draws each
 * cell's text and optional marker. Because GridPainter is a struct whose methods change its own
 * fields, the current font, text color and DrawText objects live in whichever copy is called. a()
 * has to run before any PaintItem call with text, and Release disposes the owned resources at the
 * end.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;
using DravoTec.WebForms.Internal.Highlight;
namespace DravoTec.WebForms
{
public sealed partial class DataGrid : DockableBar, IRequiresAmbient, IPersistable,DravoTec.WebForms.Internal.IUIObject, DravoTec.WebForms.Internal.IScrollBarContainer {
	private struct GridPainter {
		private MarkerPainter painter;
		private IGraphicsEx graphics;
		private Font font;
		private Font defaultFont;
		private Color textColor;
		private DataGrid owner;
		internal bool monochrome;
		private int verticalPadding;
		private int horizontalPadding;
		private HighlightResources highlight;
		private SeriesPointInfo pointInfo;
		private DrawText labelText;
		private DrawText valueText;
		private HighlightType highlightType;

		public GridPainter(DataGrid owner,MarkerPainter painter,IGraphicsEx graphics)
		{
			this.painter=painter;
			this.graphics=graphics;
			this.font=owner.Font;
			this.defaultFont=this.font;
			this.textColor=Color.Empty;
			this.owner=owner;
			this.monochrome=painter.IsStyle(ChartStyles.Monochrome);
			// Cell padding is 2 logical units vertically and 1 horizontally, converted to physical
			// units through the painter's scale info.
			this.verticalPadding=painter.m_scaleInfo.LogicalToPhysical(2);
			this.horizontalPadding=painter.m_scaleInfo.LogicalToPhysical(1);
			// Highlight resources are built only when the manager's mode includes the On flag;
			// otherwise highlight stays null and PaintItem skips the highlight lookup.
			HighlightModes mode=HighlightModes.None;
			if(owner.highlightAttributes!=null && owner.highlightAttributes.HighlightManager!=null) {
				mode=owner.highlightAttributes.HighlightManager.Mode;
			}
			this.highlight=null;
			if ((mode&HighlightModes.On)!=HighlightModes.None) {
				this.highlight=new HighlightResources(owner.highlightAttributes.HighlightManager);
				this.highlight.Font=this.font;
				owner.highlightAttributes.ApplyStyle(this.highlight);
			}
			this.pointInfo=new SeriesPointInfo();
			this.pointInfo.ForcePoint=true;
			this.labelText=null;
			this.valueText=null;
			this.highlightType=HighlightType.SeriesPoint;
		}

		/// <summary>
		/// Returns the cell's highlight state. A highlighted cell takes the highlight style; any
		/// other cell may take the owner's cell style. Any style change is undone at the end, so
		/// the next cell starts from the default font and an empty color.
		/// </summary>
		internal HighlightState PaintItem(bool drawMarker,int series,int point,int row,int column,ref Rectangle bounds,string text,ref PointLayout layout,bool isValue,bool markerOption)
		{
			bool styled=false;
			bool dimmed=false;
			Rectangle savedBounds=new Rectangle();
			HighlightState state=HighlightState.Normal;
			if(this.highlight!=null) {
				this.pointInfo.Series=series;
				this.pointInfo.Point=point;
				state=highlight.Manager.GetState(this.highlightType,this.pointInfo);
				if(state==HighlightState.Highlighted) {
					styled=true;
					DataGrid.ApplyHighlightStyle(this.graphics,bounds,ref this.font,ref this.textColor,this.highlight);
				}
				else if(state==HighlightState.Dimmed && this.highlight.IsActive) {
					styled=true;
					dimmed=true;
				}
			}
			if (state!=HighlightState.Highlighted) {
				styled|=this.owner.ApplyCellStyle(this.graphics,row,column,bounds,ref this.font,ref this.textColor);
			}
			if (text!=null) {
				switch(this.highlightType) {
				case HighlightType.Series: this.painter.SelectSeriesUIObject(series); break;
				case HighlightType.Point: this.painter.SelectPointUIObject(point); break;
				}
				savedBounds=bounds;
				// Text goes inside the padded area. With drawMarker, the left edge moves right by
				// offset minus one and the width shrinks by offset: an offset of 10 on X 0 gives X
				// 9 and a width 10 narrower.
				bounds.Inflate(-this.horizontalPadding,-this.verticalPadding);
				if (drawMarker) {
					bounds.X+=layout.offset-1;
					bounds.Width-=layout.offset;
				}
				if (isValue) {
					if (dimmed) {
						this.textColor=this.painter.DimmedColor(this.valueText.Color);
					}
					this.valueText.DrawString(this.graphics,this.font,text,ref bounds,this.textColor);
				}
				else {
					if (dimmed) {
						this.textColor=this.painter.DimmedColor(this.labelText.Color);
					}
					this.labelText.DrawString(this.graphics,this.font,text,ref bounds,this.textColor);
				}
				// The marker is drawn against the unpadded rectangle, and the caller gets bounds
				// back without the padding and marker shifts.
				bounds=savedBounds;
				if (drawMarker) {
					// An offset of zero means no room was reserved, so no marker is drawn.
					if (layout.offset!=0) {
						this.owner.DrawMarker(this.painter,bounds,this.horizontalPadding,markerOption);
					}
					this.painter.m_gx.CurrentObject=null;
				}
			}
			if (styled) {
				this.textColor=Color.Empty;
				this.font=this.defaultFont;
			}
			return state;
		}
		/// <summary>
		/// Sets the cells that follow up: what they highlight as, and their text, drawn in
		/// textColor and, on alternate rows, in alternateColor when one is given. Monochrome
		/// grids draw all text black.
		/// </summary>
		internal void a(HighlightType type,Color textColor,Color alternateColor,StringAlignment alignment)
		{
			// The previous DrawText objects are disposed before new ones replace them.
			this.ReleaseBrushes();
			this.highlightType=type;
			if (this.monochrome) {
				textColor=Color.Black;
				if (!alternateColor.IsEmpty)
					alternateColor=Color.Black;
			}
			this.labelText=new DrawText(textColor,alignment,StringAlignment.Center,DrawTextStyles.SingleLine);
			// With no alternateColor, both fields refer to one DrawText object, so value cells
			// draw like label cells.
			this.valueText=alternateColor.IsEmpty ? this.labelText : new DrawText(alternateColor,alignment,StringAlignment.Center,DrawTextStyles.SingleLine);
		}
		private void ReleaseBrushes()
		{
			if (this.labelText!=null) {
				this.labelText.Dispose();
				this.labelText=null;
			}
			if (this.valueText!=null) {
				if (this.valueText!=this.labelText) {
					this.valueText.Dispose();
				}
				this.valueText=null;
			}
		}
		/// <summary>
		/// Disposes the highlight resources, if any were built, and then the DrawText objects; call
		/// once when painting is done.
		/// </summary>
		public void Release()
		{
			if (this.highlight!=null) {
				this.highlight.Dispose();
			}
			this.ReleaseBrushes();
		}
	}
}
}
