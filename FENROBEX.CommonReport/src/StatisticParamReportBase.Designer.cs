namespace FENROBEX.CommonReport
{

    public partial class StatisticParamReportBase : DevExpress.XtraReports.UI.XtraReport
    {
        #region Private Methods

        /// <summary>
        /// 更新谐波坐标轴
        /// </summary>
        /// <param name="diagram">坐标体</param>
        /// <param name="unitType">单位类型</param>
        /// <param name="chartTitle">图表标题</param>
        /// <param name="maxHarmonicNum">谐波次数</param>
        private static void UpdateAxisAppearenceHarmonic(DevExpress.XtraCharts.XYDiagram diagram, string unitType, string chartTitle, int maxHarmonicNum)
        {
            // title
            ((DevExpress.XtraCharts.Title)(((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).Title)).Text = chartTitle;
            ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            // axis y format
            ((DevExpress.XtraCharts.AxisLabel)(((DevExpress.XtraCharts.Axis2D)(diagram.AxisY)).Label)).TextPattern = "{V}" + unitType;
            //影响柱子大小
            float sideMarginsValue = 1;
            ((DevExpress.XtraCharts.Range)(((DevExpress.XtraCharts.AxisBase)(diagram.AxisX)).VisualRange)).SideMarginsValue = sideMarginsValue; 
            ((DevExpress.XtraCharts.ScaleGridOptionsBase)(((DevExpress.XtraCharts.AxisBase)(diagram.AxisX)).NumericScaleOptions)).GridSpacing = 1D;
            //小标签刻度设置
            ((DevExpress.XtraCharts.TickmarksBase)(((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).Tickmarks)).MinorVisible = false;
            //标签位置设置
            ((DevExpress.XtraCharts.ScaleGridOptionsBase)(((DevExpress.XtraCharts.AxisBase)(diagram.AxisX)).NumericScaleOptions)).GridOffset = 1D;
            
            if (25 == maxHarmonicNum)
            {
                // axis x labels
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("1"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("2"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("3"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("4"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("5"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("6"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("7"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("8"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("9"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("10"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("11"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("12"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("13"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("14"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("15"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("16"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("17"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("18"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("19"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("20"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("21"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("22"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("23"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("24"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("25"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[0].AxisValue = 1;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[1].AxisValue = 2;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[2].AxisValue = 3;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[3].AxisValue = 4;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[4].AxisValue = 5;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[5].AxisValue = 6;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[6].AxisValue = 7;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[7].AxisValue = 8;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[8].AxisValue = 9;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[9].AxisValue = 10;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[10].AxisValue = 11;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[11].AxisValue = 12;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[12].AxisValue = 13;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[13].AxisValue = 14;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[14].AxisValue = 15;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[15].AxisValue = 16;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[16].AxisValue = 17;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[17].AxisValue = 18;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[18].AxisValue = 19;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[19].AxisValue = 20;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[20].AxisValue = 21;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[21].AxisValue = 22;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[22].AxisValue = 23;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[23].AxisValue = 24;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[24].AxisValue = 25;
            }

            if (40 == maxHarmonicNum)
            {
                // axis x labels
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("1"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("2"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("3"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("4"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("5"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("6"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("7"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("8"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("9"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("10"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("11"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("12"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("13"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("14"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("15"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("16"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("17"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("18"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("19"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("20"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("21"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("22"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("23"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("24"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("25"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("26"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("27"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("28"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("29"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("30"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("31"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("32"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("33"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("34"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("35"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("36"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("37"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("38"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("39"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("40"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[0].AxisValue = 1;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[1].AxisValue = 2;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[2].AxisValue = 3;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[3].AxisValue = 4;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[4].AxisValue = 5;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[5].AxisValue = 6;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[6].AxisValue = 7;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[7].AxisValue = 8;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[8].AxisValue = 9;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[9].AxisValue = 10;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[10].AxisValue = 11;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[11].AxisValue = 12;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[12].AxisValue = 13;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[13].AxisValue = 14;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[14].AxisValue = 15;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[15].AxisValue = 16;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[16].AxisValue = 17;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[17].AxisValue = 18;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[18].AxisValue = 19;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[19].AxisValue = 20;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[20].AxisValue = 21;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[21].AxisValue = 22;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[22].AxisValue = 23;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[23].AxisValue = 24;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[24].AxisValue = 25;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[25].AxisValue = 26;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[26].AxisValue = 27;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[27].AxisValue = 28;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[28].AxisValue = 29;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[29].AxisValue = 30;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[30].AxisValue = 31;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[31].AxisValue = 32;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[32].AxisValue = 33;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[33].AxisValue = 34;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[34].AxisValue = 35;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[35].AxisValue = 36;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[36].AxisValue = 37;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[37].AxisValue = 38;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[38].AxisValue = 39;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[39].AxisValue = 40;
            }

            if (50 == maxHarmonicNum)
            {
                // axis x labels
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("1"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("2"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("3"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("4"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("5"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("6"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("7"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("8"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("9"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("10"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("11"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("12"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("13"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("14"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("15"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("16"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("17"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("18"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("19"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("20"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("21"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("22"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("23"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("24"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("25"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("26"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("27"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("28"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("29"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("30"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("31"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("32"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("33"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("34"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("35"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("36"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("37"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("38"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("39"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("40"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("41"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("42"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("43"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("44"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("45"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("46"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("47"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("48"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("49"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels.Add(new DevExpress.XtraCharts.CustomAxisLabel("50"));
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[0].AxisValue =1;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[1].AxisValue = 2;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[2].AxisValue = 3;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[3].AxisValue = 4;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[4].AxisValue = 5;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[5].AxisValue = 6;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[6].AxisValue = 7;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[7].AxisValue = 8;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[8].AxisValue = 9;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[9].AxisValue = 10;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[10].AxisValue = 11;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[11].AxisValue = 12;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[12].AxisValue = 13;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[13].AxisValue = 14;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[14].AxisValue = 15;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[15].AxisValue = 16;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[16].AxisValue = 17;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[17].AxisValue = 18;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[18].AxisValue = 19;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[19].AxisValue = 20;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[20].AxisValue = 21;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[21].AxisValue = 22;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[22].AxisValue = 23;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[23].AxisValue = 24;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[24].AxisValue = 25;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[25].AxisValue = 26;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[26].AxisValue = 27;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[27].AxisValue = 28;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[28].AxisValue = 29;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[29].AxisValue = 30;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[30].AxisValue = 31;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[31].AxisValue = 32;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[32].AxisValue = 33;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[33].AxisValue = 34;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[34].AxisValue = 35;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[35].AxisValue = 36;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[36].AxisValue = 37;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[37].AxisValue = 38;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[38].AxisValue = 39;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[39].AxisValue = 40;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[40].AxisValue = 41;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[41].AxisValue = 42;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[42].AxisValue = 43;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[43].AxisValue = 44;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[44].AxisValue = 45;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[45].AxisValue = 46;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[46].AxisValue = 47;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[47].AxisValue = 48;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[48].AxisValue = 49;
                ((DevExpress.XtraCharts.Axis2D)(diagram.AxisX)).CustomLabels[49].AxisValue = 50;
            }
        }
        #endregion
    }
}
