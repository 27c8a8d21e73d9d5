/*
 * Holds the settings of one chart series (gallery type, axes, pane, stacking, visibility, color
 * and marker options) on top of the attribute store inherited from PointAttributes. Reads go
 * through GetAttribute, and values not set on the series come from FallBackAttributes. The
 * gallery's resolved type objects are cached beside the Gallery attribute and cleared when that
 * attribute is removed. Attaching an ambient re-applies a stored gallery and turns axis references
 * saved as Point coordinates into live axis objects of the Chart. Most setters store the value and
 * then call Repaint with flags naming what must be redrawn.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using DravoTec.WebForms.Internal;
using System.Globalization;
using System.Security.Permissions;

#endregion

namespace DravoTec.WebForms
{
	/// <summary>
	/// Series
	/// Attributes which apply to a Series
	/// </summary>
	[TypeConverter( typeof( InstanceDescriptorConverter ) )]
	public class SeriesAttributes : PointAttributes, IRequiresIndex, IRequiresAmbient, ILabelItem, IDisposable, ILegendBoxItem, IPersistable
	{
		private ILabelTextOwner owner;
		private IGalleryType m_galleryType;
		private IGalleryTypeEx m_galleryTypeEx;
		private int m_galleryIndex;
		private int originalPos;

		#region IRequiresAmbient Members

		/// <summary>
		/// Runs when the series is attached to a chart and rebuilds state that a stored attribute
		/// alone cannot carry. A stored Gallery is applied again with its numeric value as the
		/// gallery index and null type objects, so ApplyGallery resolves the types through the
		/// global attributes.
		/// </summary>
		void IRequiresAmbient.SetAmbient( IAmbient A_0 )
		{
			SetAmbient( A_0 );
			object attribute = GetAttribute( AttributeCode.Gallery, false );
			if( attribute != null )
				ApplyGallery( (Gallery)attribute, (int)attribute, null, null );

			// The Chart is needed to look up axes for axis references stored as Point coordinates.
			Chart chart = A_0 as Chart;

			object axisY = GetAttribute( AttributeCode.AxisY, false );
			if( axisY != null && axisY is Point )
			{
				// For the Y axis, X is the pane index and Y is the axis index within that pane.
				Point location = (Point)axisY;
				SetAttribute( AttributeCode.AxisY, chart.Panes[location.X].Axes[location.Y] );
			}

			object axisX = GetAttribute( AttributeCode.AxisX, false );
			if( axisX != null && axisX is Point )
			{
				// The X axis lives in the chart-wide AxesX list, so only the Y coordinate is used.
				Point location = (Point)axisX;
				SetAttribute( AttributeCode.AxisX, chart.AxesX[location.Y] );
			}
		}

		#endregion

		#region IRequiresIndex Members
		/// <summary>
		/// Each value is assigned only while it is still -1, so the first index given is kept and
		/// later calls leave it unchanged.
		/// </summary>
		void IRequiresIndex.SetIndex( int A_0 )
		{
			if( Series == -1 )
				Series = A_0;
			if( this.originalPos == -1 )
				this.originalPos = A_0;
		}

		#endregion

		#region ILabelItem Members
		void ILabelItem.SetOwner( ILabelTextOwner A_0 )
		{
			owner = A_0;
		}
		#endregion
		
		#region Default constructor
		/// <summary>
		/// -1 marks the gallery index and original position as not yet set, which lets SetIndex
		/// fill originalPos later.
		/// </summary>
		public SeriesAttributes()
		{
			m_galleryIndex = -1;
			originalPos = -1;
		}


		/// <summary>
		/// Both Series and originalPos start at the given index, so a later SetIndex call does not
		/// change them.
		/// </summary>
		protected internal SeriesAttributes( IAmbient ambient, int index )
			: base( ambient )
		{
			m_galleryIndex = -1;
			Series = index;
			originalPos = index;
		}
		#endregion

		#region Disposing
		/// <summary>
		/// Disposes this attributes object reliquishing all its system resources
		/// </summary>
		protected override void Dispose()
		{
			// The gallery type is disposed and the cache cleared before the base cleanup, which
			// sits in finally so it runs even if the gallery dispose throws.
			try
			{
				DrawingHelper.DisposeIfPossible( m_galleryType );
				m_galleryType = null;
				m_galleryTypeEx = null;
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// IDisposable implementation
		/// </summary>
		void System.IDisposable.Dispose()
		{
			Dispose();
		}
		#endregion

		#region Serializing
		void IPersistable.Serialize( bool save, IPersistBase persistBase )
		{
			//restores the OriginalPosition specified by the caller at deserialize time
			persistBase.Serialize( "OriginalPosition" , ref originalPos , Series );
			
			// The save flag is passed on, so the same call either writes or reads the attribute
			// store.
			SerializeAttributes( save , persistBase );
		}

		#endregion

		#region Properties

		#region Internal properties
		/// <summary>
		/// Returns the locally applied gallery type if one was set, otherwise the inherited one.
		/// </summary>
		internal IGalleryType GalleryType
		{
			get
			{
				if( m_galleryType != null )
					return m_galleryType;
				else
					return FallBackAttributes.galleryType;
			}
		}
		/// <summary>
		/// Tests m_galleryType rather than m_galleryTypeEx, so this value always comes from the
		/// same source as GalleryType and GalleryIndex.
		/// </summary>
		internal IGalleryTypeEx GalleryTypeEx
		{
			get
			{
				if( m_galleryType != null )
					return m_galleryTypeEx;
				else
					return FallBackAttributes.galleryTypeEx;
			}
		}

		/// <summary>
		/// Properties of the effective gallery type at the effective gallery index.
		/// </summary>
		internal GalleryProp TypeProp
		{
			get
			{
				return GalleryType.GetProperties( GalleryIndex );
			}
		}

		internal int RequiredSeries
		{
			get
			{
				return GalleryType.GetNumSeries( GalleryIndex );
			}
		}

		/// <summary>
		/// Uses the gallery's NumSeriesPaint value when it is an int, otherwise the number of
		/// series the gallery requires.
		/// </summary>
		internal int PaintSeriesCount()
		{
			object o = GalleryType.GetAttr( GalleryIndex, GalleryAttribute.NumSeriesPaint, null, null );
			if( o is int )
				return (int)o;
			return RequiredSeries;
		}

		internal int GalleryIndex
		{
			get
			{
				if( m_galleryType != null )
					return m_galleryIndex;
				else
					return FallBackAttributes.galleryIndex;
			}
		}

		/// <summary>
		/// When no type object is passed in, it is resolved from the gallery through the global
		/// attributes. The cache is updated only if SetAttribute reports success, so a rejected
		/// change leaves the earlier type objects in place.
		/// </summary>
		internal void ApplyGallery( Gallery gallery , int galleryIndex , IGalleryType galleryType , IGalleryTypeEx galleryTypeEx )
		{
			if( galleryType == null )
			{
				GlobalAttributes globalAttributes = (GlobalAttributes)FallBackAttributes.source;
				globalAttributes.ResolveGalleryType( gallery , out galleryType , out galleryTypeEx );
			}

			if( SetAttribute( AttributeCode.Gallery, gallery ) )
			{
				m_galleryTypeEx = galleryTypeEx;
				m_galleryType = galleryType;
				m_galleryIndex = galleryIndex;
			}
		}

		internal bool ValidateGallery
		{
			get
			{
				// True only in design mode when the container asks for series galleries to be
				// checked.
				return Ambient.DesignMode && ( Ambient as IContainerX ).ValidateSeriesGallery;
			}
		}
		#endregion

		#region Attribute handling
		protected internal override bool SetAttribute( AttributeCode attributeCode, object attributeValue )
		{
			// Text changes are passed to the owner with this series' index before they are stored;
			// the value is cast to string.
			if( attributeCode == AttributeCode.Text && owner != null )
				owner.a( Series, (string)attributeValue );

			return base.SetAttribute( attributeCode, attributeValue );
		}

		protected internal override bool RemoveAttribute( AttributeCode attributeCode )
		{
			// Removing Text sends an empty string to the owner. Removing Gallery clears the cache
			// and resets the index to -1, so the gallery properties fall back to the inherited
			// values.
			if( attributeCode == AttributeCode.Text && owner != null )
				owner.a( Series, string.Empty );
			else if( attributeCode == AttributeCode.Gallery )
			{
				m_galleryTypeEx = null;
				m_galleryType = null;
				m_galleryIndex = -1;
			}

			return base.RemoveAttribute( attributeCode );
		}

		/// <exclude/>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override bool Apply( AttributesBase attributes )
		{
			// The target's gallery is saved first. If base.Apply changes it, the resolved type
			// objects, properties and index of this series are copied over so the target's cache
			// matches its new gallery.
			Gallery previousGallery = attributes.gallery;
			bool applied = base.Apply( attributes );
			if( applied && previousGallery != attributes.gallery )
			{
				attributes.galleryTypeEx = GalleryTypeEx;
				attributes.galleryType = GalleryType;
				attributes.typeProp = TypeProp;
				attributes.galleryIndex = GalleryIndex;
			}
			return applied;
		}

		/// <summary>
		/// Returns the text that identifies this series.
		/// </summary>
		public override string ToString()
		{
			// -1 means the series has no index yet.
			if( Series == -1 )
				return "New Series";

			string text = Text;
			if( !string.IsNullOrEmpty( text ) )
				return text;

			CultureInfo culture;
			string mask;
			if( Ambient != null )
			{
				culture = Ambient.Culture;
				mask = Ambient.GetStringFromTable( "LegMask.Series" );
			}
			else
			{
				culture = null;
				mask = "Series #{0}";
			}
			// Numbering is 1-based: with no ambient and originalPos 2, the result is "Series #3".
			// With an ambient, the mask comes from its string table and its culture is used.
			return string.Format( culture, mask, originalPos + 1 );
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets/Sets the gallery
		/// </summary>
		/// <value>A <see cref="Gallery"/> enumerated object.</value>
		/// <returns>A <see cref="Gallery"/> enumerated object.</returns>
		[NotifyParentProperty( true )]
		public Gallery Gallery
		{
			get
			{
				return (Gallery)GetAttribute( AttributeCode.Gallery, true );
			}
			set
			{
				// With an ambient, the change goes through the global attributes, which receive
				// this series and the ValidateGallery flag. Without one, the value is simply
				// stored.
				if( Ambient != null )
				{
					GlobalAttributes globalAttributes = (GlobalAttributes)FallBackAttributes.source;
					globalAttributes.UpdateSeriesForGallery( this , value , ValidateGallery );
				}
				else
					SetAttribute( AttributeCode.Gallery, value );
			}
		}

		/// <summary>
		/// Gets/Sets the horizontal axis
		/// </summary>
		/// <value>A <see cref="AxisX"/> object.</value>
		/// <returns>A <see cref="AxisX"/> object.</returns>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public AxisX AxisX
		{
			get { return (AxisX)GetAttribute( AttributeCode.AxisX, true ); }
			set { SetAttribute( AttributeCode.AxisX, value ); Repaint( RepaintFlags.SeriesAttributes | RepaintFlags.Axis ); }
		}

		/// <summary>
		/// Gets/Sets the vertical axis
		/// </summary>
		/// <value>A <see cref="AxisY"/> object.</value>
		/// <returns>A <see cref="AxisY"/> object.</returns>
		[TypeConverter( typeof( AxisSelectionConverter ) )]
		[NotifyParentProperty( true )]
		public AxisY AxisY
		{
			get { return (AxisY)GetAttribute( AttributeCode.AxisY, true ); }
			set { SetAttribute( AttributeCode.AxisY, value ); Repaint( RepaintFlags.SeriesAttributes | RepaintFlags.Axis | RepaintFlags.Pane ); }
		}

		/// <summary>
		/// Indicates the chart pane where this series will be painted
		/// </summary>
		/// <value>A <see cref="Pane"/> object.</value>
		[TypeConverter( typeof( PanesSelectionConverter ) )]
		[NotifyParentProperty( true )]
		public Pane Pane
		{
			get
			{
				// Comes from the effective Y axis, which may be inherited.
				AxisY y = (AxisY)GetAttribute( AttributeCode.AxisY, true );
				return y.Pane;
			}
			set
			{
				// Null removes the series' own Y axis, so it uses the inherited axis and that
				// axis's pane.
				if( value == null )
				{
					RemoveAttribute( AttributeCode.AxisY );
					Repaint( RepaintFlags.SeriesAttributes | RepaintFlags.Axis | RepaintFlags.Pane );
					return;
				}

				AxisY y = (AxisY)GetAttribute( AttributeCode.AxisY, false );
				// The axis is switched only when there is no local axis or it is on another pane.
				// Assigning the current pane again keeps a secondary axis, and a new pane gets its
				// first axis.
				if( y == null || y.Pane != value )
				{
					y = value.Axes[0];
					SetAttribute( AttributeCode.AxisY, y );
					Repaint( RepaintFlags.SeriesAttributes | RepaintFlags.Axis | RepaintFlags.Pane );
				}
			}
		}

		/// <summary>
		/// Gets/Sets whether the series must be stacked
		/// </summary>
		/// <value>true if the series is stacked; otherwise false.</value>
		[NotifyParentProperty( true )]
		public bool Stacked
		{
			// Only Stacked.No reads as false; any other stacking mode reads as true. The setter
			// can store only Normal or No.
			get { return ( (DravoTec.WebForms.Stacked)GetAttribute( AttributeCode.Stacked, true ) ) != DravoTec.WebForms.Stacked.No; }
			set { SetAttribute( AttributeCode.Stacked, value ? DravoTec.WebForms.Stacked.Normal : DravoTec.WebForms.Stacked.No ); Repaint( RepaintFlags.BuildSeries | RepaintFlags.SeriesAttributes | RepaintFlags.Axis ); }
		}

		/// <summary>
		/// Gets/Sets the marker step
		/// </summary>
		/// <value>A Int16 number indicating the step.</value>
		[NotifyParentProperty( true )]
		public short MarkerStep
		{
			get
			{
				return (short)GetAttribute( AttributeCode.MarkerStep , true );
			}
			set
			{
				SetAttribute( AttributeCode.MarkerStep, value );
				Repaint( RepaintFlags.SeriesAttributes );
			}
		}
		#endregion

		#endregion

		#region Public members
		/// <summary>Gets/Sets the visibility of the series.
		/// </summary>
		[DefaultValue( true )]
		[NotifyParentProperty( true )]
		public bool Visible
		{
			get
			{
				bool visible = (bool)GetAttribute( AttributeCode.Visible , true );
				Pane pane = Pane;
				// A series counts as visible only if its own flag is set and its pane, when there
				// is one, is visible too.
				return visible && ( pane == null ? true : pane.Visible );
			}
			set
			{
				SetAttribute( AttributeCode.Visible, value );
				Repaint( RepaintFlags.PointColors | RepaintFlags.Pane | RepaintFlags.Legend | RepaintFlags.SeriesAttributes | RepaintFlags.Axis );
			}
		}

		/// <summary>
		/// Gets/Sets the base color of a series.
		/// </summary>
		/// <value>A <see cref="Color"/> structure.</value>
		[NotifyParentProperty( true )]
		public override Color Color
		{
			get
			{
				return (Color)GetAttribute( AttributeCode.Color, true );
			}
			set
			{
				// An empty color is stored as null instead of Color.Empty.
				SetAttribute( AttributeCode.Color, value.IsEmpty ? null : (object)value );
				Repaint( RepaintFlags.PointColors | RepaintFlags.SeriesAttributes );
			}
		}

		/// <summary>
		/// Gets/Sets the font used to draw marker labels.
		/// </summary>
		/// <value>A <see cref="Font"/> object.</value>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public Font MarkerFont
		{
			get { return (Font)GetAttribute( AttributeCode.MarkerFont, true ); }
			set { SetAttribute( AttributeCode.MarkerFont, value ); Repaint( RepaintFlags.SeriesAttributes ); }
		}

		/// <summary>
		/// Brings this Series to the front.
		/// </summary>
		public void BringToFront()
		{
			// Reordering works only while the owner is a SeriesAttributesCollection, where index 0
			// is the front.
			SeriesAttributesCollection col = owner as SeriesAttributesCollection;
			if( col == null )
				throw new InvalidOperationException( Chart.GetResourceString( "ErrInvalidSeries" ) );

			col.Remove( this );
			col.Insert( 0, this );
		}

		/// <summary>
		/// Sends this Series to the back.
		/// </summary>
		public void SendToBack()
		{
			SeriesAttributesCollection col = owner as SeriesAttributesCollection;
			if( col == null )
				throw new InvalidOperationException( Chart.GetResourceString( "ErrInvalidSeries" ) );

			// Removing the series and adding it again places it last, at the back.
			col.Remove( this );
			col.Add( this );
		}

		/// <summary>
		/// Retrieves/Sets the initial position of this elemet in the SeriesAttributesCollection collection
		/// before any sorting or rearranging of elements took place.
		/// </summary>
		/// <value>The 0 based position</value>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public int OriginalPosition
		{
			get
			{
				return originalPos;
			}
			set
			{
				originalPos = value;
				// Data is repainted because the position affects ordering and default names such
				// as ToString.
				Repaint( RepaintFlags.Data );
			}
		}

		/// <summary>
		/// This method draws a marker (symbol) of a series at a particular point.
		/// </summary>
		public void DrawMarker( Graphics g, Point pt, int item, int radius, bool drawLine )
		{
			// Creates a painter for one use on the caller's Graphics and selects this series. An
			// item of -1 skips point selection and uses series-level attributes.
			Chart chartCtl = Ambient as Chart;
			MarkerPainter r = new MarkerPainter( chartCtl , false, true );
			r.m_gx = new GraphicsEx(g);
			r.InitializeScale( false );
			r.m_currentSeries = Series;
			r.SelectSeries( r.m_currentSeries );

			if( item != -1 )
			{
				r.m_currentPoint = item;
				r.SelectPoint( r.m_currentSeries, item, true);
			}
			// The radius replaces the marker size before GDI objects are created and the marker is
			// drawn.
			r.m_attributesThis.markerSize = (short)radius;
			r.CreateGDIObjects( false );

			r.DrawMarkerAt( pt.X , pt.Y , radius , 0 , drawLine );

			// Cleanup 
			r.ReleaseResources();
		}
		#endregion
		#region ShouldSerialize and Reset methods
		/// <exclude/>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeStacked()
		{
			// These three are written only when set on the series itself, not when inherited.
			return ( GetAttribute( AttributeCode.Stacked, false ) != null );
		}
		/// <exclude/>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public virtual bool ShouldSerializeGallery()
		{
			return ( GetAttribute( AttributeCode.Gallery, false ) != null );
		}
		/// <exclude/>
        [EditorBrowsable( EditorBrowsableState.Never )]
		public virtual bool ShouldSerializeMarkerStep()
		{
			return ( GetAttribute( AttributeCode.MarkerStep, false ) != null );
		}
	
		/// <exclude/>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public virtual bool ShouldSerializeAxisY()
        {
			// The first axis and the first pane (index 0) are the defaults and are not written.
			return this.AxisY.Index != 0;
		}
		/// <exclude/>
        [EditorBrowsable( EditorBrowsableState.Never )]
		public virtual bool ShouldSerializePane()
		{
			return this.Pane.Index != 0;
		}
		#endregion
	}
}
