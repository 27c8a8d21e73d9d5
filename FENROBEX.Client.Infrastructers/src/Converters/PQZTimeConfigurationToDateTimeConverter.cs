/*
 * Shows a FENROBEXValue<PQZDateTime> as a local DateTime and writes edits back. The value is held
 * as UTC and shifted by LocalizationSettings.Instance.UtcOffset in each direction. When Convert's
 * shift runs out of range, the result is pinned to the client's MAX or MIN control DateTime. Null
 * or unwrapped input shows the minimum control PQZ time after the same shift.
 */
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using TelroLor;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class PQZTimeConfigurationToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FENROBEXValue<PQZDateTime> fenrobexValue = value as FENROBEXValue<PQZDateTime>;
            DateTime result;

            try
            {
                if (fenrobexValue != null)
                {
                    result = LocalizationSettings.Instance.UtcOffset
                        .ConvertFromUTC(fenrobexValue.Value).DateTime;
                }
                else
                {
                    // Null or any object that is not a wrapped PQZDateTime shows the shifted
                    // MIN_CONTROL_PQZ_TIME.
                    result = LocalizationSettings.Instance.UtcOffset
                        .ConvertFromUTC(FENROBEXClientGlobals.MIN_CONTROL_PQZ_TIME).DateTime;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                if (fenrobexValue != null)
                {
                    // Only the exact PQZ maximum tick count maps to the maximum control date.
                    // Every other out-of-range value, including values near the maximum, maps to
                    // the minimum.
                    if (fenrobexValue.Value.TicksTelroLor == PQZDateTime.MaxValue.TicksTelroLor)
                    {
                        result = FENROBEXClientGlobals.MAX_CONTROL_DATETIME;
                    }
                    else
                    {
                        result = FENROBEXClientGlobals.MIN_CONTROL_DATETIME;
                    }
                }
                else
                {
                    // This branch runs when shifting MIN_CONTROL_PQZ_TIME itself goes out of
                    // range.
                    result = FENROBEXClientGlobals.MIN_CONTROL_DATETIME;
                }
            }
            catch (Exception)
            {
                // Any other failure also falls back to the minimum control date.
                result = FENROBEXClientGlobals.MIN_CONTROL_DATETIME;
            }


            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                DateTime currentDateTime = (DateTime)value;
                // If the UTC shift or the PQZDateTime construction throws, the error is swallowed.
                // The source then receives a value holding PQZDateTime.MinValue instead of staying
                // unchanged.
                PQZDateTime pqzDateTime = PQZDateTime.MinValue;

                try
                {
                    DateTime dateTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(currentDateTime);

                    pqzDateTime = new PQZDateTime(dateTime);
                }
                catch (Exception)
                { }


                // The result is tagged PQZTIME so it matches what Convert expects on the next
                // read.
                return new FENROBEXValue<PQZDateTime>(pqzDateTime, FENROBEXType.PQZTIME);
            }


            // A value that is not a DateTime comes back as a bare PQZDateTime, not a wrapped
            // FENROBEXValue.
            return PQZDateTime.MinValue;
        }


    }
}
