/*
 * Describes one logic operator entry with an image, a display name and its enum value.
 */
using FENROBEX.Data.Events.Enums;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.Infrastructers.ViewModels.LogicOperators
{
    public class OperatorItemViewModel
    {
        public BitmapImage OperatorImage { get; set; }
        public string OperatorName { get; set; }
        public CustomEventOperatorEnum OperatorEnum { get; set; }

        /// <summary>
        /// Two items are equal when their OperatorEnum values match, with image and name ignored.
        /// GetHashCode uses the same enum, so items behave consistently as dictionary keys and in
        /// set or list lookups.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is OperatorItemViewModel))
            {
                return false;
            }

            var oper = obj as OperatorItemViewModel;

            return oper.OperatorEnum == this.OperatorEnum;
        }

        public override int GetHashCode()
        {
            return this.OperatorEnum.GetHashCode();
        }
    }
}
