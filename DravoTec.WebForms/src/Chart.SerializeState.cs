/*
 * Saves and restores the chart's state through an IPersistBase stream, and answers the adornment
 * host callbacks that draw titles and backgrounds. SerializeState does the main work. It checks
 * the header and version, then reads or writes each section only when its FileContents bit is set.
 * On data-binding passes it skips the header, license, string table and data sections. It detaches
 * global attributes and raises frame.IgnoreLayout before any section and undoes both at the end.
 * After a load it runs OnDeserialization, which reconnects every child object to the chart,
 * reapplies data compaction and conditional attributes, and repaints.
 */
using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DravoTec.WebForms.Adornments;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms
{
	public partial class Chart : DataBoundControl, System.Runtime.Serialization.IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IPersonalizable, IStateManager, IPostBackEventHandler, ICallbackEventHandler, IServerControl, IMapHost
{
		/// <summary>
		/// Only the Border element is handled, and every other element is ignored. For Border, info
		/// must be either a Color, which sets the ambient back color directly, or an ElementColor,
		/// which is assigned as the ambient's element.
		/// </summary>
		void IAdornmentHost.SetElementInfo( AdornmentElement e, object info )
		{
			switch ( e )
			{
				case AdornmentElement.Border:
					if ( info is System.Drawing.Color )
					{
						backColorAmbient.Set( (System.Drawing.Color)info );
					}
					else
					{
						backColorAmbient.Element = (ElementColor)info;
					}
					break;
			}
		}

		/// <summary>
		/// Looks up the title for this element; elements with no matching title return before
		/// anything is changed.
		/// </summary>
		void IAdornmentHost.DrawElement( IGraphicsEx graph, AdornmentElement e, ref System.Drawing.Rectangle bounds )
		{
			Title t = this.FindTitle( e );

			if ( t == null )
				return ;

			// With a graphics object the title is painted into bounds and marked ClipRect. With a
			// null graph it is only marked WasValidated. In both cases it is then queued on the
			// frame.
			if ( graph != null )
			{
				MarkerPainter render = new MarkerPainter( graph );
				t.Draw( render, null, ref bounds, true, HighlightState.Normal );
				t.Flags |= TitleFlags.ClipRect;
			}
			else
			{
				t.Flags |= TitleFlags.WasValidated;
			}
			frame.AddObjectToShow( t );
		}

		void IAdornmentHost.PaintBackground( ref PaintInfo pi, ref System.Drawing.Rectangle rect, DockBorder oldBorder )
		{
			if ( frame != null )
			{
				DrawingHelper.PaintAdornmentInfo( ref pi, ref rect, frame.Background, this.BackColor );
			}
		}

		IFrameAmbient IAdornmentHost.FrameAmbient
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Only BackObjectLeft maps to a title: the last left-docked title that FindLastTitle finds
		/// for the TitleAll mask. Any other element, or a null title collection, gives null.
		/// </summary>
		private Title FindTitle( AdornmentElement e )
		{
			DockArea area = DockArea.Left;
			if ( titles == null )
				return null;
			if ( e != AdornmentElement.BackObjectLeft )
				return null;
			return titles.FindLastTitle( area, TitleFlags.TitleAll );
		}

		void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization( Object sender )
		{
			// Global attributes are attached to the chart first so that ComputeHorizontal can set
			// the renderer's orientation from them.
			globalAttributes.AttachChart( this );
			renderer.m_bHorizontal = globalAttributes.ComputeHorizontal();
			((IAmbient)this).ReloadLegendBox();

			// Makes this chart the ambient of each restored child object. Some of these, such as
			// pointAttributes, can be null after a load.
			AmbientUtils.SetAmbient( titles, this );
			AmbientUtils.SetAmbient( dataValues, this );
			AmbientUtils.SetAmbient( seriesAttributes, this );
			AmbientUtils.SetAmbient( pointAttributes, this );
			AmbientUtils.SetAmbient( printer, this );
			AmbientUtils.SetAmbient( conditionalAttributes, this );
			AmbientUtils.SetAmbient( panes, this );
			AmbientUtils.SetAmbient( axesX, this );
			AmbientUtils.SetAmbient( dataGrid, this );
			AmbientUtils.SetAmbient( legendBox, this );
			AmbientUtils.SetAmbient( toolBar, this );
			AmbientUtils.SetAmbient( menuBar, this );
			AmbientUtils.SetAmbient( plotAreaMargin, this );
			AmbientUtils.SetAmbient( view3D, this );

			AttachAdornment( adornment );
			AttachAdornment( frame.Border );
			AttachAdornment( frame.Background );

			if ( dataSourceSettings != null )
				dataSourceSettings.SetChart( this );

			if ( personalizeAttributes != null )
				personalizeAttributes.SetChart( this );

			this.AttachGlobalAttributes();

			// Reapplies the compaction recorded in the loaded data values. A factor of 0 means no
			// compaction.
			if ( dataValues.CompactedBy != 0d )
				dataValues.Compact( dataValues.CompactedBy );

			this.CreateImageSettings();

			if ( conditionalAttributes != null )
				conditionalAttributes.Recalculate();

			// The full repaint runs only after every object has been reconnected.
			this.ProcessRepaint( RepaintFlags.All );
		}

		private void AttachAdornment( IAdornment a )
		{
			if ( a != null )
				a.Host = (IAdornmentHost)this;
		}

		void Internal.IPersistable.Serialize( bool store, Internal.IPersistBase P )
		{
			SerializeState( store, P );
		}
		

		private void SerializeState( bool store, Internal.IPersistBase P )
		{
			// The highest format version this code reads. A store writes 9 as _Build, and a load
			// rejects a _Build above 9.
			const int M_PERSIST_COMPAT = 9;
			int fileVer = M_PERSIST_COMPAT;
			// Data-binding passes skip the header, license, string table and data sections, and
			// SerializeStyles uses its flag-by-flag path for them.
			bool IsDataBound = ( ( P.Flags & Internal.PersFlags.IsDataBinding ) != 0 );
			if(!P.Start( renderer, "BRATETO7", Internal.PersFlags.None )) 
			{
				throw new FormatException(this.ResolveMask("InvalidFileFormat"));
			}
			this.UpdateLicenseState( store );
			// IgnoreLayout is a counter that is decremented after all sections, so layout is held
			// off while members are replaced.
			frame.IgnoreLayout++;
			this.DetachGlobalAttributes();
			FileContents persFileContents=(FileContents)P.FileContents;
			if (!IsDataBound)
			{
				P.Serialize("_Build",ref fileVer,fileVer);
				if (fileVer>M_PERSIST_COMPAT)
					throw new FormatException(this.ResolveMask("InvalidFileVersion"));
				P.Serialize("CodePage",ref codePage,0 );
				persFileContents=(FileContents)P.Serialize(null,persFileContents,persFileContents);
				if (!store)
					P.FileContents=(int)persFileContents;
				if (store)
				{
					// On store, the 0xe0 bits are cleared and Persisted is set before
					// InternalFlags is written.
					stateFlags&=~(ChartStateFlags)0xe0;
					stateFlags|=ChartStateFlags.Persisted;
				}
				ChartStateFlags prevIntern=(ChartStateFlags)P.Serialize("InternalFlags",stateFlags,stateFlags);
				if (!store)
				{
					// On load, the stored 0xe0 bits are copied into P.Flags. stateFlags then takes
					// its low 16 bits from the file and bits 16 to 30 from its current value. For
					// example, a stored 0x00001234 with a current 0x00560000 gives 0x00561234.
					P.Flags|=(Internal.PersFlags)(((int)prevIntern) & 0xe0);
					stateFlags=prevIntern & (ChartStateFlags)0xffff | stateFlags & (ChartStateFlags)0x7fff0000;
				}
			}
			// On data-binding passes no _Build is read, so FileVersion stays 9.
			P.FileVersion=fileVer;
			if((persFileContents & FileContents.License)!=0 && !IsDataBound)
			{
				this.SerializeLicense( store, P );
			}
			if ((persFileContents & FileContents.General)!=0)
			{
				smoothFlags=(SmoothFlags)P.Serialize("Antialiasing",smoothFlags,SmoothFlags.Default);
				fileContents=(FileContents)P.Serialize("TemplateMask",fileContents,FileContents.Template);
				plotAreaMargin = (Margins) P.Serialize("Margins", plotAreaMargin, "Margins", ObjFlags.Store);
				view3D = (Attributes3D) P.Serialize("View3D", view3D, "Attributes3D", ObjFlags.None);
				axesStyle = (AxesStyle) P.Serialize("AxesStyle", axesStyle, AxesStyle.FlatFrame);

				this.SerializeStyles( store, P, IsDataBound);
				P.Serialize("ToolTipFormat",ref toolTipFormat);
				personalizeAttributes= (PersonalizeAttributes)P.Serialize("Personalize",personalizeAttributes,"PersonalizeAttributes", ObjFlags.None);
				if (!IsDataBound)
					this.SerializeStringTable( store, P );
				ambientCulture.Serialize("Culture", store, P);
				highlight=(HighlightAttributes)P.Serialize("Highlight",highlight,"HighlightAttributes", ObjFlags.ForceDynamic );
			}
			if ((persFileContents & FileContents.ColorsAndStyles)!=0)
			{
				backColorAmbient.Serialize("BackColor",P);
				plotAreaColorAmbient.Serialize("PlotAreaColor",P);
				foreColorAmbient.Serialize("ForeColor",P);
				P.Serialize("PageColor",ref pageColor);
				adornment=(IAdornment)P.Serialize("InsideBackObject",adornment,null, ObjFlags.DoNotInstantiate);
			}
			if ((persFileContents & FileContents.Fonts)!=0)
			{
				P.Serialize("Font",ref chartFont);
			}
			if ((persFileContents & FileContents.Data)!=0 && !IsDataBound)
			{
				dataValues=(DataValues)P.Serialize("Data",dataValues,"DataValues",ObjFlags.None);
				randomData=(RandomData)P.Serialize("RandomData",randomData,"RandomData",ObjFlags.None);
				// After a load, seriesData points at the loaded values and random data reattaches
				// to them. GetDataSource runs on both store and load.
				if (!store)
				{
					seriesData=dataValues;
					if (randomData!=null)
						randomData.Attach(dataValues);
				}
				renderer.GetDataSource();
			}

			// Panes, X axes, conditional attributes and global attributes are processed whatever
			// the contents mask holds.
			panes = ( PaneCollection ) P.Serialize("Panes",panes,"PaneCollection", ObjFlags.ForceDynamic | ObjFlags.Dynamic);
			axesX = ( AxisXCollection )P.Serialize("AxesX",axesX,"AxisXCollection", ObjFlags.ForceDynamic | ObjFlags.Dynamic);

			// Zoom state is read or written only for file version 2 or later.
			if((persFileContents & FileContents.ScrollZoomInfo)!=0 && fileVer >= 2)
			{
				P.Serialize("Zoom",ref isDirty,false);
			}

			conditionalAttributes=(ConditionalAttributesCollection)P.Serialize("ConditionalAttributes",conditionalAttributes,"ConditionalAttributesCollection", ObjFlags.Dynamic);

			// Unless KeepAllSeries is set, a load disposes and reinitializes the global attributes
			// before AllSeries is read, so reading starts from defaults.
			if (!store && (P.Flags & Internal.PersFlags.KeepAllSeries) == 0)
			{
				DrawingHelper.DisposeIfPossible(globalAttributes);
				globalAttributes.InitializeAttributes(this);
			}
			globalAttributes=(GlobalAttributes)P.Serialize("AllSeries",globalAttributes,"GlobalAttributes", ObjFlags.None);

			if ((persFileContents & FileContents.SeriesAttributes)!=0)
			{
				// A series collection is created and seeded from seriesData only when loading,
				// when none exists and when the stream has a series entry.
				if(!store && seriesAttributes == null && P.CanSerialize("series")) 
				{
					seriesAttributes = new SeriesAttributesCollection( this ) ;
					seriesAttributes.AddRange(this.seriesData);
				}
				seriesAttributes=(SeriesAttributesCollection)P.Serialize("Series",seriesAttributes,"SeriesAttributesCollection", ObjFlags.Dynamic);
			}
			if((persFileContents & FileContents.PerPointAttributes)!=0)
			{
				// While any conditional attributes exist, per-point attributes are not serialized,
				// and a load sets them to null.
				if (conditionalAttributes != null && conditionalAttributes.Count != 0)
				{
					if (!store)
						pointAttributes = null;
				}
				else
				{
					if(!store && pointAttributes == null && P.CanSerialize("Points")) 
						pointAttributes = new PointAttributesCollection( this );
					pointAttributes=(PointAttributesCollection)P.Serialize("Points",pointAttributes,"PointAttributesCollection", ObjFlags.Dynamic);
				}
			}
			if ( (persFileContents & FileContents.Titles) != 0)
				titles = ( TitleCollection )P.Serialize("Titles",titles,"TitleCollection", ObjFlags.Dynamic);

			if ((persFileContents & FileContents.ColorsAndStyles)!=0)
			{
				this.SerializePalette( store, P, IsDataBound );
			}
			if ((persFileContents & FileContents.PrinterInfo)!=0)
			{
				printer=(Printer)P.Serialize("Printer", printer,"Printer", ObjFlags.None);
			}
			if ((persFileContents & FileContents.Extensions)!=0)
			{
				// The ReuseExtensions bit is passed on as a flag that controls how extensions are
				// serialized.
				this.SerializeExtensions( store, P, (persFileContents & FileContents.ReuseExtensions) != 0 );
			}
			if((persFileContents & FileContents.DockableBars)!=0)
			{
				this.SerializeFrameAndBars( store, P, IsDataBound );
			}
			if ( (persFileContents & FileContents.DataBind ) != 0)
			{
				dataSourceSettings = (DataSourceSettings)P.Serialize("DataSourceSettings", dataSourceSettings, "DataSourceSettings" , ObjFlags.None );
			}
			if((persFileContents & FileContents.Internet)!=0)
			{
				this.SerializeState( P, store );
			}

			// Balances the increment made before the first section.
			frame.IgnoreLayout--;
			((IDisposable)P).Dispose();

			// A store reattaches the global attributes here and returns. A load reattaches them
			// inside OnDeserialization instead.
			if (store)
			{
				this.AttachGlobalAttributes();
				return;
			}

			((System.Runtime.Serialization.IDeserializationCallback)this).OnDeserialization(null);
			// Data-binding loads, and files without the Scale bit, also request a data-changed
			// repaint.
			if (IsDataBound || (persFileContents & FileContents.Scale) == 0)
				this.ProcessRepaint( RepaintFlags.DataChanged );
		}

		/// <summary>
		/// Marks the chart to ignore data point binding, turns the gallery off and detaches
		/// extensions, so that members can be replaced during serialization.
		/// </summary>
		private void DetachGlobalAttributes()
		{
			this.stateFlags |= ChartStateFlags.IgnoreDataPointBinding;
			globalAttributes.SetGalleryActive(false);
			if (extensions!=null)
				extensions.AttachToChart(null);
		}
		
		/// <summary>
		/// Reverses DetachGlobalAttributes. Extensions are reattached before the gallery is turned
		/// back on.
		/// </summary>
		private void AttachGlobalAttributes()
		{
			this.stateFlags &= ~(ChartStateFlags)0x800000;
			if (extensions!=null)
				extensions.AttachToChart(this);
			globalAttributes.SetGalleryActive(true);
		}

		private void SerializeLicense( bool store, Internal.IPersistBase P )
		{
			// The license key and feature flags are written unnamed: the key under an empty name,
			// then the flags under a null name, in that order.
			String licenseKey=licenseInfo.LicenseKey;
			P.Serialize("",ref licenseKey);
			ElementFlags securityByte=licenseInfo.GetFeatureFlags();
			securityByte=(ElementFlags)P.Serialize(null,securityByte,default(ElementFlags));
		}

		private void SerializeStyles( bool store, Internal.IPersistBase P, bool IsDataBinding )
		{
			// When not data binding, allowChanges and the styles are serialized as whole enum
			// values.
			ChartStyles styles = chartStyles;
			if (!IsDataBinding)
			{
				allowChanges=(AllowChanges)P.Serialize("AllowChanges",allowChanges,AllowChanges.Default);
				styles=(ChartStyles)P.Serialize("ExtraStyle",chartStyles,ChartStyles.Default);
			}
			else
			{
				// Data binding stores single bits under their own names instead. Each
				// SerializeFlags call covers one mask, for example 0x10000 under CrossHairs, and
				// returns the updated value.
				uint m_uAllowChanges = (uint)allowChanges;

				m_uAllowChanges=DrawingHelper.SerializeFlags(P,"AllowDrag",m_uAllowChanges,0x1u,false,true);
				allowChanges=(AllowChanges)m_uAllowChanges;
				uint m_uCrossHairsAndSomething = (uint)styles; 
				m_uCrossHairsAndSomething = DrawingHelper.SerializeFlags( P, "CrossHairs", m_uCrossHairsAndSomething, 0x10000u, false, true);
				m_uCrossHairsAndSomething = DrawingHelper.SerializeFlags( P, "ContextMenus", m_uCrossHairsAndSomething, 0x40000u, true, true);
				m_uCrossHairsAndSomething = DrawingHelper.SerializeFlags( P, "ToolTips", m_uCrossHairsAndSomething, 0x20000u, true, true);
				m_uCrossHairsAndSomething = DrawingHelper.SerializeFlags( P, "Monochrome", m_uCrossHairsAndSomething, 0x200u, false, true);
				styles = (ChartStyles) m_uCrossHairsAndSomething;
			}
			// On load the styles are applied through SetStyles. On store they are only written.
			if (!store)
				this.SetStyles( styles );
		}
	}
}
