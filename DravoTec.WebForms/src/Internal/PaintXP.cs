/*
 * Paints toolbar buttons, menu items, combo parts and separators in an XP-like style, taking icons
 * as fixed-size cells from one horizontal image strip. Paint does all the drawing. OnDrawItem and
 * PaintImage (the IUIPaint one) lead into it, or into the same helpers: BackPanel, PaintImage,
 * PaintCheck and PaintSelector. SetImage must run before any icon is painted, because it sets the
 * cell size and, from that, the full button size and the image-column width. Per-kind
 * ImageAttributes, the faded-icon copy and the check bitmap are created lazily on first use and
 * released by Dispose. StringFormats and the menu CommandPaint are static, so every instance
 * shares them.
 */
namespace DravoTec.WebForms.Internal {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using Text = System.Drawing.Text;
    using DravoTec.WebForms.Adornments;
    using DravoTec.WebForms.Dhtml;

    public sealed partial class PaintXP : ICommandPaint, IUIPaint {
        // ===============================================================================================
        // statics
        //

        private const int selectorBox = 11;

        /// <summary>
        /// Flag bit tested against paintStyle in PaintImage. When it is clear, a Faded request is
        /// drawn as Normal.
        /// </summary>
        private const CommandPaintStyle fadeImagesStyle = (CommandPaintStyle)1;
        private const CommandStates stateChecked = (CommandStates)1;
        private const CommandStates stateDisabled = (CommandStates)2;
        private const CommandStates stateDefault = (CommandStates)4;
        private const CommandStates stateSelector = (CommandStates)16;
        private const CommandStyles styleTextOnly = (CommandStyles)512;

        /// <summary>
        /// Created lazily in Paint and shared by all instances: sfMenu for list text, sf for
        /// centred horizontal text, and sfVert as a copy of sf with vertical direction added.
        /// </summary>
        private static System.Drawing.StringFormat sf, sfVert, sfMenu;

        /// <summary>
        /// Static paint settings used by OnDrawItem and passed by ref into Paint, so pens created
        /// there stay in this shared value for later items.
        /// </summary>
        private static CommandPaint cmdPaintXpMenu;
        /// <summary>
        /// Subtracted from the item width in OnMeasureItem for non-text items.
        /// </summary>
        private static int xGapTextDropDownMenuXP;

        /// <summary>
        /// Supplies MenuFont to OnMeasureItem when no Font has been assigned to this painter.
        /// </summary>
        internal static ICommandUI commandUi;

        // ===============================================================================================
        // instance members
        //
        private readonly int gapImage, gapSeparator;
        /// <summary>
        /// Cache of attributes indexed by (int)PaintImageKind. A slot is filled on first use by
        /// PaintImage and emptied by DisposeSystem.
        /// </summary>
        private readonly ImageAttributes[] iaImages;
        /// <summary>
        /// Set to Descending in the constructor. Every branch that tests it then takes the gradient
        /// and two-line-separator path.
        /// </summary>
        private readonly SortOrder colors;

        /// <summary>
        /// Full button cell size. wFull is 22 logical pixels until SetImage recomputes it from the
        /// image size.
        /// </summary>
        private int wFull, hFull;
        /// <summary>
        /// wGap is the width of the image column in list items, always wFull + 2. wImage and hImage
        /// are the size of one icon cell in the strip.
        /// </summary>
        private int wGap, wImage, hImage;
        /// <summary>
        /// Copy of the whole strip with a colour key applied, built for the Faded overlay. It is
        /// dropped whenever the strip changes.
        /// </summary>
        private Bitmap bmpIconCopy;
        private Image imageStrip;

        /// <summary>
        /// 7x6 check and toggle glyphs loaded lazily by PaintCheck. The glyph is picked by a
        /// ToggleState value.
        /// </summary>
        internal Bitmap checkBitmap;
        private Font Font;

        /// <summary>
        /// Read by PaintImage to decide whether Faded images are really faded.
        /// </summary>
        private CommandPaintStyle paintStyle;

        /// <summary>
        /// Cached brushes used by BackPanel in the non-Descending branch. They are owned by this
        /// instance and disposed in DisposeSystem.
        /// </summary>
        private Brush bshSel, bshPushed, bshCtl;
        private Color colorMenuStrip1;
        /// <summary>
        /// Top, middle and bottom colours of the highlight gradient. The "a" set on the next line
        /// is used instead while the button is pushed.
        /// </summary>
        private Color colorSelBack1, colorSelStroke1, colorSelBack2;
        private Color colorSelBack1a, colorSelStroke1a, colorSelBack2a;
        private Color colorMenuBack1, colorMenuStroke1, colorMenuBack2;
        private Color colorMenuStrip2;

        private Pen penPush;
        private bool fMenuMode;

        /// <summary>
        /// Gaps and default sizes are converted once with ScaleInfoBase.LogicalToScreen, so later
        /// arithmetic works in screen pixels.
        /// </summary>
        public PaintXP() {
            this.gapImage = ScaleInfoBase.LogicalToScreen(2);
            this.gapSeparator = ScaleInfoBase.LogicalToScreen(4);

            // Default 22x22 cell, used until SetImage supplies real icon dimensions.
            this.wFull = this.hFull = ScaleInfoBase.LogicalToScreen(22);
            this.wGap = this.wFull + 2;

            // Three slots for cached ImageAttributes, filled on demand by PaintImage.
            this.iaImages = new ImageAttributes[3];

            paintStyle = fadeImagesStyle;

            this.colors = SortOrder.Descending;
        }

        /// <summary>
        /// Releases the faded copy, the check bitmap, the cached attributes, the brushes and the
        /// pen. Everything lazy is rebuilt on the next paint if the object is used again.
        /// </summary>
        public void Dispose() {
            DisposeBitmaps();
            if (checkBitmap != null) {
                checkBitmap.Dispose();
                checkBitmap = null;
            }
            DisposeSystem();
        }


        /// <summary>
        /// Called by SetImage too, so a new strip never reuses a copy made from the old one.
        /// </summary>
        private void DisposeBitmaps() {
            if (bmpIconCopy != null) {
                bmpIconCopy.Dispose();
                bmpIconCopy = null;
            }
        }

        /// <summary>
        /// Attribute slots are set to null so PaintImage recreates them. The brush and pen fields
        /// keep their references after disposal.
        /// </summary>
        private void DisposeSystem() {
            for(int i=0; i<3; i++) {
                if (iaImages[i]!=null) {
                    iaImages[i].Dispose();
                    iaImages[i] = null;
                }
            }
            if (bshSel != null) {
                bshSel.Dispose();
            }
            if (bshPushed != null) {
                bshPushed.Dispose();
            }
            if (bshCtl != null) {
                bshCtl.Dispose();
            }
            if (penPush != null) {
                penPush.Dispose();
            }
        }

        #region Implement IUIPaint
        /// <summary>
        /// Stored font. OnMeasureItem uses it, falling back to commandUi.MenuFont when it is null.
        /// </summary>
        Font ICommandPaint.Font {
            get {
                return Font;
            }
            set {
                Font = value;
            }
        }

        /// <summary>
        /// Controls whether faded image requests are honoured. See the fadeImagesStyle test in
        /// PaintImage.
        /// </summary>
        CommandPaintStyle ICommandPaint.Style {
            get {
                return paintStyle;
            }
            set {
                paintStyle = value;
            }
        }

        /// <summary>
        /// Paints only the icon part of a command. A highlighted or checked cell gets a BackPanel.
        /// A cell whose hilite is explicitly Off gets the caller's background. The icon is drawn
        /// inset by the gap, and a selector glyph is added when the state asks for one.
        /// </summary>
        void IUIPaint.PaintImage(IGraphicsEx gx, int iImg, HiliteFlags hiliteFlags, CommandStates state, ref Rectangle rBounds, ref CommandPaint cmdPaint) {
            bool bHilite    =            ((hiliteFlags & HiliteFlags.On  ) != 0);
            bool bPushed    =            ((hiliteFlags & HiliteFlags.Pushed) != 0);
            bool bChecked   =            ((state & stateChecked) != 0);
            bool bDisabled  =            ((state & stateDisabled) != 0);

            // SyncSystem is skipped here when fMenuMode is set.
            if (bHilite || bChecked) {
                if (!fMenuMode) {
                    SyncSystem(false, CommandStyles.None);
                }
                BackPanel(gx, rBounds.X, rBounds.Y, rBounds.Width, rBounds.Height, bHilite, bPushed, false);
            } else if ((hiliteFlags & HiliteFlags.Off) != 0) {
                // The background is filled one pixel wider and taller, then rBounds is restored.
                // rBounds is a ref parameter, so without the restore the caller would see the
                // grown rectangle.
                rBounds.Width += 1;
                rBounds.Height += 1;
                cmdPaint.DrawBackground(gx, rBounds);
                rBounds.Width -= 1;
                rBounds.Height -= 1;
            }

            // An index of -1 means the command has no icon: only the background is painted.
            if (iImg == -1) {
                return;
            }

            // A negative imageGap in the caller's settings means "use this painter's default gap".
            int gap = cmdPaint.imageGap;
            if (gap < 0) {
                gap = this.gapImage;
            }

            // The +1 skips the one-pixel border that BackPanel draws around the cell.
            Rectangle r = new Rectangle(rBounds.X + gap+1, rBounds.Y + gap+1, this.wImage, this.hImage);

            // Icons lie side by side in the strip. Index 3 with 16-pixel cells starts at source x
            // = 48.
            int x = iImg*this.wImage;

            PaintImage(gx, ref r, x, bDisabled ? PaintImageKind.Grayscale : PaintImageKind.Normal);

            // A selector overlays the right selectorBox pixels of the whole cell, not only the
            // icon rectangle.
            if ((state & stateSelector) != 0) {
                PaintSelector(gx, rBounds.X, rBounds.Y, rBounds.Width, rBounds.Height, bHilite, bDisabled);
            }
        }


        /// <summary>
        /// A non-negative extra is a logical gap and is scaled first. Any negative value uses the
        /// already-scaled default gapImage.
        /// </summary>
        Size IUIPaint.CalcSize(int extra) {
            int gap = (extra >= 0 ? ScaleInfoBase.LogicalToScreen(extra) : this.gapImage);
            return CalcSize(gap);
        }

        /// <summary>
        /// The image size is scaled, then a gap is added on each side plus one border pixel each
        /// side. If LogicalToScreen returns its argument unchanged, a 16x16 image with gap 2 gives
        /// 16 + 4 + 2 = 22.
        /// </summary>
        private Size CalcSize(int gap) {
            return new Size(
                ScaleInfoBase.LogicalToScreen(this.wImage) + 2*gap+2,
                ScaleInfoBase.LogicalToScreen(this.hImage) + 2*gap+2
            );
        }

        /// <summary>
        /// Sets the image strip to use.
        /// </summary>
        /// <param name="img">
        /// Image to use.
        /// </param>
        /// <param name="wImg">
        /// Image width.
        /// </param>
        /// <param name="hImg">
        /// Image height.
        /// </param>
        public void SetImage(Image img, int wImg, int hImg ) {            

            this.imageStrip = img;

            this.wImage = wImg;
            this.hImage = hImg;

            // Recomputes the cell from the new image size. wGap follows wFull, so list image
            // columns and ListGapText change as well.
            Size sz = CalcSize(this.gapImage);

            this.wFull = sz.Width;
            this.hFull = sz.Height;

            this.wGap = this.wFull+2;

            // The faded copy was built from the previous strip, so it is discarded here and
            // rebuilt lazily.
            this.DisposeBitmaps();
        }

        /// <summary>
        /// Draws the selector glyph in the rightmost selectorBox pixels of the cell. When
        /// highlighted, it adds a divider line at the glyph's left edge.
        /// </summary>
        private void PaintSelector(IGraphicsEx gx, int x, int y, int cx, int cy, bool bHilite, bool bDisabled) {
            // With x = 0 and cx = 40, the glyph occupies x 29..40.
            int xSel = x + cx - selectorBox;
            PaintCheck(gx, ToggleState.On, xSel, y, selectorBox, cy, bDisabled);
            if (bHilite) {
                gx.DrawLine(this.penPush, xSel, y, xSel, y + cy);
            }
        }

        /// <summary>
        /// x, y and cx, cy are the two end points of the line, not a position and a size.
        /// </summary>
        private void DrawSeparator(IGraphicsEx gx, int x, int y, int cx, int cy, ref CommandPaint cmdPaint) {
            gx.DrawLine(cmdPaint.penSeparatorDark, x, y, cx, cy);
            // In the Descending scheme, a light line drawn one pixel down and right of the dark
            // one gives the etched look.
            if (this.colors == SortOrder.Descending) {
                x++;
                cx++;
                y++;
                cy++;
                gx.DrawLine(cmdPaint.penSeparatorLight, x, y, cx, cy);
            }
        }

        /// <summary>
        /// Central painter for one command or separator. In order it clears list backgrounds,
        /// handles separators, paints the hilite or checked panel, then either owner-draws or draws
        /// the icon, check and selector, then text, then interactive rendering. Each step reads the
        /// same flag set, so the order decides which layer ends up on top.
        /// </summary>
        public void Paint(
            ICommandCollection cmds,
            IGraphicsEx gx,
            ref Rectangle r,
            CommandPaintFlags flags,
            ICommand cmd,
            HiliteFlags hiliteFlags,
            ref CommandPaint cmdPaint,
            int nCmd, 
            int nExtra
        ) {
            
            int X = r.X, Y = r.Y, W = r.Width, H = r.Height;

            bool bList              =            ((flags & CommandPaintFlags.List      )!=0);
            bool bCombo             =            ((flags & CommandPaintFlags.Combo     )!=0);
            bool bBtnComboEdit      =            ((flags & CommandPaintFlags.ComboEdit )!=0);

            // clear area
            if (bList) {
                // By default only the image column is cleared. The text area is left to the
                // hilite/background step further down.
                int cxBack = this.wGap;

                // MenuFixes moves the fill 4 pixels left and covers the whole item width plus one
                // pixel.
                if ((flags & CommandPaintFlags.MenuFixes) != 0) {
                    X -= 4;
                    W += 4;
                    cxBack = W+1;
                }

                bool bDisposeBack = false;
                Brush brushBack;
                // Menu-bar lists get a horizontal gradient created per call. It is disposed right
                // after the fill, unlike the cached brushes.
                if ((flags & CommandPaintFlags.MenuBar) != 0) {
                    if (this.colors != SortOrder.Ascending) {
                        bDisposeBack = true;
                        brushBack = CreateShadowBrush(false, X, Y, cxBack, H, this.colorMenuBack1, this.colorMenuStroke1, this.colorMenuBack2);
                    } else {
                        brushBack = SystemBrushes.Control;
                    }
                } else {
                    brushBack = cmdPaint.brushBack;
                }
                gx.FillRectangle(brushBack, X, Y, cxBack, H);
                if (bDisposeBack) {
                    brushBack.Dispose();
                }
            }

            // A null command is a separator.
            if (cmd==null) {
                // separator
                if (cmdPaint.penSeparatorDark == null) {
                    // The pens are stored into the caller's CommandPaint, which is passed by ref,
                    // so they are created only once for that settings value.
                    if (this.colors != SortOrder.Ascending) {
                        cmdPaint.penSeparatorDark = new Pen(ProfessionalColors.SeparatorDark);
                        cmdPaint.penSeparatorLight = new Pen(ProfessionalColors.SeparatorLight);
                    } else {
                        cmdPaint.penSeparatorDark = new Pen(SystemColors.ControlDark);
                    }
                }
                // In a list, the separator clears the text area to the right of the image column.
                // It draws a horizontal line only when text is shown.
                if (bList) {
                    int xList = X + this.wGap;
                    Rectangle rList = new Rectangle(xList, Y, W - xList + 1, H + 1);
                    gx.FillRectangle(cmdPaint.brushBack, rList);
                    if ((flags & CommandPaintFlags.Text) != 0) {
                        gx.DrawLine(cmdPaint.penSeparatorDark, X + cmdPaint.xGapText, Y, r.Right, Y);
                    }
                    return;
                }
                // Horizontal toolbar: a vertical line half a separator gap from the left, running
                // from 3 pixels below the top to 5 above the cell bottom. With gapSeparator 4 it
                // sits at X + 2.
                if ((flags & CommandPaintFlags.Horz) != 0) {
                    int xg = X + gapSeparator / 2;
                    this.DrawSeparator(gx, xg, Y + 3, xg, Y + this.hFull - 5, ref cmdPaint);
                }
                else {
                    // Vertical toolbar: a horizontal line of cell width, half a separator gap
                    // below the top.
                    int yg = Y + gapSeparator / 2;
                    DrawSeparator(gx, X, yg, X + this.wFull, yg, ref cmdPaint);
                }
                return;
            }

            // Non-combo items lose two pixels of height for the panel and image layout. r itself
            // keeps the full height for text and backgrounds.
            if (!bCombo) {
                H -= 2;
            }

            CommandStyles cmdStyleItem      = cmd.Style;
            CommandStates cmdStateItem      = cmd.State;
            ISubCommandList listSubCmds     = cmd.SubCommands;

            // Caller flags can suppress the check mark (NoCheck) and the selector (NoSelector), or
            // force the disabled look (ForceDisabled).
            bool fChecked  = ((cmdStateItem & stateChecked) != 0) && (flags & CommandPaintFlags.NoCheck) == 0;
            bool fDisable  = ((cmdStateItem & stateDisabled) != 0) || (flags & CommandPaintFlags.ForceDisabled)!=0;
            bool fHilite   =  (hiliteFlags & HiliteFlags.On  )!=0;
            bool fPushed   =  ((hiliteFlags & HiliteFlags.Pushed)!=0);
            bool fSelector = ((cmdStyleItem & CommandStyles.Selector) != 0) && (flags & CommandPaintFlags.NoSelector) == 0;

            // A disabled command never shows a hilite, even while the pointer is over it.
            if (fDisable) {
                fHilite = false;
            }

            // paint button
            if (fHilite || fChecked) {
                // The pushed brush is used as the sign that SyncSystem has not yet run for this
                // instance.
                if (this.bshPushed == null) {
                    SyncSystem(false, CommandStyles.None);
                }
                // A checked list item gets its full-width panel only while highlighted. Otherwise
                // the text area is cleared and only the square at the left is panelled.
                if (fChecked && bList) {
                    if (fHilite) {
                        BackPanel(gx, X, Y, W, H, true, false, bCombo);
                    } else {
                        gx.FillRectangle(cmdPaint.brushBack, X + this.wGap, Y, W + 1 - this.wGap, H + 1);
                    }
                    // Math.Min(W, H) keeps the check panel square. In a 150x22 item, it covers
                    // 22x22 at the left.
                    BackPanel(gx, X, Y, Math.Min(W, H), H, fHilite, false, bCombo);
                } else {
                    cmdPaint.DrawBackground(gx, r);
                    BackPanel(gx, X, Y, W, H, fHilite, fPushed, bCombo);
                }
            } else if ((hiliteFlags & HiliteFlags.Off) != 0) {
                // Un-hilited items are repainted with the background, one pixel wider than r. In
                // lists the image column is skipped because it was already cleared above.
                Rectangle rBack = new Rectangle(X, Y, r.Width + 1, r.Height);
                if (bList) {
                    rBack.X += this.wGap;
                    rBack.Width -= this.wGap;
                }
                cmdPaint.DrawBackground(gx, rBack);
            }

            bool bDrawText = ((flags & CommandPaintFlags.Text) != 0);

            // Text-only style, on the command or in the caller's settings, skips owner drawing,
            // icon and selector and goes straight to text.
            if (((cmdStyleItem | cmdPaint.cmdStyle) & styleTextOnly) != 0) {
                bDrawText = true;
            } else {
                // Owner drawing hands the area to the command collection's OnDrawItem with a state
                // built from hilite, toolbar, combo-edit and disabled flags.
                if ((cmdStyleItem & CommandStyles.OwnerDraw) != 0 || (flags & CommandPaintFlags.ForceOwnerDraw) != 0) {
                    // owner-draw
                    int nItem = nCmd;
                    DrawItemCmdState state = DrawItemCmdState.Default;
                    if (fHilite) {
                        state |= DrawItemCmdState.Selected;
                    }
                    if ((flags & CommandPaintFlags.Toolbar) != 0) {
                        state |= DrawItemCmdState.Toolbar;
                    }
                    if ((cmdStyleItem & CommandStyles.ChildImage)!=0) {
                        // For child-image commands, the item passed on is the value stored at the
                        // sub-list's selected position, not the position itself.
                        nItem = listSubCmds[listSubCmds.SelectedIndex];
                    } else if ((cmdStyleItem & CommandStyles.VirtualList)!=0 && bBtnComboEdit) {
                        if ((flags & CommandPaintFlags.NoListSel)==0) {
                            nItem = listSubCmds.SelectedIndex;
                        }
                        state |= DrawItemCmdState.ComboBoxEdit;
                    }
                    if (fDisable) {
                        state |= DrawItemCmdState.Disabled;
                    }
                    // The selector strip is kept out of the owner-drawn area, and W is restored
                    // afterwards for the selector painting below.
                    if (fSelector) {
                        W -= selectorBox;
                    }
                    cmds.OnDrawItem(gx.Graphics, cmdPaint.fontText, cmd.ID, nItem, X, Y, W, H, state, nExtra);
                    if (fSelector) {
                        W += selectorBox;
                    }
                }

                // paint image
                int iImg = cmd.ImageIndex;
                // NoImage suppresses the icon even when the command has one.
                if ((flags & CommandPaintFlags.NoImage) != 0) {
                    iImg = -1;
                }

                if (iImg != -1) {
                    int ix = iImg * this.wImage;
                    int xImg, yImg;
                    // Combo icons sit at fixed offsets: 1 pixel in the edit part and 3 in the
                    // button part, at the top. Other icons are inset by gap + 1 on both axes.
                    if (bCombo) {
                        xImg = bBtnComboEdit ? 1 : 3;
                        yImg = 0;
                    } else {
                        xImg = this.gapImage+1;
                        yImg = this.gapImage+1;
                    }
                    Rectangle dRect = new Rectangle(X + xImg, Y + yImg, wImage, hImage);
                    PaintImage(gx, ref dRect, ix, fDisable ? PaintImageKind.Grayscale : PaintImageKind.Normal);
                } else {
                    // Without an icon, a checked list item shows the check glyph centred in the
                    // cell-sized image column instead.
                    if (bList && fChecked) {
                        PaintCheck(gx, ToggleState.Off, X, Y, this.wFull, this.hFull, fDisable);
                    }
                    // An item with neither icon nor owner drawing would be blank, so text is
                    // forced on.
                    if ((cmdStyleItem & CommandStyles.OwnerDraw) == 0) {
                        bDrawText = true;
                    }
                }

                // The selector is drawn after the icon so it lies on top.
                if (fSelector) {
                    PaintSelector(gx, X, Y, W, H, fHilite, fDisable);
                }
            }

            if (bDrawText) {

                // draw text
                string s = cmd.Text;
                // Grey text only when disabled and not default. Disabled plus default keeps the
                // normal text brush.
                bool bGrayed = ((cmdStateItem & (stateDisabled | stateDefault)) == stateDisabled);

                if (bList) {
                    // List text is vertically centred at the row's middle. The format is shared
                    // across calls and instances.
                    if (sfMenu==null) {
                        sfMenu = new StringFormat();
                        sfMenu.LineAlignment = StringAlignment.Center;
                        sfMenu.HotkeyPrefix = Text.HotkeyPrefix.Show;
                    }
                    int xGapText;
                    // Text start: fixed offsets for combos (20 in the edit part, 21 in the
                    // button), the caller's xGapText on menu bars, otherwise just past the image
                    // column. IndentText adds 12.
                    if (bCombo) {
                        xGapText = bBtnComboEdit ? 20 : 21;
                    } else if ((flags & CommandPaintFlags.MenuBar) != 0) {
                        xGapText = cmdPaint.xGapText;
                    } else {
                        xGapText = this.wGap;
                    }
                    if ((flags & CommandPaintFlags.IndentText) != 0) {
                        xGapText += 12;
                    }
                    Font font = cmdPaint.fontText;
                    // The default state draws bold using a font created for this call. It is
                    // disposed after drawing, while the shared fontText is left alone.
                    bool bBold = (cmdStateItem & stateDefault) != 0;
                    if (bBold) {
                        font = new Font(font, FontStyle.Bold);
                    }
                    gx.DrawString(
                        s,
                        font,
                        bGrayed ? cmdPaint.brushTextDisabled : cmdPaint.brushText,
                        X + xGapText,
                        Y + r.Height / 2,
                        sfMenu
                    );
                    if (bBold) {
                        font.Dispose();
                    }
                } else {
                    // Toolbar text is centred in r. Horz selects sf, otherwise the vertical copy
                    // sfVert.
                    if (sf==null) {
                        sf = new StringFormat();
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Center;
                        sf.HotkeyPrefix = Text.HotkeyPrefix.Show;
                        // sfVert is built from sf, so the two always share alignment and hotkey
                        // settings.
                        sfVert = new StringFormat(sf);
                        sfVert.FormatFlags |= StringFormatFlags.DirectionVertical;
                    }
                    gx.DrawString(
                        s,
                        cmdPaint.fontText,
                        bGrayed ? cmdPaint.brushTextDisabled : cmdPaint.brushText,
                        r,
                        ( flags & CommandPaintFlags.Horz) != 0 ? sf : sfVert
                    );
                    // The selector is painted again here so the text drawn over the cell does not
                    // cover it.
                    if (fSelector) {
                        PaintSelector(gx, X, Y, W, H, fHilite, fDisable);
                    }
                }
            }

            // Runs for every non-separator command, whichever drawing path was taken above.
            RenderInteractiveCommand(cmds, gx, cmd, r, fSelector);
        }

        /// <summary>
        /// Does nothing unless the collection is interactive. Otherwise it tells the graphics
        /// wrapper which command the rectangle belongs to, draws the rectangle with a transparent
        /// brush, and clears the current object. r is a copy, so narrowing it for the selector does
        /// not affect the caller.
        /// </summary>
        private void RenderInteractiveCommand(ICommandCollection cmds, IGraphicsEx gx, ICommand cmd, Rectangle r, bool bSelector) {
            if (!cmds.Interactive) {
                return;
            }
            if (bSelector) {
                r.Width -= SelectorBox;
            }
            gx.RenderToolBarCommand(cmd.ID, (IUIObject)null, r);
            gx.FillRectangle(Brushes.Transparent, r);
            gx.CurrentObject = null;
        }

        /// <summary>
        /// Sets the font on the event, then fills in item size. Separators are a 3-logical-pixel
        /// square. Text items are one row taller than a cell, and as wide as the leading gap plus
        /// the measured text. Other items use the owner-drawn or cell size, minus the drop-down
        /// text gap and 4.
        /// </summary>
        public void OnMeasureItem( 
            ICommandCollection cmds ,
            MeasureItemCmdEventArgs e, 
            CommandPaintFlags flags, 
            ICommand cmd,
            int nCmd
        ) {
            // Falls back to the shared UI's menu font when no font was assigned.
            e.font = (this.Font == null) ? PaintXP.commandUi.MenuFont : this.Font;

            if (cmd == null) {
                e.ItemHeight = e.ItemWidth = ScaleInfoBase.LogicalToScreen(3);
                return;
            }

            if ((flags & CommandPaintFlags.Text) != 0) {
                e.ItemHeight = this.hFull + 1;

                // Non-menu-bar text starts after the image column. Menu-bar text starts at
                // ListGapText plus 12 logical pixels, matching the IndentText offset Paint adds.
                if ((flags & CommandPaintFlags.MenuBar) == 0) {
                    e.ItemWidth = this.wGap;
                } else {
                    e.ItemWidth = ListGapText;
                    e.ItemWidth += ScaleInfoBase.LogicalToScreen(12);
                }

                // The measured width is truncated to whole pixels before it is added.
                SizeF szf = e.Graphics.MeasureString(cmd.Text, e.Font);
                e.ItemWidth += (int)szf.Width;
                return;
            }

            Size sz;
            // Owner-drawn items let the collection fill ItemWidth and ItemHeight, and those values
            // are then adjusted like a plain cell.
            if ((cmd.Style & CommandStyles.OwnerDraw)!=0) {
                cmds.OnMeasureItem( e );
                sz = new Size(e.ItemWidth, e.ItemHeight);
            } else {
                sz = new Size(this.wFull, this.hFull);
            }
            e.ItemWidth = sz.Width - xGapTextDropDownMenuXP - 4;
            e.ItemHeight = sz.Height;
        }

        /// <summary>
        /// Adapts a list draw event to Paint, using the shared menu settings and an explicit On or
        /// Off hilite so the background is always repainted.
        /// </summary>
        public void OnDrawItem( 
            ICommandCollection cmds,
            DrawItemCmdEventArgs e, 
            CommandPaintFlags flags, 
            ICommand cmd,
            int nCmd
        ) {
            HiliteFlags hiliteFlags;
            Rectangle r = e.Bounds;

            // The event's Selected bit maps to On, and anything else to Off, never to "no change".
            if ((e.State & DrawItemCmdState.Selected)==0) {
                hiliteFlags = HiliteFlags.Off;
            } else {
                hiliteFlags = HiliteFlags.On;
            }

            // Non-combo items are narrowed by one pixel. Paint fills backgrounds one pixel wider
            // than r.
            if ((flags & CommandPaintFlags.Combo) == 0) {
                r.Width  -= 1;
            }

            // The shared menu settings are initialised through SyncSystem(true, ...) the first
            // time their back brush is found missing.
            if (cmdPaintXpMenu.brushBack == null) {
                SyncSystem(true, CommandStyles.None);
            }

            // The wrapper exists only for this call and is disposed afterwards.
            using (IGraphicsEx gx = new GraphicsEx(e.Graphics, false)) {
                Paint(cmds, gx, ref r, flags, cmd, hiliteFlags, ref cmdPaintXpMenu, nCmd, 0);
            }
        }

        #endregion
       
        #region Extensibility
        /// <summary>
        /// Text offset for menu-bar items: the image column plus half an icon width. With wGap 24
        /// and 16-pixel icons it is 32.
        /// </summary>
        public int ListGapText {
            get {
                return this.wGap+this.wImage/2;
            }
        }

        public Size SizeFull {
            get {
                return new Size(this.wFull, this.hFull);
            }
        }

        public Size SizeGap {
            get {
                return new Size(this.gapImage, this.gapImage);
            }
        }

        public int SeparatorGap {
            get {
                return gapSeparator;
            }
        }

        public int SelectorBox { get {
                return selectorBox;
            }
        }
        #endregion

        /// <summary>
        /// Draws one 7x6 glyph from the check bitmap, centred in the given box and picked by the
        /// ToggleState's integer value times 7. For a 22-pixel box the glyph starts 7 pixels in.
        /// </summary>
        private void PaintCheck(IGraphicsEx gx, ToggleState kind, int x, int y, int cx, int cy, bool bDisabled) {
            // Loaded from a manifest resource next to the Chart type, then kept until Dispose.
            if (this.checkBitmap == null) {
                this.checkBitmap = new Bitmap(typeof(Chart), "Res.Check.png");
            }
            // The disabled glyph goes through a colour matrix whose translation row adds
            // GrayText's channels. A black pixel comes out as GrayText, and brighter pixels move
            // toward white.
            if (bDisabled) {
                ImageAttributes ia = new ImageAttributes();
                ColorMatrix cm = new ColorMatrix();
                Color grayText = SystemColors.GrayText;
                cm.Matrix40 = grayText.R / (float)255;
                cm.Matrix41 = grayText.G / (float)255;
                cm.Matrix42 = grayText.B / (float)255;
                ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                // The ImageAttributes overload needs the destination as a rectangle, unlike the
                // plain branch below.
                gx.DrawImage(
                    this.checkBitmap,
                    new Rectangle(
                        x + (cx - 7) / 2,
                        y + (cy - 6) / 2,
                        7, 6
                    ),
                    7 * (int)kind, 0, 7, 6,
                    GraphicsUnit.Pixel,
                    ia
                );
                ia.Dispose();

            } else {
                // The enabled glyph is drawn unscaled at the centred point, cut from the same 7x6
                // source cell.
                gx.DrawImage(
                    this.checkBitmap,
                    x + (cx - 7) / 2,
                    y + (cy - 6) / 2,
                    new Rectangle(
                        7 * (int)kind, 0, 7, 6
                    )
                );
            }
        }

        /// <summary>
        /// Builds a linear gradient from color0 to color2 across the rectangle. A non-empty color1
        /// adds a middle stop at 50%. The caller owns and must dispose the brush.
        /// </summary>
        private static Brush CreateShadowBrush(bool vertical, int x, int y, int cx, int cy, Color color0, Color color1, Color color2) {
            Rectangle fill = new Rectangle(x, y, cx, cy);
            LinearGradientBrush gradient = new LinearGradientBrush(fill, color0, color2, vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal);
            // An empty middle colour leaves a plain two-colour gradient.
            if (!color1.IsEmpty) {
                ColorBlend myBlend = new ColorBlend(3);
                myBlend.Colors = new Color[] { 
                                        color0, 
                                        color1,
                                        color2};
                myBlend.Positions = new float[] { 0.0f, .50f, 1.0f };
                gradient.InterpolationColors = myBlend;
            }
            return gradient;
        }

        /// <summary>
        /// Fills a button or check panel and, unless bNoBorder is set, outlines it with penPush.
        /// Brushes created here are disposed at the end, while cached instance brushes are not.
        /// </summary>
        private void BackPanel(IGraphicsEx gx, int x, int y, int cx, int cy, bool bHilite, bool bPushed, bool bNoBorder) {
            bool bDisposeBrush = false;
            Brush brush;
            // Pushed beats highlighted, which beats plain. The plain case has no third colour, so
            // it becomes a solid fill of colorMenuStrip2.
            if (this.colors != SortOrder.Ascending) {
                Color c1, c2, c3;
                if (bPushed) {
                    c1 = this.colorSelBack1a;
                    c2 = this.colorSelStroke1a;
                    c3 = this.colorSelBack2a;
                } else if (bHilite) {
                    c1 = this.colorSelBack1;
                    c2 = this.colorSelStroke1;
                    c3 = this.colorSelBack2;
                } else {
                    c1 = this.colorMenuStrip2;
                    c2 = Color.Empty;
                    c3 = Color.Empty;
                }
                // Every brush made in this branch is new, so it is marked for disposal.
                bDisposeBrush = true;
                if (!c3.IsEmpty) {
                    brush = CreateShadowBrush(true, x, y, cx, cy, c1, c2, c3);
                } else {
                    brush = new SolidBrush(c1);
                }
            } else {
                // Cached brushes: control colour when not highlighted, selection when highlighted,
                // pushed when highlighted and pressed.
                if (!bHilite) {
                    brush = this.bshCtl;
                } else if (!bPushed) {
                    brush = this.bshSel;
                } else {
                    brush = this.bshPushed;
                }
            }
            gx.FillRectangle(brush, x, y, cx, cy);
            // DrawRectangle with the same size as the fill reaches one pixel past the filled area
            // on the right and bottom.
            if (!bNoBorder) {
                gx.DrawRectangle(this.penPush, x, y, cx, cy);
            }
            // Only brushes made in this call are disposed. The cached ones stay valid for the next
            // panel.
            if (bDisposeBrush) {
                brush.Dispose();
            }
        }

        /// <summary>
        /// Renders one icon-height band of the strip, full width, into a new bitmap through ia. The
        /// caller owns the bitmap.
        /// </summary>
        private Bitmap GetImage(Image imageStrip, ImageAttributes ia) {
            int w = this.imageStrip.Size.Width;
            Rectangle rSrc = new Rectangle(0, 0, w, this.hImage);
            Bitmap bmp = new Bitmap(w, this.hImage);
            Graphics g = Graphics.FromImage(bmp);
            g.DrawImage(imageStrip, rSrc, 0, 0, w, this.hImage, GraphicsUnit.Pixel, ia);
            g.Dispose();
            return bmp;
        }


        /// <summary>
        /// Installs a one-entry remap table on ia that replaces c1 with c2 when images are drawn.
        /// </summary>
        private static void SetColorMap(ImageAttributes ia, System.Drawing.Color c1, System.Drawing.Color c2) {
            ColorMap[] map = new ColorMap[] { new ColorMap() };
            map[0].OldColor = c1;
            map[0].NewColor = c2;
            ia.SetRemapTable(map);
        }


        /// <summary>
        /// Draws icon cell x from the strip into r, scaled to screen size, using cached attributes
        /// for the requested kind. Faded adds a second pass of the colour-keyed copy.
        /// </summary>
        private void PaintImage(IGraphicsEx gx, ref Rectangle r, int x, PaintImageKind imgType) {
            // Fading applies only when the paint style has the fade flag. Otherwise Faded becomes
            // Normal.
            if (imgType == PaintImageKind.Faded && (this.paintStyle & fadeImagesStyle) == 0) {
                imgType = PaintImageKind.Normal;
            }

            // Attributes are built once per kind and reused on later calls.
            ImageAttributes ia = iaImages[(int)imgType];
            if (ia == null) {
                ColorMatrix colorMatrix = null;
                ia = new ImageAttributes();
                // Normal matches no case, so it gets plain attributes without a matrix.
                switch (imgType) {
                    // Identity colours with alpha scaled to 0.75, so the icon is drawn at
                    // three-quarters opacity.
                    case PaintImageKind.Faded:
                        colorMatrix = new ColorMatrix();
                        colorMatrix.Matrix00 = 1f;
                        colorMatrix.Matrix11 = 1f;
                        colorMatrix.Matrix22 = 1f;
                        colorMatrix.Matrix33 = 0.75f;
                        colorMatrix.Matrix44 = 1f;
                        break;
                    // Each output channel receives the same weighted sum of R, G and B, so colour
                    // turns to grey. Alpha is then halved.
                    case PaintImageKind.Grayscale:
                        colorMatrix = new ColorMatrix(new float[][] {
                            new float[] { 0.3f, 0.3f, 0.3f, 0f, 0f },
                            new float[] { 0.59f, 0.59f, 0.59f, 0f, 0f },
                            new float[] { 0.11f, 0.11f, 0.11f, 0f, 0f },
                            new float[] { 0f, 0f, 0f, 1f, 0f, 0f },
                            new float[] { 0f, 0f, 0f, 0f, 1f, 0f },
                            new float[] { 0f, 0f, 0f, 0f, 0f, 1f }
                        });
                        colorMatrix.Matrix33 = 0.5f;
                        break;
                }
                // A matrix kind also makes sure slot 0 exists, because the faded overlay draws
                // with iaImages[0].
                if (colorMatrix != null) {
                    ia.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    // Slot 0 is the plain (no matrix) entry, created here only if no Normal draw
                    // has happened yet.
                    if (iaImages[0] == null) {
                        iaImages[0] = new ImageAttributes();
                    }
                }
                iaImages[(int)imgType] = ia;
            }

            // The destination size is scaled from logical units. The source stays one wImage x
            // hImage cell at offset x.
            Rectangle rDest = r;
            rDest.Width = ScaleInfoBase.LogicalToScreen(r.Width);
            rDest.Height = ScaleInfoBase.LogicalToScreen(r.Height);
            gx.DrawImage(this.imageStrip, rDest, x, 0, this.wImage, this.hImage, GraphicsUnit.Pixel, ia);

            // The faded pass draws the keyed copy over the translucent icon, using the plain
            // attributes.
            if (imgType == PaintImageKind.Faded) {
                // SetColorKey makes every colour between black and the given upper colour
                // transparent in the copy. The copy is built once per strip.
                if (this.bmpIconCopy == null) {
                    ImageAttributes iaKey = new ImageAttributes();
                    iaKey.SetColorKey(Color.Black, Color.FromArgb(255, 255, 248));
                    this.bmpIconCopy = GetImage(this.imageStrip, iaKey);
                    iaKey.Dispose();
                }
                gx.DrawImage(this.bmpIconCopy, rDest, x, 0, this.wImage, this.hImage, GraphicsUnit.Pixel, iaImages[0]);
            }
        }

        /// <param name="power">from 0 (white) to 255 (color)</param>
        private static Color CieXYZGray(Color c, int power) {
            // Blends c toward white by power out of 255. R = 100 with power 128 gives 100 * 128 /
            // 255 = 50, plus 127, which is 177. Power 0 gives white, and 255 gives c.
            return Color.FromArgb(
                c.R * power / 255 + 255 - power,
                c.G * power / 255 + 255 - power,
                c.B * power / 255 + 255 - power
            );
        }


        /// <summary>
        /// Solid brush of the CieXYZGray blend. The caller must dispose it.
        /// </summary>
        private static SolidBrush CieXYZGrayBrush(Color color, int power) {
            return new SolidBrush(
                CieXYZGray(color, power)
            );
        }

        /// <summary>
        /// Rebuilds c from its RGB channels only, giving a fully opaque colour with no name.
        /// </summary>
        private static Color rgb3(Color c) {
            int R = c.R;
            int G = c.G;
            int B = c.B;
            return Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// Integer values index iaImages: Normal 0, Faded 1, Grayscale 2.
        /// </summary>
        private enum PaintImageKind : int {
            Normal,
            Faded,
            Grayscale,
            Highlighted
        }
    }
}
