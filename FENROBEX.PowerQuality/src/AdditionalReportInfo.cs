using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.AdditionalInfo;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality
{
    /// <summary>
    /// General additional info that used when building an Excel report.
    /// </summary>
    public class AdditionalReportInfo : AdditionalCommonInfo
    {
        /// <summary>
        /// Show a bar with the measurement data availability statistic.
        /// </summary>
        public bool IsShowDataAvailability { get; set; }

        /// <summary>
        /// Set true to omit the Excel report image.
        /// </summary>
        public bool IsOmitReportImage { get; set; }

        /// <summary>
        /// Set true to omit the Excel report footer chapter.
        /// </summary>
        public bool IsOmitReportFooter { get; set; }

        /// <summary>
        /// Footer tag in compliance XML (to get it's additional info - configurations from "XXXXXXXXXXXXXXXXXXXXX") and put it's additional info in configurations.
        /// For example, we can specify configuration file path here to build custom footer from code and add it's configurations to the Excel report.
        /// </summary>
        /// <remarks>CODE. Gen. Replace. 08.10.2014.BUG 29129 "Allow to specify path of a custom footer in compliance additional info".</remarks>
        public string FooterTag { get; set; }

        /// <summary>
        /// Configurations for footer, specified in specific footer of code or additional info ("XXXXXXXXXXXXXXXXXXXXX"), placed in compliance XML.
        /// </summary>
        /// <remarks>CODE. Gen. Replace. 08.10.2014.BUG 29129 "Allow to specify path of a custom footer in compliance additional info".</remarks>
        public ConfigurationParameterAndValueContainer ConfigurationForFooter { get; set;  }

        //Can be used in the future to store additional info about specific chapter. This further info - additional.
        //Any additional parameters can be added..
        /// <summary>
        /// Personal additional info for chapters for some concrete PRMs supported by this chapters.
        /// </summary>
        public Dictionary<string, AdditionalReportChapterInfo> PrmCodeToAdditionalInfoMap { get; set; }
        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="isShowDataAvailability">Show a bar with the measurement data availability statistic.</param>
        /// <param name="isOmitReportFooter">Omit the report footer.</param>
        /// <param name="isOmitReportImage">Omit the report image.</param>
        /// <param name="numOfMinorTicksInTrend">Number of the minor ticks in trends.</param>
        /// <param name="footerTag">Footer tag in compliance XML (to get it's additional info - configurations from "XXXXXXXXXXXXXXXXXXXXX") 
        /// and put it's additional info in configurations.</param>
        /// <param name="configurationForFooter">Configurations for footer, specified in specific footer of code or additional info.</param>
        public AdditionalReportInfo(bool isShowDataAvailability, bool isOmitReportFooter, bool isOmitReportImage, short numOfMinorTicksInTrend, string footerTag,
            ConfigurationParameterAndValueContainer configurationForFooter) : base(numOfMinorTicksInTrend)
        {
           
            // The map is created before the properties are set so that a freshly built object can
            // be written without a null check; the parser replaces it with its own map afterwards.
            PrmCodeToAdditionalInfoMap = new Dictionary<string, AdditionalReportChapterInfo>();

            // Only plain assignment follows, with no check: a null footer tag or null footer
            // configuration is stored as given, and the writer then leaves those elements out.
            IsShowDataAvailability = isShowDataAvailability;
            IsOmitReportImage = isOmitReportImage;
            IsOmitReportFooter = isOmitReportFooter;
            FooterTag = footerTag;
            // The footer configuration is only written when the footer tag is also set and the
            // container holds at least one entry, so a configuration without a tag does not
            // survive a write and read.
            ConfigurationForFooter = configurationForFooter;
        }
    }
}
