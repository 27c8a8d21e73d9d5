/*
 * Defines two event argument types for command items. MeasureItemCmdEventArgs passes graphics,
 * font and indexes to a handler and collects the item size the handler writes back.
 * RenderItemCmdEventArgs is a plain settable holder for an item's inner HTML, indexes and image
 * name.
 */
using System;
using System.Drawing;

namespace DravoTec.WebForms.Internal
	{
	public sealed class MeasureItemCmdEventArgs : EventArgs
		{
		private Graphics graphics;
		private int nIndex;
		/// <summary>
		/// Width and height start at zero and stay zero unless a handler sets them, so a reader
		/// sees 0 for an item that was not measured.
		/// </summary>
		private int itemWidth;
		private int itemHeight;
		/// <summary>
		/// The font field is internal rather than private, so code in this assembly can read or
		/// replace it directly, while handlers only get the read-only Font property.
		/// </summary>
		internal Font font;
		private int nSubIndex;

		public MeasureItemCmdEventArgs (Graphics g, Font font, int nIndex, int nSubIndex)
			{
			this.graphics = g;
			this.nIndex = nIndex;
			this.font = font;
			this.nSubIndex = nSubIndex;
			}

		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="MeasureItemCmdEventArgs_Graphics"]/*'/>
		public Graphics Graphics { get { return graphics; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="MeasureItemCmdEventArgs_Index"]/*'/>
		public int Index { get { return nIndex; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="MeasureItemCmdEventArgs_ItemWidth"]/*'/>
		public int ItemWidth { get { return itemWidth; } set { itemWidth = value; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="MeasureItemCmdEventArgs_ItemHeight"]/*'/>
		public int ItemHeight { get { return itemHeight; } set { itemHeight = value; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="MeasureItemCmdEventArgs_Font"]/*'/>
		public Font Font { get { return font; } }
		/// <include file='Doc/Ch/GroupsEvents.xml' path='Events/Event[@name="MeasureItemCmdEventArgs_SubIndex"]/*'/>
		public int SubIndex { get { return nSubIndex; } }
		}

	public sealed class RenderItemCmdEventArgs: EventArgs
		{
		#region Fields
		private string m_cInnerHtml;
		private int m_nIndex;
		private int m_nSubIndex;
		private string m_imageName ;
		#endregion
		#region Constructors
		public RenderItemCmdEventArgs ()
			{
			}
		#endregion
		#region Properties
		public string InnerHtml { get { return m_cInnerHtml; } set { m_cInnerHtml = value; } }
		public int Index { get { return m_nIndex; } set { m_nIndex = value; } }
		public int SubIndex { get { return m_nSubIndex; } set { m_nSubIndex = value; } }
		public string ImageName{ get { return m_imageName; } set { m_imageName = value; } }

		#endregion
		}
	}
