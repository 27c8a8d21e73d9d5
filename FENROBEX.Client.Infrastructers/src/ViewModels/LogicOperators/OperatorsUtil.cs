/*
 * Turns a custom-event operator value into a BitmapImage by switching on the value and passing a
 * fixed relative resource path to IfrastructuresUtils.LoadImageFromApplicationBin. Nothing is
 * cached, so each call returns a newly loaded image. The class keeps no state, so one instance can
 * serve any number of lookups.
 */
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Events.Enums;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.Infrastructers.ViewModels.LogicOperators
{
    /// <summary>
    /// Maps each custom-event operator to its icon; an image is loaded from the application folder
    /// on every call.
    /// </summary>
    public class OperatorsUtil
    {

        public OperatorsUtil()
        {
        }


        /// <summary>
        /// Eight operators have cases but only six distinct image files are used, because the
        /// rounding variants reuse the plain between icons.
        /// </summary>
        public BitmapImage GetOperatorImage(CustomEventOperatorEnum operatorName)
        {
            switch (operatorName)
            {
                case CustomEventOperatorEnum.Less:
                    // Each path is relative to the application folder and uses a backslash
                    // separator, so renaming a resource file affects only the case that names it.
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorLess.png");
                case CustomEventOperatorEnum.Greater:
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorGreater.png");
                case CustomEventOperatorEnum.LTE:
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorLessOrEqual.png");
                case CustomEventOperatorEnum.GTE:
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorGreaterOrEqual.png");
                case CustomEventOperatorEnum.IsBetween:
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorIsBetween.png");
                case CustomEventOperatorEnum.IsNotBetween:
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorIsNotBetween.png");
                // IsBetweenWithRound shares the IsBetween icon.
                case CustomEventOperatorEnum.IsBetweenWithRound:
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorIsBetween.png");
                // IsNotBetweenWithRound reuses the IsNotBetween file, so replacing that image
                // changes the icon of both operators.
                case CustomEventOperatorEnum.IsNotBetweenWithRound:
                    return IfrastructuresUtils.LoadImageFromApplicationBin(@"Resources_FENROBEX.Client.Infrastructers\OperatorIsNotBetween.png");
                // Operators not listed, including the plain comparisons beyond these, get no
                // image, so callers must handle null.
                default:
                    return null;
            }
        }
    }
}
