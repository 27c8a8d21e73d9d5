/*
 * Derives a file's start timestamp from its file name alone and returns it only through the out
 * parameter, leaving the FileRecord untouched. It tries two dash-separated layouts in turn. The
 * first has a date in the second part and an HH?mm time in the fourth. The second has a contiguous
 * ddMMyyyy date and an HHmmss time in the second and third parts. If both attempts throw, the
 * result stays PQZDateTime.MinValue.
 */
using TelroLor;
using System;
using System.IO;

namespace FENROBEX.Data.File
{
    /// <summary>
    /// PQZip dosyalari haricindeki dosyalar icin helper metotlar
    /// </summary>
    public static class BralevexPQFileUtils
    {
        /// <summary>
        /// Dosyalarda bulunan baslangic saatlerinden FileRecord lari set eder
        /// </summary>
        /// <param name="file"></param>
        /// <param name="creationDataTime"></param>
        public static void GetCreationDate(FileRecord file, out PQZDateTime creationDataTime)
        {
            // Preset so the caller gets MinValue whenever both attempts fail, since the inner
            // catch swallows every exception.
            creationDataTime = PQZDateTime.MinValue;
            var fileName = Path.GetFileName(file.FullName);
            try
            {
                string[] parts = fileName.Split('-');
                // The first layout expects mm?dd?yy in the second dash part, with one separator
                // character at offsets 2 and 5 that is skipped.
                string sDate = parts[1];
                int month = int.Parse(sDate.Substring(0, 2));
                int day = int.Parse(sDate.Substring(3, 2));
                // Two-digit years are offset by 2000, so 7 becomes 2007; this layout has no
                // seconds, so they are set to 0 below.
                int year = 2000 + int.Parse(sDate.Substring(6, 2));
                string sTime = parts[3];
                int hour = int.Parse(sTime.Substring(0, 2));
                int minute = int.Parse(sTime.Substring(3, 2));
                creationDataTime = new PQZDateTime(year, month, day, hour, minute, 0);
            }
            catch
            {
                //FNDAT-10052016-09280005-QVB6.4
                //ddmmyyyy format
                try
                {
                    string[] parts = fileName.Split('-');
                    // Fallback layout: 8 digits split 2+2+4 into day, month and four-digit year,
                    // then the third dash part gives hour, minute and second as 2+2+2 digits.
                    string sDate = parts[1];
                    int day = int.Parse(sDate.Substring(0, 2));
                    int month = int.Parse(sDate.Substring(2, 2));
                    int year = int.Parse(sDate.Substring(4, 4));
                    string sTime = parts[2];
                    int hour = int.Parse(sTime.Substring(0, 2));
                    int minute = int.Parse(sTime.Substring(2, 2));
                    int second = int.Parse(sTime.Substring(4, 2));
                    creationDataTime = new PQZDateTime(year, month, day, hour, minute, second);
                }
                catch
                {
                }
            }
        }
    }
}
