/*
 * Builds a fixed set of DevExpress report control styles once, in the static constructor, and
 * keeps them in a dictionary keyed by StyleTypeEnum for report code to look up. Each private
 * builder creates a new XRControlStyle with its own Name and a few visual properties, and the
 * constructor adds them in a fixed order. Because the dictionary is filled only there, every
 * caller receives the same style instances, so changing a property on a looked-up style changes it
 * for all later users. The class also exposes three series colours as a public array.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.UI;

namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
{
    /// <summary>
    /// 该类包含报表所用到的样式
    /// </summary>
    public static class CustomStyles
    {
        /// <summary>
        /// 存储所有的样式
        /// </summary>
        public static Dictionary<StyleTypeEnum, XRControlStyle> ControlStyleContainer { get; private set; }

        /// <summary>
        /// 曲线Y1的颜色
        /// </summary>
        public static Color[] SeriesColorArray = new Color[]{
         Color.FromArgb(128, 0, 0),
         Color.FromArgb(0, 128, 0),
         Color.FromArgb(0, 0, 128),
        };
     

        /// <summary>
        /// 静态构造函数,生成所有的样式
        /// </summary>
        static CustomStyles()
        {
            // The private setter means this dictionary is assigned only here, and it is filled
            // before any member of the class can be used.
            ControlStyleContainer = new Dictionary<StyleTypeEnum, XRControlStyle>();

            //与报表主题有关的样式
            ControlStyleContainer.Add(StyleTypeEnum.EvenRowsStyle, EvenStyleTableReport()); //偶数行
            // Dictionary.Add throws on a duplicate key, and inside a static constructor that
            // surfaces as a TypeInitializationException on first use, so each enum value may be
            // added only once.
            ControlStyleContainer.Add(StyleTypeEnum.OddRowsStyle, OddStyleTableReport());  //奇数行
            // The header is white text on black, with the same full borders and centred text as
            // the row styles.
            ControlStyleContainer.Add(StyleTypeEnum.TableHeaderStyle, TableHeaderStyle()); //表头格式
            // The three result styles differ only in text colour (green, red, dark orange) and set
            // no back colour.
            ControlStyleContainer.Add(StyleTypeEnum.TablePassResultStyle,TablePassResultStyle());  //Pass的结果,字体为绿色
            ControlStyleContainer.Add(StyleTypeEnum.TableFailResultStyle,TableFailResultStyle());   //fail的结果，字体为红色
            ControlStyleContainer.Add(StyleTypeEnum.TableFailByTargetResultStyle, TableFailByTargetResultStyle());   //fail的结果，字体为深橙色

            //Title的样式
            ControlStyleContainer.Add(StyleTypeEnum.TitleStyle, TitleStyleReport()); //标题样式
            // The title styles set only a font (10 pt versus 8 pt bold Arial), leaving borders,
            // alignment and colours unset.
            ControlStyleContainer.Add(StyleTypeEnum.DateTitleStyle, DateTitleStyleReport()); //日期标题样式

        }

        /// <summary>
        /// 表格@偶数行@的样式
        /// </summary>
        /// <returns></returns>
        private static XRControlStyle EvenStyleTableReport()
        {
            // Each builder gives its style a distinct Name: Even, Odd, TitleStyle, DateTitleStyle,
            // FENROBEXTableHeader, Pass, Fail and FailByTarget.
            XRControlStyle newControlStyle = new XRControlStyle { Name = "Even" };
            newControlStyle.BackColor = Color.White;
            newControlStyle.Borders = BorderSide.All;
            newControlStyle.TextAlignment = TextAlignment.MiddleCenter;
            return newControlStyle;
        }
        /// <summary>
        /// 表格@奇数行@的样式
        /// </summary>
        /// <returns></returns>
        private static XRControlStyle OddStyleTableReport()
        {
            XRControlStyle newControlStyle = new XRControlStyle { Name = "Odd" };
            // This differs from the even-row style only in its LightSteelBlue back colour against
            // White, which gives alternating bands when the two are applied to consecutive rows.
            newControlStyle.BackColor = Color.LightSteelBlue;
            newControlStyle.Borders = BorderSide.All;
            newControlStyle.TextAlignment = TextAlignment.MiddleCenter;
            return newControlStyle;
        }
        /// <summary>
        /// Title的样式
        /// </summary>
        /// <returns></returns>
        private static XRControlStyle TitleStyleReport()
        {
            XRControlStyle newControlStyle = new XRControlStyle() { Name = "TitleStyle" };
            newControlStyle.Font = new Font("Arial", 10, FontStyle.Bold);
            return newControlStyle;
        }

        /// <summary>
        /// DateTitle的样式
        /// </summary>
        /// <returns></returns>
        private static XRControlStyle DateTitleStyleReport()
        {
            XRControlStyle newControlStyle = new XRControlStyle() { Name = "DateTitleStyle" };
            newControlStyle.Font = new Font("Arial", 8, FontStyle.Bold);
            return newControlStyle;
        }
        /// <summary>
        /// 表头的样式
        /// </summary>
        /// <returns></returns>
        private static XRControlStyle TableHeaderStyle()
        {
            XRControlStyle newControlStyle = new XRControlStyle { Name = "FENROBEXTableHeader" };
            newControlStyle.ForeColor = Color.White;
            newControlStyle.BackColor = Color.Black;
            newControlStyle.TextAlignment = TextAlignment.MiddleCenter;
            newControlStyle.Borders = BorderSide.All;
            return newControlStyle;
        }

        /// <summary>
        /// The result builders produce a style with full borders and centred text, so a cell using
        /// one keeps the layout of the row styles.
        /// </summary>
        private static XRControlStyle TablePassResultStyle()
        {
            XRControlStyle newControlStyle = new XRControlStyle {Name = "Pass"};
            newControlStyle.ForeColor = Color.Green;
            newControlStyle.Borders = BorderSide.All;
            newControlStyle.TextAlignment = TextAlignment.MiddleCenter;
            return newControlStyle;
        }

        private static XRControlStyle TableFailResultStyle()
        {
            XRControlStyle newControlStyle = new XRControlStyle { Name = "Fail" };
            newControlStyle.ForeColor = Color.Red;
            newControlStyle.Borders = BorderSide.All;
            newControlStyle.TextAlignment = TextAlignment.MiddleCenter;
            return newControlStyle;
        }

        /// <summary>
        /// The object initializer here gives the same result as the separate property assignments
        /// in the other builders.
        /// </summary>
        private static XRControlStyle TableFailByTargetResultStyle()
        {
            XRControlStyle newControlStyle = new XRControlStyle
            {
                Name = "FailByTarget",
                ForeColor = Color.DarkOrange,
                Borders = BorderSide.All,
                TextAlignment = TextAlignment.MiddleCenter
            };
            return newControlStyle;
        }
    }
 
}
