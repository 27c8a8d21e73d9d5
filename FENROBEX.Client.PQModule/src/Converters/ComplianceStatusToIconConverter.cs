/*
 * Converts a compliance result into a status icon loaded from the module resource folder under the
 * application bin. It groups the values like the foreground converter: fail, fail-by-target, both
 * pass variants and a not-defined icon for any other enum value. Input that is not a
 * ComplianceResultEnum returns null, so the image stays empty instead of showing the not-defined
 * icon. Only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.PowerQuality.Enums;

namespace FENROBEX.Client.PQModule.Converters
{
    public class ComplianceStatusToIconConverter : IValueConverter
    {
        /// <summary>
        /// Relative folder joined with each icon name through Path.Combine. For example, Fail
        /// resolves to Resources_FENROBEX.Client.PQModule\ComplianceFailIcon.png.
        /// </summary>
        private const string DEFAULT_RESOURCE_PATH = @"Resources_FENROBEX.Client.PQModule\";
        private const string PASS_ICON = "CompliancePassIcon.png";
        private const string FAIL_ICON = "ComplianceFailIcon.png";
        private const string FAIL_ICON_BY_TARGET = "ComplianceFailByTarget.png";
        private const string NOT_DEFINED_ICON = "ComplianceNotDefinedIcon.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ComplianceResultEnum)
            {
                ComplianceResultEnum tempCompResult = (ComplianceResultEnum)value;
                switch (tempCompResult)
                {
                    case ComplianceResultEnum.Fail:
                        return IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(DEFAULT_RESOURCE_PATH, FAIL_ICON));
                    case ComplianceResultEnum.FailByTargetComplianceNoAnalysis:
                        return IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(DEFAULT_RESOURCE_PATH, FAIL_ICON_BY_TARGET));
                    case ComplianceResultEnum.Pass:
                    case ComplianceResultEnum.PassByAssessedTimeNoAnalysis:
                        return IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(DEFAULT_RESOURCE_PATH, PASS_ICON));
                    default:
                        return IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(DEFAULT_RESOURCE_PATH, NOT_DEFINED_ICON));
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
