/*
 * Holds a chart title's text, colors, font, alignments, dock side and flags, persists them, and
 * measures, lays out and paints the title inside a frame. The host hands in an ambient through one
 * of the two SetAmbient methods. Colors and font are then resolved through the frame ambient, and
 * setters report back to it: UpdateMargin when the change can alter the title's size, Repaint when
 * it only alters appearance. Layout shrinks the free area by the title's measured height on its
 * dock side. Draw either cuts a strip from the margin rectangle of that side or centres the title
 * in a given area, then fills the background and hands the text to Paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using DravoTec.WebForms.Internal;


namespace DravoTec.WebForms
{
  [DefaultProperty("Text")]
  public class Title : System.MarshalByRefObject, DravoTec.WebForms.Internal.IRequiresAmbient, DravoTec.WebForms.Internal.IRequiresFrameAmbient, DravoTec.WebForms.Internal.IPersistable, DravoTec.WebForms.Internal.IUIObject, DravoTec.WebForms.Internal.IRequiresIndex, IDisposable
  {
    #region Construction and Destruction

    /// <summary>
    /// Defaults match those used by Serialize (dock Top, PlotAreaOnly flag, separation 2,
    /// indentation 0). m_index stays -1 until the host calls SetIndex.
    /// </summary>
    public Title()
    {
      this.m_textColor = new DravoTec.WebForms.Internal.AmbientColor (DravoTec.WebForms.Internal.ElementColor.TitleText);
      this.m_backColor = new DravoTec.WebForms.Internal.AmbientColor (DravoTec.WebForms.Internal.ElementColor.TitleBack);
      this.m_font = new DravoTec.WebForms.Internal.AmbientFont();
      this.m_eDock = DockArea.Top;
      this.m_horzAlign = this.m_horzAlignDefault = StringAlignment.Center;
      this.m_vertAlign = this.m_vertAlignDefault = StringAlignment.Center;
      this.m_flags = TitleFlags.PlotAreaOnly;
      this.m_separation = 2;
      this.m_indentation = 0;
      this.m_index = -1;
    }

    /// <summary>
    /// Only the font wrapper is released here; the color wrappers and any Link are left alone.
    /// </summary>
    void IDisposable.Dispose()
    {
      this.m_font.Dispose();
    }

    /// <summary>
    /// The full ambient is stored both as m_ambient and as the frame ambient, so menu commands and
    /// link hosting become available. An existing link is re-initialised with the new host, which
    /// matters when the Link getter created it before any ambient was set. The ambient is cast to
    /// ILinkHost, so an ambient that does not implement it makes the cast throw.
    /// </summary>
    void DravoTec.WebForms.Internal.IRequiresAmbient.SetAmbient (DravoTec.WebForms.Internal.IAmbient ambient)
    {
      this.m_ambient = ambient;
      this.m_frameAmbient = ambient;
      if (this.m_link != null)
      {
        this.m_link.Init(this, (DravoTec.WebForms.Internal.ILinkHost) ambient);
      }
      UpdateMargin();
    }
    /// <summary>
    /// Clears m_ambient, so after this call GetCommandMenu returns -1 and a newly created Link gets
    /// a null host.
    /// </summary>
    void DravoTec.WebForms.Internal.IRequiresFrameAmbient.SetAmbient (DravoTec.WebForms.Internal.IFrameAmbient ambient)
    {
      this.m_ambient = null;
      this.m_frameAmbient = ambient;
      UpdateMargin();
    }
    /// <summary>
    /// Each field is assigned from persistBase's return value, so whatever persistBase hands back
    /// replaces the current value. Each group is handled only when its FileContents bit is present.
    /// </summary>
    void DravoTec.WebForms.Internal.IPersistable.Serialize (bool recentUpdate, DravoTec.WebForms.Internal.IPersistBase persistBase)
    {
      FileContents fileContents = (FileContents) persistBase.FileContents;
      if ((fileContents & FileContents.General) != 0)
      {
        // DefaultDock returns the current dock in this class, so the default passed here equals
        // the value; subclasses can override it to supply a fixed default.
        this.m_eDock = (DockArea) persistBase.Serialize( "Dock", this.m_eDock, DefaultDock );
        this.m_horzAlign = (StringAlignment) persistBase.Serialize( "Alignment", this.m_horzAlign, this.m_horzAlignDefault );
        this.m_vertAlign = (StringAlignment) persistBase.Serialize( "LineAlignment", this.m_vertAlign, this.m_vertAlignDefault );

        this.m_link = DravoTec.WebForms.Link.SerializeLink (persistBase, this.m_link);

        // In designer persistence the two bits passed as 1 and 16 are stored as separate named
        // entries. Otherwise the whole flag set is stored as one value with PlotAreaOnly as its
        // default.
        if ((persistBase.Flags & DravoTec.WebForms.Internal.PersFlags.Designer) != 0)
        {
          this.m_flags = (TitleFlags) DrawingHelper.SerializeFlags(persistBase, "PlotAreaOnly", (uint)this.m_flags, 1u, true, true);
          this.m_flags = (TitleFlags) DrawingHelper.SerializeFlags(persistBase, "RichText", (uint)this.m_flags, 16u, false, true);
        }
        else
          this.m_flags = (TitleFlags) persistBase.Serialize("Flags", this.m_flags, TitleFlags.PlotAreaOnly);

        persistBase.Serialize("Indentation", ref this.m_indentation, 0);
        persistBase.Serialize("Separation", ref this.m_separation, 2);
      }
      // The text is stored when either the general text group or the titles-only text group is
      // requested.
      if ((fileContents & (FileContents.Text | FileContents.TitlesText)) != 0)
      {
        persistBase.Serialize("Text", ref this.m_text);
      }
      if ((fileContents & FileContents.ColorsAndStyles) != 0)
      {
        this.m_textColor.Serialize("TextColor", persistBase);
        this.m_backColor.Serialize("BackColor", persistBase);
      }
      if ((fileContents & FileContents.Fonts) != 0)
      {
        this.m_font.Serialize("Font", persistBase);
      }
    }
    void DravoTec.WebForms.Internal.IRequiresIndex.SetIndex (int index)
    {
      this.m_index = index;
    }

    #endregion

    #region IHitTestElement Members
	
    HitType DravoTec.WebForms.Internal.IHitTestElement.HitType
    {
      get
      {
        return(HitType.Title);
      }
    }
	
    object DravoTec.WebForms.Internal.IHitTestElement.ContextData
    {
      get
      {
        return(null);
      }
    }

    #endregion
 
    #region IUIObject Members

    /// <summary>
    /// Edit Title is enabled only for plain-text titles. Without a full ambient no menu is offered
    /// (-1).
    /// </summary>
    int DravoTec.WebForms.Internal.IUIObject.GetCommandMenu()
    {
      if (this.m_ambient != null)
      {
        this.m_ambient.GetCommand(CommandId.EditTitle).Enabled = !this.RichText;
        return( 36 );
      }
      return( -1 );
    }
    /// <summary>
    /// EditTitle only clears bOpen. TextColor keeps the current alpha and takes the RGB from
    /// palette entry nID2. Font lets the helper decide bOpen. Any other command sets bContinue, so
    /// the caller keeps processing it.
    /// </summary>
    void DravoTec.WebForms.Internal.IUIObject.OnCommandEvent (object objCommand, DravoTec.WebForms.Internal.CommandsEventArgs args, ref bool bOpen)
    {
      CommandId nCommand = (CommandId) args.nID;

      if (nCommand == CommandId.EditTitle)
      {
        bOpen = false;
        return;
      }
      if (nCommand == CommandId.TextColor)
      {
        Color tempVar = this.TextColor;
        this.TextColor = DrawingHelper.ColorWithAlpha(tempVar.A, this.m_ambient.GetPaletteColor(args.nID2));
        return;
      }
      if (nCommand == CommandId.Font)
      {
        this.Font = DrawingHelper.PassThroughFont(this.Font, ref bOpen);
        return;
      }
      args.bContinue = true;
    }
    /// <summary>
    /// For Index, a standalone title with m_index 2 yields "T,2". An owned title uses the owner's
    /// index instead: an owner returning "X" yields "t,0,X". Rich text is converted to plain text
    /// before it is returned for Text.
    /// </summary>
    string DravoTec.WebForms.Internal.IUIObject.GetString (DravoTec.WebForms.Internal.UIString uis)
    {
      switch (uis)
      {
        case DravoTec.WebForms.Internal.UIString.Text:
          if (this.RichText)
            return( DrawText.RichTextToPlainText( this.m_text ) );
          return this.m_text;
        case DravoTec.WebForms.Internal.UIString.Index:
          {
            if (m_frameObject == null)
              return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", 'T', this.m_index);
            else
              return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},0,{1}", 't', m_frameObject.GetString(Internal.UIString.Index));
          }
      }
      return( null );
    }
    /// <summary>
    /// Both TextColor and TitleColor report the resolved text color. Link returns the field as is,
    /// so it is null until the Link getter or Serialize has created one, unlike the public Link
    /// property.
    /// </summary>
    object DravoTec.WebForms.Internal.IUIObject.GetValue (DravoTec.WebForms.Internal.UIValue uiv)
    {
      switch (uiv)
      {
        case DravoTec.WebForms.Internal.UIValue.TextColor:
        case DravoTec.WebForms.Internal.UIValue.TitleColor:
          return(this.TextColor);
        case DravoTec.WebForms.Internal.UIValue.Link:
          return( this.m_link );
      }
      return( null );
    }
    bool DravoTec.WebForms.Internal.IUIObject.MouseTrack (int x, int y)
    {
      return false;
    }

    #endregion

    #region Internal Section

    /// <summary>
    /// When set, GetString builds the Index string from this owner rather than from m_index.
    /// </summary>
    internal DravoTec.WebForms.Internal.IUIObject Owner
    {
      set
      {
        m_frameObject = value; 
      }
      get
      {
        return m_frameObject;
      }
    }

    /// <summary>
    /// margins is indexed by the dock value and also at entry 4, so it needs at least five
    /// rectangles. The title is skipped when FullDock is set, and also when Unused is set unless
    /// bGraphics is true.
    /// </summary>
    internal void Draw (MarkerPainter diagram, Rectangle[] margins, ref Rectangle rectArea, bool bGraphics, HighlightState highlightState)
    {
      Color colorText, colorBack;
      Rectangle rect = Rectangle.Empty;
      TitleFlags hideFlags = bGraphics ? TitleFlags.FullDock : (TitleFlags.FullDock | TitleFlags.Unused);
      DravoTec.WebForms.Internal.IGraphicsEx gx = diagram.m_gx;

      if ( ( this.m_flags & hideFlags ) != 0 )
        return;

      Size size = CalculateSize( gx, true );
      int nIndex = (int) m_eDock;
      bool bVertical = this.IsVertical;

      // Margin mode: the title takes a strip from the start of its side's margin, and that margin
      // shrinks by the same amount. Example: Top margin {0,0,400,100} with a size height of 30
      // gives rect {0,0,400,30}, and the margin becomes {0,30,400,70}. Since CalculateSize swaps
      // the dimensions for Left and Right, size.Width there is the text height plus separation.
      if ( rectArea.IsEmpty && margins != null )
      {
        rect = margins [ nIndex ];
        switch ( this.m_eDock )
        {
            case DockArea.Left :
            case DockArea.Right :
                {
                    margins[ nIndex ].X += size.Width;
                    margins[ nIndex ].Width -= size.Width;
                    rect.Width = size.Width;
                    break;
                }
            case DockArea.Top :
            case DockArea.Bottom :
                {
                    margins[ nIndex ].Y += size.Height;
                    margins[ nIndex ].Height -= size.Height;
                    rect.Height = size.Height;
                    break;
                }
        }

        // When PlotAreaOnly is clear, the title's extent along its side is replaced by that of
        // margins[4].
        if ( ( this.m_flags & TitleFlags.PlotAreaOnly ) == 0 )
        {
            if ( bVertical )
            {
                rect.Y = margins[ 4 ].Top;
                rect.Height = margins[ 4 ].Height;
            }
            else
            {
                rect.X = margins[ 4 ].Left;
                rect.Width = margins[ 4 ].Width;
            }
        }
      }
      else
      {
        // Centres the title across rectArea. Example: a vertical title 40 wide in an area spanning
        // x 0 to 200 gets x = (0 + 200 - 40) / 2 = 80.
        if ( bVertical )
            rect = new Rectangle( ( rectArea.Left + rectArea.Right - size.Width ) / 2, rectArea.Y, size.Width, rectArea.Height );
        else
            rect = new Rectangle( rectArea.X, ( rectArea.Top + rectArea.Bottom - size.Height ) / 2, rectArea.Width, size.Height );
      }

      // Set for the duration of the fill or paint and reset to null before returning.
      gx.CurrentObject = this;

      // In detecting mode only the rectangle is filled with the diagram's fill brush; no colors or
      // text are drawn and m_rectHot is not updated.
      if ( diagram.m_bDetecting )
      {
        diagram.m_gx.FillRectangle( diagram.m_brushFill, rect );
      }
      else
      {
        colorText = this.TextColor;
        colorBack = this.BackColor;
        // Dimming is applied first, so the monochrome rule below overrides dimmed colors.
        if ( highlightState == HighlightState.Dimmed )
        {
          colorBack =  diagram.DimmedColor( colorBack );
          colorText = diagram.DimmedColor( colorText );
        }

        // With monochrome style, an opaque background becomes black with white text. With a
        // transparent background, only the text turns black.
        if ( diagram.IsStyle( ChartStyles.Monochrome ) )
        {
          if ( colorBack != Color.Transparent )
          {
            colorBack = Color.Black;
            colorText = Color.White;
          }
          else
            colorText = Color.Black;
        }

        if ( colorBack != Color.Transparent )
        {
          Brush brush = new SolidBrush( colorBack );
          gx.FillRectangle( brush, rect );
          brush.Dispose();
        }

        this.m_rectHot = rect;
        this.Paint (diagram, rect, bVertical, colorText);
      }

      gx.CurrentObject = null;
    }
	
    /// <summary>
    /// Empty or null text draws nothing, although Draw may already have filled the background.
    /// </summary>
    private void Paint (MarkerPainter diagram, Rectangle rect, bool bVertical, Color textForeColor)
    {
      if (string.IsNullOrEmpty(this.m_text))
        return;

      // The logical indentation is converted to pixels with the diagram's scale info when present,
      // otherwise with the frame ambient, otherwise it is used unconverted.
      int indentation = this.m_indentation;
      if (diagram.m_scaleInfo != null)
        indentation = diagram.m_scaleInfo.LogicalToPhysical( indentation );
      else if (this.m_frameAmbient != null)
        indentation = this.m_frameAmbient.LogicalToPhysical(indentation);

      // Indentation acts along the title's run: Near moves the start inward and shortens the rect,
      // Far only shortens it, and Center ignores it. For vertical titles the run is the Y axis.
      if ( bVertical )
      {
        if ( this.m_horzAlign == StringAlignment.Near )
        {
          rect.Y += indentation;
          rect.Height -= indentation;
        }
        else if ( this.m_horzAlign == StringAlignment.Far )
          rect.Height -= indentation;

        DrawingHelper.MakeSquare( ref rect );
      }
      else
      {
        if ( this.m_horzAlign == StringAlignment.Near )
        {
          rect.X += indentation;
          rect.Width -= indentation;
        }
        else if ( this.m_horzAlign == StringAlignment.Far )
          rect.Width -= indentation;
      }

      // The angle is written as degrees times ten: 900 for Left, 2700 for Right, and 0 for
      // horizontal titles.
      int nAngle;
      if ( this.m_eDock == DockArea.Left )
        nAngle = 90 * 10;
      else if ( this.m_eDock == DockArea.Right )
        nAngle = 270 * 10;
      else
        nAngle = 0;

      // NoClip is always set; Rtf is added only for rich-text titles.
      DrawTextStyles textStyles = DrawTextStyles.NoClip;
      if (this.RichText)
      {
          textStyles |= DrawTextStyles.Rtf;
      }
      DrawText pStrFmt = new DrawText(textForeColor, this.m_horzAlign, this.m_vertAlign, textStyles, nAngle, true);
      pStrFmt.DrawString( diagram.m_gx, this.Font, this.m_text, ref rect );
      pStrFmt.Dispose();
    }

    /// <summary>
    /// Uses the unswapped size, so for a Left or Right title this is the text height plus
    /// separation, not its on-screen extent.
    /// </summary>
    internal int MeasureHeight( DravoTec.WebForms.Internal.IGraphicsEx g )
    {
        return CalculateSize( g, false ).Height;
    }
    /// <summary>
    /// The title is measured only when clean contains this title's dock bit, and skipped when
    /// FullDock or Unused is set. width keeps the widest title seen across calls, and rectArea is
    /// reduced by the title height on the repainted side.
    /// </summary>
    internal void Layout (DravoTec.WebForms.Internal.IGraphicsEx g, DravoTec.WebForms.Internal.RepaintFlags clean, ref Rectangle rectArea, ref int width)
    {
      // Calculate position of each title and sum margins individually  
      if( 0 != ( clean & DockToRepaintFlags( this.m_eDock ) ) )
      {
        if ( ( this.m_flags & ( TitleFlags.FullDock | TitleFlags.Unused ) ) == 0 )
        {
          Size size = this.CalculateSize( g, false );
          width = Math.Max (width, size.Width);
          RepaintFlags repaint = (RepaintFlags) (DockToRepaintFlags( this.m_eDock ) & clean);

          // Update the available region
          DrawingHelper.ApplyRepaintOffset (ref rectArea, repaint, size.Height);
        }
      }
    }

    /// <summary>
    /// One bit per dock value: a dock whose numeric value is 2 maps to 1 &lt;&lt; 2 = 4.
    /// </summary>
    internal static RepaintFlags DockToRepaintFlags(DockArea eDock)
    {
      return((RepaintFlags) (1 << (int) eDock));
    }

    /// <summary>
    /// Asks the frame to recompute only the margin of this title's current side; does nothing
    /// without a frame ambient.
    /// </summary>
    protected void UpdateMargin ()
    {
      if (this.m_frameAmbient != null)
        this.m_frameAmbient.UpdateMargin (DockToRepaintFlags (this.m_eDock));
    }
    protected void Repaint()
    {
      if (this.m_frameAmbient != null)
        this.m_frameAmbient.Repaint();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Writes the flags directly, without UpdateMargin or Repaint.
    /// </summary>
    internal TitleFlags Flags
    {
      set
      {
        this.m_flags = value;
      }
      get
      {
        return ( this.m_flags );
      }
    }

    internal StringAlignment LineAlignmentDefault
    {
      set
      {
        this.m_vertAlignDefault = value;
      }
      get
      {
        return ( this.m_vertAlignDefault );
      }
    }

    internal StringAlignment AlignmentDefault
    {
      set
      {
        this.m_horzAlignDefault = value;
      }
      get
      {
        return ( this.m_horzAlignDefault );
      }
    }

    protected virtual DockArea DefaultDock
    {
      get
      {
        return ( this.m_eDock );
      }
    }

    private bool IsVertical
    {
      get
      {
        return(this.m_eDock == DockArea.Left || this.m_eDock == DockArea.Right);
      }
    }

        /// <summary>
        /// Ignored while OneDock is set. No margin update is requested, so the caller must trigger
        /// one after moving the title.
        /// </summary>
        internal DockArea Dock
        {
            set
            {
                // Do not permit dock modification if not enabled
                if ( ( this.m_flags & TitleFlags.OneDock ) != 0 )
                    return;
                this.m_eDock = value; 
            }
            get
            {
                return ( this.m_eDock );
            }
        }

    #endregion

    #region Overrides

    public override string ToString()
    {
      if (!string.IsNullOrEmpty (this.m_text))
        return(this.m_text);
      return("<empty>");
    }

    #endregion

    #region Public Access Members

    /// <summary>
    /// The getter resolves through the frame ambient, and ShouldSerializeTextColor reports whether
    /// the value comes from the ambient.
    /// </summary>
    [
      EldevexDescriptionAttribute("Title.TextColor"),
      NotifyParentProperty(true)
    ]
    public Color TextColor
    {
      set
      {
        this.m_textColor.Set (value);
        this.Repaint();
      }
      get
      {
        return (this.m_textColor.Get (this.m_frameAmbient));
      }
    }
    
    [
      EldevexDescriptionAttribute("Title.Text"),
      DefaultValue(null),
      NotifyParentProperty(true)
    ]
    public string Text
    {
      set
      {
        this.m_text = value;
        this.UpdateMargin();
      }
      get
      {
        return (this.m_text);
      }
    }
    
    [
      EldevexDescriptionAttribute("Title.BackColor"),
      NotifyParentProperty(true)
    ]
    public Color BackColor
    {
      set
      {
        this.m_backColor.Set (value);
        this.Repaint();
      }
      get
      {
        return (this.m_backColor.Get (this.m_frameAmbient));
      }
    }

    [
      EldevexDescriptionAttribute("Title.Alignment"),
      NotifyParentProperty(true)
    ]
    public StringAlignment Alignment
    {
      set
      {
        this.m_horzAlign = value;
        this.Repaint();
      }
      get
      {
        return (this.m_horzAlign);
      }
    }

    [
      EldevexDescriptionAttribute("Title.LineAlignment"),
      NotifyParentProperty(true)
    ]
    public StringAlignment LineAlignment
    {
      set
      {
        this.m_vertAlign = value;
        this.Repaint();
      }
      get
      {
        return (this.m_vertAlign);
      }
    }

    [
      EldevexDescriptionAttribute("Title.Font"),
      NotifyParentProperty(true)
    ]
    public Font Font
    {
      set
      {
        this.m_font.Set (value);
        this.UpdateMargin();
      }
      get
      {
        return (this.m_font.Get (this.m_frameAmbient));
      }
    }

    /// <summary>
    /// Created lazily with m_ambient as host, which is null before a full ambient is set;
    /// SetAmbient later re-initialises it.
    /// </summary>
    [
    Browsable( false ),
    DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )
    ]
    public Link Link
    {
        get
        {
            if ( this.m_link == null )
                this.m_link = new Link( this, (DravoTec.WebForms.Internal.ILinkHost) this.m_ambient, false );
            
            return ( this.m_link );
        }
    }
    
    [
    EldevexDescriptionAttribute( "Title.Separation" ),
    DefaultValue( 2 ),
    NotifyParentProperty(true)
    ]
    public int Separation
    {
      set
      {
        this.m_separation = value;
        this.UpdateMargin();
      }
      get
      {
        return ( this.m_separation );
      }
    }

    [
    EldevexDescriptionAttribute( "Title.Indentation" ),
    DefaultValue( 0 ),
    NotifyParentProperty(true)
    ]
    public int Indentation
    {
      set
      {
        this.m_indentation = value;
        this.UpdateMargin();
      }
      get
      {
        return ( this.m_indentation );
      }
    }

    /// <summary>
    /// Stored as the RichText bit in Flags. It switches Paint to RTF drawing, converts text to
    /// plain text in GetString, and disables Edit Title in the command menu.
    /// </summary>
    [
      EldevexDescriptionAttribute("Title.RichText"),
      DefaultValue(false),
      NotifyParentProperty(true)
    ]
    public bool RichText
    {
      set
      {
        if (value)
          this.Flags |= TitleFlags.RichText;
        else
          this.Flags &= ~TitleFlags.RichText;
        this.Repaint();
      }
      get
      {
        return ((this.Flags & TitleFlags.RichText) != 0);
      }
    }

    /// <summary>
    /// Follows the ComponentModel ShouldSerialize naming convention: colors and font are written
    /// only when they do not come from the ambient, and alignments only when they differ from their
    /// current defaults.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeTextColor()
    {
      return (!this.m_textColor.IsFromAmbient);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeBackColor()
    {
      return (!this.m_backColor.IsFromAmbient);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeFont()
    {
      return (!this.m_font.IsFromAmbient);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeAlignment()
    {
      return (this.m_horzAlign != this.m_horzAlignDefault);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeLineAlignment()
    {
      return (this.m_vertAlign != this.m_vertAlignDefault);
    }
    #endregion

    #region Private Section

    /// <summary>
    /// Empty or null text gives Size.Empty, so the title takes no space. SizeF.ToSize truncates.
    /// With a frame ambient, physical indentation is added to the width and separation to the
    /// height. bCalcWithSep only controls the swap for vertical titles. Example: text measuring
    /// 100.7 by 20, separation 2 and indentation 0 gives 100 by 22, and a Left-docked title with
    /// bCalcWithSep set becomes 22 by 100.
    /// </summary>
    private Size CalculateSize( DravoTec.WebForms.Internal.IGraphicsEx g, bool bCalcWithSep )
    {
      Size retSize = Size.Empty;

      if ( this.m_text != null && this.m_text.Length != 0 )
      {
        SizeF tmp = g.MeasureString (this.m_text, this.Font);
        retSize = tmp.ToSize();

        if ( this.m_frameAmbient != null )
        {
          retSize.Width += this.m_frameAmbient.LogicalToPhysical(this.m_indentation);
          retSize.Height += this.m_frameAmbient.LogicalToPhysical(this.m_separation);
        }

        if ( bCalcWithSep && IsVertical )
          DrawingHelper.SwapSizeDimensions( ref retSize );
      }

      return ( retSize );
    }

    
    #endregion
 
    #region BinData

    /// <summary>
    /// Records the rectangle last painted by Draw; it is not updated in detecting mode.
    /// </summary>
    private Rectangle m_rectHot; 
    private DravoTec.WebForms.Internal.AmbientFont m_font;       

    private DravoTec.WebForms.Internal.IAmbient m_ambient;
    private DravoTec.WebForms.Internal.IFrameAmbient m_frameAmbient;
    private DravoTec.WebForms.Internal.IUIObject m_frameObject;
    
    private	string m_text;              		   // The text of the title

    private DravoTec.WebForms.Internal.AmbientColor m_textColor;
    private DravoTec.WebForms.Internal.AmbientColor m_backColor;   	// The back color of the component
    private StringAlignment m_horzAlign, m_horzAlignDefault;
    private StringAlignment m_vertAlign, m_vertAlignDefault;
    private	DockArea m_eDock;			                             // The dock position of the component
    private	int m_separation,
        m_indentation;                                  // The distance between the location of the plot and the title

    private TitleFlags m_flags;
    /// <summary>
    /// Position within the host's title collection, set through SetIndex and used in the Index
    /// string of titles without an owner.
    /// </summary>
    private int m_index;

    private Link m_link;

    const int hDefaultSeparation = 2;
    const int hDefaultIndentation = 0;

    #endregion
  }
}
