namespace DravoTec.WebForms.Internal {
    using System.Drawing;
    using System.Windows.Forms;

    public sealed partial class PaintXP {
        /// <summary>
        /// Takes the selection, pushed and menu colours and the brushes and pen made from them
        /// from the system's professional colour table. For a menu the shared menu painting
        /// (brushes, font and text gap) is rebuilt as well.
        /// </summary>
        public void SyncSystem(bool menu, CommandStyles cmdStyle) {
            DisposeSystem();
            fMenuMode = menu;

            colorSelBack1 = ProfessionalColors.ButtonSelectedGradientBegin;
            colorSelStroke1 = ProfessionalColors.ButtonSelectedBorder;
            colorSelBack2 = ProfessionalColors.ButtonSelectedGradientEnd;
            colorSelBack1a = ProfessionalColors.ButtonPressedGradientBegin;
            colorSelStroke1a = ProfessionalColors.ButtonPressedBorder;
            colorSelBack2a = ProfessionalColors.ButtonPressedGradientEnd;
            colorMenuBack1 = ProfessionalColors.ToolStripGradientBegin;
            colorMenuStroke1 = ProfessionalColors.ToolStripGradientMiddle;
            colorMenuBack2 = ProfessionalColors.ToolStripGradientEnd;
            colorMenuStrip1 = ProfessionalColors.ImageMarginGradientBegin;
            colorMenuStrip2 = ProfessionalColors.ImageMarginGradientEnd;

            bshSel = new SolidBrush(ProfessionalColors.ButtonSelectedHighlight);
            bshPushed = new SolidBrush(ProfessionalColors.ButtonPressedHighlight);
            bshCtl = new SolidBrush(SystemColors.Control);
            penPush = new Pen(ProfessionalColors.ButtonPressedBorder);

            if (menu) {
                cmdPaintXpMenu.Dispose();
                cmdPaintXpMenu.brushBack = new SolidBrush(ProfessionalColors.ToolStripDropDownBackground);
                cmdPaintXpMenu.brushText = SystemBrushes.MenuText;
                cmdPaintXpMenu.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
                cmdPaintXpMenu.fontText = (Font != null) ? Font : commandUi.MenuFont;
                cmdPaintXpMenu.xGapText = wGap + gapSeparator;
                cmdPaintXpMenu.cmdStyle = cmdStyle;
                cmdPaintXpMenu.imageGap = gapImage;
                xGapTextDropDownMenuXP = cmdPaintXpMenu.xGapText;
            }
        }
    }
}
