/*
 * Extracts start times, durations and index numbers from recording file names and directory paths
 * that follow several naming schemes, and measures how much two time ranges overlap. The file and
 * directory parsers each drop one leading '/' and then pick a layout by the first '_'-separated
 * token. They catch every exception and return a fallback instead: false, DateTime.MinValue,
 * TimeSpan.Zero or -1. The only shared state is the read-only separator array used by the two
 * index parsers.
 */
using System;
using System.IO;
namespace FENROBEX.Server.Common.PQZIP
{
    public static class PQZipUtils
    {
        /// <summary>
        /// Path.GetExtension includes the dot and this comparison is case-sensitive, so a name
        /// ending in ".pqzip" returns false.
        /// </summary>
        public static bool IsPQZIPFileName(string FileName)
        {
            if (Path.GetExtension(FileName) == ".PQZip") return true;
            return false;
        }
        /// <summary>
        /// Splitting on '.' as well as '_' makes the extension its own token, so an index just
        /// before the extension can be read as a separate token.
        /// </summary>
        private static readonly char[] SEPERATE_CHARS = new char[] { '_', '.' };

        /// <summary>
        /// Chooses a layout by name prefix and fills all three outputs on every path. An empty or
        /// null name fails at the first character access and ends in the catch block, which returns
        /// false.
        /// </summary>
        public static bool TryGetInfoFromFileName(string Name, out DateTime DT, out TimeSpan Duration, out int Index)
        {
            try
            {
                if (Name[0] == '/') Name = Name.Substring(1);
                // The prefix test ignores case, so "pqzip" and "PQZip" also take this branch.
                if (Name.ToUpperInvariant().StartsWith("PQZIP"))
                {
                    // Because the name starts with the prefix, FirstIndex is 0 here, so ThirdPart
                    // is the text from character 5 up to the first '_', expected as yyyyMMdd.
                    int FirstIndex = Name.ToUpperInvariant().IndexOf("PQZIP");
                    int SecondIndex = Name.IndexOf("_");
                    String ThirdPart = Name.Substring(FirstIndex + 5, SecondIndex - (FirstIndex + 5));
                    // Drops everything up to and including the first '_' so the next IndexOf finds
                    // the second one. If there is no second '_', IndexOf returns -1 and Substring
                    // throws, so names in this scheme need at least two underscores.
                    Name = Name.Substring(SecondIndex + 1, Name.Length - (SecondIndex + 1));
                    SecondIndex = Name.IndexOf("_");
                    String FourthPart = Name.Substring(0, SecondIndex);
                    int Y = Int32.Parse(ThirdPart.Substring(0, 4));
                    int MM = Int32.Parse(ThirdPart.Substring(4, 2));
                    int D = Int32.Parse(ThirdPart.Substring(6, 2));
                    int HH = Int32.Parse(FourthPart.Substring(0, 2));
                    int Mi = Int32.Parse(FourthPart.Substring(2, 2));
                    int SS = Int32.Parse(FourthPart.Substring(4, 2));
                    DT = new DateTime(Y, MM, D, HH, Mi, SS);
                    // Names in this scheme carry no duration or index, so both are reported as
                    // zero.
                    Duration = TimeSpan.Zero;
                    Index = 0;
                }
                else
                {
                    // Removing the extension first lets the last '_' token parse as a plain
                    // integer index.
                    Name = Path.GetFileNameWithoutExtension(Name);
                    String[] TempStrings = Name.Split(new char[] { '_' });
                    switch (TempStrings[0])
                    {
                        case "DF":
                            {
                                // The third token is a hexadecimal Windows file time, and the
                                // result has Kind Utc. The EF and FF branches build DateTimes with
                                // Kind Unspecified.
                                DT = DateTime.FromFileTimeUtc(Int64.Parse(TempStrings[2], System.Globalization.NumberStyles.HexNumber));
                                Duration = TimeSpan.FromHours(3);
                                Index = int.Parse(TempStrings[TempStrings.Length - 1]);
                                break;
                            }
                        case "EF":
                            {
                                // The third token packs 17 digits as yyyyMMddHHmmssfff. The last
                                // three digits are milliseconds.
                                int Y = Int32.Parse(TempStrings[2].Substring(0, 4));
                                int M = Int32.Parse(TempStrings[2].Substring(4, 2));
                                int D = Int32.Parse(TempStrings[2].Substring(6, 2));
                                int H = Int32.Parse(TempStrings[2].Substring(8, 2));
                                int Mi = Int32.Parse(TempStrings[2].Substring(10, 2));
                                int S = Int32.Parse(TempStrings[2].Substring(12, 2));
                                int MS = Int32.Parse(TempStrings[2].Substring(14, 3));
                                DT = new DateTime(Y, M, D, H, Mi, S, MS);
                                Duration = TimeSpan.FromHours(3);
                                Index = int.Parse(TempStrings[TempStrings.Length - 1]);
                                break;
                            }
                        case "FF":
                            {
                                // Date, time, milliseconds and duration sit in separate tokens.
                                // For example, tokens ..._yyyyMMdd_HHmmss_250_600_3 give 250 ms, a
                                // duration of 600 seconds (10 minutes) and index 3.
                                int Y = Int32.Parse(TempStrings[2].Substring(0, 4));
                                int M = Int32.Parse(TempStrings[2].Substring(4, 2));
                                int D = Int32.Parse(TempStrings[2].Substring(6, 2));
                                int Hr = Int32.Parse(TempStrings[3].Substring(0, 2));
                                int Mn = Int32.Parse(TempStrings[3].Substring(2, 2));
                                int Sc = Int32.Parse(TempStrings[3].Substring(4, 2));
                                int Ms = Int32.Parse(TempStrings[4]);
                                DT = new DateTime(Y, M, D, Hr, Mn, Sc, Ms);
                                int DurationTS = Int32.Parse(TempStrings[5]);
                                Duration = TimeSpan.FromSeconds(DurationTS);
                                Index = int.Parse(TempStrings[TempStrings.Length - 1]);
                                break;
                            }
                        default:
                            {
                                // An unknown prefix is not an exception, so it returns its own
                                // fallbacks here.
                                DT = DateTime.MinValue;
                                Duration = TimeSpan.Zero;
                                Index = 0;
                                return false;
                            }
                    }
                }
            }
            catch
            {
                // Reached on any parse, index or range failure, including an invalid calendar
                // value such as month 13.
                DT = DateTime.MinValue;
                Duration = TimeSpan.Zero;
                Index = 0;
                return false;
            }
            // Reached only after the PQZIP branch or one of the DF, EF and FF cases succeeds.
            return true;
        }

        /// <summary>
        /// Returns a directory's start time. FDR and FER names are parsed like the DF and EF file
        /// layouts. Any other name is read as a '/'-separated year/month/day/hour path, where each
        /// level uses the number before its first '_'. For example, "NNNN_x/3/14_y" gives month 3,
        /// day 14 and hour 0. Failures return DateTime.MinValue.
        /// </summary>
        public static DateTime GetTSFromDirectory(string Name)
        {
            try
            {
                if (Name[0] == '/') Name = Name.Substring(1);
                // This split is only used to read the first token, so the prefix is whatever comes
                // before the first '_'.
                String[] TempStrings = Name.Split(new char[] { '_' });

                switch (TempStrings[0])
                {
                    case "FDR":
                        {
                            return DateTime.FromFileTimeUtc(Int64.Parse(TempStrings[2], System.Globalization.NumberStyles.HexNumber));
                        }
                    case "FER":
                        {

                            int Y = Int32.Parse(TempStrings[2].Substring(0, 4));
                            int M = Int32.Parse(TempStrings[2].Substring(4, 2));
                            int D = Int32.Parse(TempStrings[2].Substring(6, 2));
                            int H = Int32.Parse(TempStrings[2].Substring(8, 2));
                            int Mi = Int32.Parse(TempStrings[2].Substring(10, 2));
                            int S = Int32.Parse(TempStrings[2].Substring(12, 2));
                            int MS = Int32.Parse(TempStrings[2].Substring(14, 3));

                            return new DateTime(Y, M, D, H, Mi, S, MS);
                        }
                }
                // Split always returns at least one element, so the year level is always parsed.
                String[] Strings = Name.Split(new char[] { '/' });

                int Year = 1977;
                // Levels that are absent keep the first month, the first day and hour 0, so a
                // year-only path maps to the start of that year.
                int Month = 1;
                int Day = 1;
                int Hour = 0;

                if (Strings.Length > 0)
                {
                    String[] YearString = Strings[0].Split(new char[] { '_' });
                    Year = Int32.Parse(YearString[0]);
                }
                if (Strings.Length > 1)
                {
                    String[] MonthString = Strings[1].Split(new char[] { '_' });
                    Month = Int32.Parse(MonthString[0]);
                }
                if (Strings.Length > 2)
                {
                    String[] DayString = Strings[2].Split(new char[] { '_' });
                    Day = Int32.Parse(DayString[0]);
                }
                if (Strings.Length > 3)
                {
                    String[] HourString = Strings[3].Split(new char[] { '_' });
                    Hour = Int32.Parse(HourString[0]);
                }

                return new DateTime(Year, Month, Day, Hour, 0, 0);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Works out the time span a directory level covers. The end is exclusive and goes to
        /// EndDateTime; the result is end minus start. Each deeper path level replaces the end
        /// computed for the level above it. FDR and FER names return zero and leave EndDateTime at
        /// MaxValue, as does any parse failure, because EndDateTime is only assigned once every
        /// step has succeeded.
        /// </summary>
        public static TimeSpan GetDirectoryDuration(string Name, out DateTime EndDateTime)
        {
            TimeSpan Duration = TimeSpan.Zero;
            EndDateTime = DateTime.MaxValue;
            try
            {
                if (Name[0] == '/') Name = Name.Substring(1);
                String[] TempStrings = Name.Split(new char[] { '_' });
                switch (TempStrings[0])
                {
                    case "FDR":
                    case "FER":
                        {
                            return Duration;
                        }
                }


                String[] Strings = Name.Split(new char[] { '/' });

                int Year = 1977;
                int Month = 1;
                int Day = 1;
                int Hour = 0;
                DateTime HourDateTime = DateTime.MinValue;

                if (Strings.Length > 0)
                {
                    String[] YearString = Strings[0].Split(new char[] { '_' });
                    Year = Int32.Parse(YearString[0]);

                    // For a year-only path the end is the next New Year, so the duration is 365 or
                    // 366 days.
                    HourDateTime = new DateTime(Year + 1, 1, 1);
                }
                if (Strings.Length > 1)
                {
                    String[] MonthString = Strings[1].Split(new char[] { '_' });
                    Month = Int32.Parse(MonthString[0]);
                    // December rolls over into January of the next year. For example, "Y/12" runs
                    // from December 1 to January 1 of Y+1, which is 31 days.
                    if (Month == 12)
                    {
                        HourDateTime = new DateTime(Year + 1, 1, 1);
                    }
                    else
                    {
                        HourDateTime = new DateTime(Year, Month + 1, 1);
                    }
                }
                if (Strings.Length > 2)
                {
                    String[] DayString = Strings[2].Split(new char[] { '_' });
                    Day = Int32.Parse(DayString[0]);
                    HourDateTime = new DateTime(Year, Month, Day);
                    // Adding a day instead of building day+1 lets the end roll into the next month
                    // or year.
                    HourDateTime += TimeSpan.FromDays(1);
                }
                if (Strings.Length > 3)
                {
                    String[] HourString = Strings[3].Split(new char[] { '_' });
                    Hour = Int32.Parse(HourString[0]);
                    // Adding Hour+1 hours to midnight gives the end of that hour. Hour 23 ends at
                    // midnight of the next day, so the duration is 1 hour.
                    HourDateTime = new DateTime(Year, Month, Day) + TimeSpan.FromHours(Hour + 1);
                }

                DateTime MainDateTime = new DateTime(Year, Month, Day, Hour, 0, 0);
                Duration = HourDateTime - MainDateTime;

                EndDateTime = HourDateTime;
            }
            catch
            {
                Duration = TimeSpan.Zero;
            }
            return Duration;
        }

        /// <summary>
        /// Returns the length of overlap between two time ranges. A range whose end is not after
        /// its start is taken to cross midnight, and 24 hours are added to its end. For example,
        /// main 22:00–02:00 becomes 22:00–02:00 the next day, and an interval 23:00–01:00 inside it
        /// returns 2 hours.
        /// </summary>
        public static TimeSpan GetIntersection(DateTime mainStart, DateTime mainEnd, DateTime intervalStart, DateTime intervalEnd)
        {
            if (mainStart >= mainEnd) mainEnd += new TimeSpan(24, 0, 0);
            if (intervalStart >= intervalEnd) intervalEnd += new TimeSpan(24, 0, 0);

            // Ranges that are disjoint or only touch at an endpoint share no time.
            if (intervalStart >= mainEnd || intervalEnd <= mainStart) return TimeSpan.Zero;

            // This line covers an interval lying entirely inside the main range; the next line
            // covers the main range lying entirely inside the interval.
            if (intervalStart >= mainStart && intervalEnd <= mainEnd) return intervalEnd - intervalStart;
            if (intervalStart <= mainStart && intervalEnd >= mainEnd) return mainEnd - mainStart;

            DateTime startDT = intervalStart;
            DateTime endDT = intervalEnd;

            // This handles a partial overlap on the right. For example, main 08:00–12:00 and
            // interval 10:00–14:00 clip to 10:00–12:00, which is 2 hours.
            if (mainStart <= intervalStart && intervalStart < mainEnd && intervalEnd >= mainEnd)
            {
                startDT = intervalStart;
                endDT = mainEnd;
            }
            else if (intervalStart < mainStart && intervalEnd > mainStart && intervalEnd <= mainEnd)
            {
                startDT = mainStart;
                endDT = intervalEnd;
            }

            return endDT - startDT;
        }

        /// <summary>
        /// Reads an index token from a file name split on '_' and '.'. The EF, FER, DF and FDR
        /// layouts use the fourth token. Any other name uses the token just before the last one, so
        /// "name_7.PQZip" gives 7. A non-numeric token, too few tokens or an empty name returns -1.
        /// </summary>
        public static int GetIndexFromFile(String Name)
        {
            try
            {
                if (Name[0] == '/') Name = Name.Substring(1);
                String[] TempStrings = Name.Split(SEPERATE_CHARS);
                String Region;
                switch (TempStrings[0])
                {
                    case "EF":
                    case "FER":
                    case "DF":
                    case "FDR":
                        {
                            Region = TempStrings[3];
                            break;
                        }
                    default:
                        {
                            Region = TempStrings[TempStrings.Length - 2];
                            break;
                        }
                }
                int Index;
                if (Int32.TryParse(Region, out Index))
                {
                    return Index;
                }
                return -1;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the last token after splitting on '_' and '.' when it is an integer, so "dir_5"
        /// gives 5. Otherwise it returns -1, including when the name ends in a non-numeric
        /// extension.
        /// </summary>
        public static int GetIndexFromDirectory(string Name)
        {
            try
            {
                if (Name[0] == '/') Name = Name.Substring(1);
                String[] TempStrings = Name.Split(SEPERATE_CHARS);

                int Index;
                if (Int32.TryParse(TempStrings[TempStrings.Length - 1], out Index))
                {
                    return Index;
                }
                return -1;
            }
            catch
            {
                return -1;
            }
        }
    }
}
