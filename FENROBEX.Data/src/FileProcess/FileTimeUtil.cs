/*
 * Reads a recording's start time, and where possible its length, from the underscore-separated
 * fields of a file name, with the first field choosing the layout. GetFileTime returns only the
 * start and falls back to the file system creation time when a field fails to parse.
 * TryGetFileTimeAndDuration handles more layouts and also parses the trailing part number, so a
 * malformed name fails. For unknown prefixes it tries a day, month, year, hour, minute, second
 * layout that ends in a duration read by TryGetFileDuration. No state is shared, so the methods
 * can be called in any order.
 */
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace FENROBEX.Data.FileProcess
{
    public class FileTimeUtil
    {
        /// <summary>
        /// Pqzip dosyalarina gore dosya zaman bilgisini dondurur
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public static PQZDateTime GetFileTime(FileInfo fileInfo)
        {
            try
            {
                // Only the last extension is removed before splitting, e.g.
                // "FF_a_20160510_092800_123_60_1.pqz" gives seven fields, with the date third and
                // the time fourth.
                string[] parts = Path.GetFileNameWithoutExtension(fileInfo.Name).Split('_');
                string sPrefix = parts[0];
                // Prefix matching is case-sensitive, and only DF, EF, FF and F2 are handled here;
                // F3, F4, G4k or "df" fall to the default and get MinValue.
                switch (sPrefix)
                {
                    case "DF":
                        // The third field is parsed as a hexadecimal count and handed to
                        // FromFileTimeUtc; a value outside that method's range throws and lands in
                        // the catch.
                        return new PQZDateTime(DateTime.FromFileTimeUtc(Int64.Parse(parts[2], System.Globalization.NumberStyles.HexNumber)));
                    case "EF":
                        {
                            // The start is a single field read as yyyyMMddHHmmssfff, which needs
                            // at least 17 characters, e.g. 20160510092800123 gives 2016-05-10
                            // 09:28:00.123; extra characters are ignored.
                            int year = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[2].Substring(8, 2));
                            int minute = int.Parse(parts[2].Substring(10, 2));
                            int second = int.Parse(parts[2].Substring(12, 2));
                            int milliSecond = int.Parse(parts[2].Substring(14, 3));
                            return new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                        }
                    case "FF":
                        {
                            // FF splits the start across the third and fourth fields as yyyyMMdd
                            // and HHmmss, e.g. 20160510 and 092800 give 2016-05-10 09:28:00.
                            int year = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[3].Substring(0, 2));
                            int minute = int.Parse(parts[3].Substring(2, 2));
                            int second = int.Parse(parts[3].Substring(4, 2));
                            // The fifth field is passed unchanged, so "123" stays 123; it is not
                            // divided by 1000 as on the F2-F4 path in PQZipUtils.
                            int milliSecond = int.Parse(parts[4]);
                            return new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                        }
                    case "F2":
                        {
                            int year = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[3].Substring(0, 2));
                            int minute = int.Parse(parts[3].Substring(2, 2));
                            int second = int.Parse(parts[3].Substring(4, 2));
                            // F2 here keeps the fifth field as milliseconds and microseconds; the
                            // sixth field holds the duration in seconds.
                            int milliSecond1 = int.Parse(parts[4].Substring(0, 3));
                            // A fifth field shorter than six characters throws here, and the
                            // method returns the creation time instead.
                            int milliSecond2 = int.Parse(parts[4].Substring(3, 3));
                            int milliSecond3 = int.Parse(parts[5]);
                            return new PQZDateTime(year, month, day, hour, minute, second, milliSecond1, milliSecond2, 0);
                        }
                    default:
                        // Unknown prefixes give MinValue, while parse failures fall back to the
                        // file's creation time.
                        return PQZDateTime.MinValue;
                }
            }
            catch
            {
                return new PQZDateTime(fileInfo.CreationTime);
            }
        }

        /// <summary>
        /// Getting file time and duration
        /// </summary>   
        /// <returns>returns true if reads successfuly.</returns>
        public static bool TryGetFileTimeAndDuration(FileInfo fileInfo, out PQZDateTime fileStartTime, out PQZTimeSpan fileDuration)
        {
            // Defaults are set before parsing, so the DF branch, which sets no duration, returns a
            // zero length rather than an assumed one.
            fileStartTime = PQZDateTime.MinValue;
            fileDuration = PQZTimeSpan.Zero;
            // status stays true unless an exception reaches the outer catch; every branch that is
            // not supported throws so that it lands there.
            bool status = true;
            try
            {
                string[] parts = Path.GetFileNameWithoutExtension(fileInfo.Name).Split('_');
                string sPrefix = parts[0];
                switch (sPrefix)
                {
                    case "DF":
                        DateTime t = DateTime.FromFileTimeUtc(Int64.Parse(parts[2], System.Globalization.NumberStyles.HexNumber));
                        fileStartTime = new PQZDateTime(t);
                        #region PartNumber
                        // Part numbers are parsed only so that a malformed name throws and is
                        // reported as failure; the value is not returned.
                        int partnumber = int.Parse(parts[parts.Length - 1]);
                        #endregion
                        break;
                    // G4k is not grouped with EF here, so a G4k name goes to the default layout.
                    case "EF":
                        {
                            int year = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[2].Substring(8, 2));
                            int minute = int.Parse(parts[2].Substring(10, 2));
                            int second = int.Parse(parts[2].Substring(12, 2));
                            int milliSecond = int.Parse(parts[2].Substring(14, 3));
                            fileStartTime = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                            // Unlike the PQZipUtils parser, EF here reads duration from the sixth
                            // field, so it needs at least six fields.
                            int duration = int.Parse(parts[5]);
                            fileDuration = PQZTimeSpan.FromSeconds(duration);
                            #region PartNumber
                            int partnumber1 = int.Parse(parts[parts.Length - 1]);
                            #endregion
                            break;
                        }
                    case "FF":
                        {
                            int year = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[3].Substring(0, 2));
                            int minute = int.Parse(parts[3].Substring(2, 2));
                            int second = int.Parse(parts[3].Substring(4, 2));
                            int milliSecond = int.Parse(parts[4]);
                            fileStartTime = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                            int duration = int.Parse(parts[5]);
                            fileDuration = PQZTimeSpan.FromSeconds(duration);
                            #region PartNumber
                            int partnumber2 = int.Parse(parts[parts.Length - 1]);
                            #endregion
                            break;
                        }
                    case "F4":
                    case "F3":
                    case "F2":
                        {
                            int year = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[3].Substring(0, 2));
                            int minute = int.Parse(parts[3].Substring(2, 2));
                            int second = int.Parse(parts[3].Substring(4, 2));
                            // The fifth field is split into two three-digit groups that are passed
                            // separately, e.g. 123456 gives 123 and 456; fewer than six characters
                            // throws.
                            int milliSecond1 = int.Parse(parts[4].Substring(0, 3));
                            int milliSecond2 = int.Parse(parts[4].Substring(3, 3));
                            fileStartTime = new PQZDateTime(year, month, day, hour, minute, second, milliSecond1, milliSecond2, 0);
                            // Duration must be whole seconds here; a fractional value fails the
                            // whole parse.
                            int duration = int.Parse(parts[5]);
                            fileDuration = PQZTimeSpan.FromSeconds(duration);
                            #region PartNumber
                            // A trailing "un" or anything from "(" on is removed before the part
                            // number is parsed.
                            if (parts[parts.Length - 1].EndsWith("un"))
                            {
                                parts[parts.Length - 1] = parts[parts.Length - 1].Remove(parts[parts.Length - 1].Length - 2, 2);
                            }
                            else if (parts[parts.Length - 1].Contains("("))
                            {
                                parts[parts.Length - 1] = parts[parts.Length - 1].Remove(parts[parts.Length - 1].IndexOf("("), parts[parts.Length - 1].Length - (parts[parts.Length - 1].IndexOf("(")));
                            }
                            // If the field both contains "(" and ends in "un", only "un" is
                            // removed, so "3(1)un" leaves "3(1)" and the parse throws, returning
                            // false.
                            int partnumber3 = int.Parse(parts[parts.Length - 1]);
                            #endregion
                            break;
                        }
                    default:
                        // Example of the fallback layout: "05_10_16_09_28_00_3600" puts the
                        // duration at index 6, so day 05, month 10 and year 16 give 2016-10-05
                        // 09:28:00, lasting one hour.
                        int durationIndex = 0;
                        if (parts.Length > 1)
                        {
                            try
                            {
                                // Unknown names are tried with duration as the last field, then as
                                // the one before it, to allow a trailing extra field.
                                durationIndex = parts.Length - 1;
                                // With a trailing field such as "x" after 3600, the last field
                                // fails and the one before it is used, so every date field is
                                // counted back from that position.
                                if (!TryGetFileDuration(parts[parts.Length - 1], out fileDuration))
                                {
                                    durationIndex = parts.Length - 2;
                                    if (!TryGetFileDuration(parts[parts.Length - 2], out fileDuration))
                                    {
                                        throw new NotSupportedException();
                                    }
                                }
                                // Fields before the duration are read as day, month, two-digit
                                // year, hour, minute, second, in that order.
                                int year = int.Parse(parts[durationIndex - 4]);
                                int month = int.Parse(parts[durationIndex - 5]);
                                // Six fields must come before the duration; with fewer, one of
                                // these indexes goes negative, and the throw ends in failure.
                                int day = int.Parse(parts[durationIndex - 6]);
                                int hour = int.Parse(parts[durationIndex - 3]);
                                int min = int.Parse(parts[durationIndex - 2]);
                                int sec = int.Parse(parts[durationIndex - 1]);
                                // Two-digit years above 75 are taken as 19xx, others as 20xx.
                                if (year > 75) year += 1900; else year += 2000;
                                fileStartTime = new PQZDateTime(year, month, day, hour, min, sec);
                                break;
                            }
                            catch
                            {
                                // Every failure in the fallback, including a non-numeric date
                                // field, becomes NotSupportedException, which the outer handler
                                // then catches.
                                throw new NotSupportedException();
                            }
                        }
                        else
                            throw new NotSupportedException();
                }
            }
            catch
            {
                status = false;
                // On failure the start falls back to the file's creation time, duration is zero
                // and false is returned.
                fileStartTime = new PQZDateTime(fileInfo.CreationTime);
                fileDuration = PQZTimeSpan.Zero;
            }
            return status;
        }

        /// <summary>
        /// If part has '(' sign then setted to cut.
        /// </summary>
        /// <param name="part"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static bool TryGetFileDuration(string part, out PQZTimeSpan duration)
        {
            // Zero is set before anything else, so every false return leaves a zero duration.
            duration = PQZTimeSpan.Zero;
            try
            {
                // Anything from "(" on is ignored, e.g. "3600(1)" gives one hour.
                if (part.Contains("("))
                    part = part.Substring(0, part.IndexOf("("));
                long value;
                // The count is whole seconds as a long, and a leading sign is accepted, so "-60"
                // parses. "1.5" fails, and so does the empty string left by a leading "(".
                if (!long.TryParse(part, out value))
                    return false;
                duration = PQZTimeSpan.FromSeconds(value);
                return true;
            }
            catch
            {
                // A null part throws on Contains and ends here with false.
                return false;
            }
        }
    }
}
