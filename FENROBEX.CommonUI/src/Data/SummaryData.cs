/*
 * Minimum, maximum, average and nominal of one series. A new instance has nominal 1 and zeros
 * elsewhere, while Clear sets the three values to NaN.
 */
using System;
using FENROBEX.CommonUI.Data;

namespace FENROBEX.CommonUI.Data
{
    public class SummaryData:IItemData, ICloneable
    {
        public Single Min;
        public Single Max;
        public Single Avg;
        public Single Nominal;

        public SummaryData()
        {
            Nominal = 1.0f;
        }

        /// <summary>
        /// clear
        /// </summary>
        public void Clear()
        {
            Min = Single.NaN;
            Max = Single.NaN;
            Avg = Single.NaN;
            Nominal = 1f;
        }

        public object Clone()
        {
            // A shallow copy is enough here because every field is a float.
            return this.MemberwiseClone();
        }
    }
}
