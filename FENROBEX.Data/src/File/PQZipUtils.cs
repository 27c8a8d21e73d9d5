/*
 * Reads timestamps, durations and numeric indexes out of file and directory names in several
 * prefix-based naming schemes, and measures how much two time ranges overlap. Each name parser
 * strips one leading '/' and splits on '_', or on '_' and '.' for indexes. It then branches on the
 * first part and reads digits at fixed offsets, catching any exception and turning it into
 * MinValue, Zero, -1 or false. GetCreationDate chains these: the record's own CreationTime first,
 * then GetTSFromDirectory for folders, then TryGetDateTimeFromFileName for files. The only shared
 * state is the read-only SEPERATE_CHARS array.
 */
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace FENROBEX.Data.File
{
    /// <summary>
    /// Has static methods to extract additional data from PQZIp files
    /// </summary>
    public class PQZipUtils
    {
        #region External
        /// <summary>
        /// Determines whether the file is a PQZIP file or not based on its name
        /// </summary>
        public static bool IsPQZIPFileName(String FileName)
        {
            // The comparison ignores case through ToUpperInvariant, so .pqz and .PqZip both match.
            // A null name makes GetExtension return null, and the exception that follows is caught
            // as false.
            try
            {
                String extension = Path.GetExtension(FileName).ToUpperInvariant();
                if (extension == ".PQZIP" ||
                    extension == ".PQZ")
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the given string to obtain a date time object. 
        /// </summary>
        public static bool TryGetDateTimeFromFileName(string Name, out PQZDateTime DT, out PQZTimeSpan Duration)
        {
            try
            {
                // An empty name throws here and ends in the catch, returning false.
                if (Name[0] == '/')
                {
                    Name = Name.Substring(1);
                }
                // The PQZIP layout is "PQZIP", then an 8-digit yyyyMMdd date up to the first '_',
                // then an HHmmss time up to the next '_'. The prefix test ignores case and only
                // accepts the prefix at the start of the name.
                if (Name.ToUpperInvariant().StartsWith("PQZIP"))
                {
                    int indexOfPQZIP = Name.ToUpperInvariant().IndexOf("PQZIP");
                    int seperatorIndex = Name.IndexOf("_");
                    String sDate = Name.Substring(indexOfPQZIP + 5, seperatorIndex - (indexOfPQZIP + 5));
                    Name = Name.Substring(seperatorIndex + 1, Name.Length - (seperatorIndex + 1));
                    seperatorIndex = Name.IndexOf("_");
                    // A name with no second '_' makes IndexOf return -1 and Substring throw, so
                    // the method returns false.
                    String sTime = Name.Substring(0, seperatorIndex);
                    int year = int.Parse(sDate.Substring(0, 4));
                    int month = int.Parse(sDate.Substring(4, 2));
                    int day = int.Parse(sDate.Substring(6, 2));
                    int hour = int.Parse(sTime.Substring(0, 2));
                    int minute = int.Parse(sTime.Substring(2, 2));
                    int second = int.Parse(sTime.Substring(4, 2));
                    DT = new PQZDateTime(year, month, day, hour, minute, second);
                    // PQZIP names carry no length, so the duration is Zero.
                    Duration = PQZTimeSpan.Zero;
                }
                else
                {
                    // Drops any directory part and the extension, so the last '_' part holds no
                    // extension text.
                    Name = Path.GetFileNameWithoutExtension(Name);
                    String[] parts = Name.Split('_');
                    String sPrefix = parts[0];
                    // The prefix match is exact and case-sensitive, so "df" falls to default.
                    switch (sPrefix)
                    {
                        case "DF":
                            // DF: parts[2] is a hex FILETIME value that DateTime.FromFileTimeUtc
                            // turns into UTC. parts[1] is ignored and the duration is fixed at 3
                            // hours.
                            DT = new PQZDateTime(DateTime.FromFileTimeUtc(Int64.Parse(parts[2], System.Globalization.NumberStyles.HexNumber)));
                            Duration = PQZTimeSpan.FromHours(3);
                            break;
                        case "EF":
                        case "G4k":
                            {
                            // EF and G4k: parts[2] is one 17-digit field read as yyyyMMddHHmmss
                            // plus 3 millisecond digits, with a fixed 3-hour duration.
                            int year1 = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[2].Substring(8, 2));
                            int minute = int.Parse(parts[2].Substring(10, 2));
                            int second = int.Parse(parts[2].Substring(12, 2));
                            int milliSecond = int.Parse(parts[2].Substring(14, 3));
                            DT = new PQZDateTime(year1, month, day, hour, minute, second, milliSecond);
                            Duration = PQZTimeSpan.FromHours(3);
                            }
                            break;
                        case "FF":
                        {
                            // FF: the date is in parts[2], HHmmss in parts[3], milliseconds in
                            // parts[4] taken as they are, and a whole-second duration in parts[5].
                            // The name therefore needs at least six '_' parts.
                            int year = int.Parse(parts[2].Substring(0, 4));
                            int month = int.Parse(parts[2].Substring(4, 2));
                            int day = int.Parse(parts[2].Substring(6, 2));
                            int hour = int.Parse(parts[3].Substring(0, 2));
                            int minute = int.Parse(parts[3].Substring(2, 2));
                            int second = int.Parse(parts[3].Substring(4, 2));
                            int milliSecond = int.Parse(parts[4]);
                            DT = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                            int duration = int.Parse(parts[5]);
                            Duration = PQZTimeSpan.FromSeconds(duration);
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
                            // Same fields as FF, but parts[4] is divided by 1000 with integer
                            // division, so 123456 becomes 123. The duration may be fractional, and
                            // double.Parse follows the current culture's decimal separator.
                            int milliSecond = int.Parse(parts[4]) / 1000;
                            DT = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                            double duration = double.Parse(parts[5]);
                            Duration = PQZTimeSpan.FromSeconds(duration);
                            break;
                        }
                        // Unknown prefixes return false without throwing.
                        default:
                            DT = PQZDateTime.MinValue;
                            Duration = PQZTimeSpan.Zero;
                            return false;
                    }
                }
            }
            catch
            {
                // Any index, format or range failure above ends here with the same reset outputs
                // as the default case.
                DT = PQZDateTime.MinValue;
                Duration = PQZTimeSpan.Zero;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the given string to obtain a date time object.
        /// For DF and FF names.
        /// </summary>
        public static bool TryGetInfoFromFileName(string Name, out PQZDateTime DT, out PQZTimeSpan Duration, out int Index, out string fileExtension)
        {
            try
            {
                if (Name[0] == '/')
                {
                    Name = Name.Substring(1);
                }
                // Colons are removed before FileInfo sees the name, so a time written as 12:34:56
                // becomes 123456 and the fixed offsets below still apply.
                if (Name.Contains(":"))
                {
                    Name = Name.Replace(":", "");
                }
                FileInfo fi = new FileInfo(Name);
                // The extension keeps its leading dot and is set for every layout, including PQZIP
                // names.
                fileExtension = fi.Extension;
                if (Name.ToUpperInvariant().StartsWith("PQZIP"))
                {
                    int indexOfPQZIP = Name.ToUpperInvariant().IndexOf("PQZIP");
                    int seperatorIndex = Name.IndexOf("_");
                    String sDate = Name.Substring(indexOfPQZIP + 5, seperatorIndex - (indexOfPQZIP + 5));
                    Name = Name.Substring(seperatorIndex + 1, Name.Length - (seperatorIndex + 1));
                    seperatorIndex = Name.IndexOf("_");
                    String sTime = Name.Substring(0, seperatorIndex);
                    int year = int.Parse(sDate.Substring(0, 4));
                    int month = int.Parse(sDate.Substring(4, 2));
                    int day = int.Parse(sDate.Substring(6, 2));
                    int hour = int.Parse(sTime.Substring(0, 2));
                    int minute = int.Parse(sTime.Substring(2, 2));
                    int second = int.Parse(sTime.Substring(4, 2));
                    DT = new PQZDateTime(year, month, day, hour, minute, second);
                    Duration = PQZTimeSpan.Zero;
                    // PQZIP names carry no index, so 0 is reported.
                    Index = 0;
                }
                else
                {
                    Name = Path.GetFileNameWithoutExtension(Name);
                    String[] parts = Name.Split('_');
                    String sPrefix = parts[0];
                    switch (sPrefix)
                    {
                        case "DF":
                            DT = new PQZDateTime(DateTime.FromFileTimeUtc(Int64.Parse(parts[2], System.Globalization.NumberStyles.HexNumber)));
                            Duration = PQZTimeSpan.FromHours(3);
                            // The index is the last '_' part of the name without its extension, so
                            // "..._7.ext" gives 7. A non-numeric last part throws and the method
                            // returns false.
                            Index = int.Parse(parts[parts.Length - 1]);
                            break;
                        case "EF":
                        case "G4k":
                            {
                                int year = int.Parse(parts[2].Substring(0, 4));
                                int month = int.Parse(parts[2].Substring(4, 2));
                                int day = int.Parse(parts[2].Substring(6, 2));
                                int hour = int.Parse(parts[2].Substring(8, 2));
                                int minute = int.Parse(parts[2].Substring(10, 2));
                                int second = int.Parse(parts[2].Substring(12, 2));
                                int milliSecond = int.Parse(parts[2].Substring(14, 3));
                                DT = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                                Duration = PQZTimeSpan.FromHours(3);
                                Index = int.Parse(parts[parts.Length - 1]);
                                }
                            break;
                        case "FF":
                            {

                                int year = int.Parse(parts[2].Substring(0, 4));
                                int month = int.Parse(parts[2].Substring(4, 2));
                                int day = int.Parse(parts[2].Substring(6, 2));
                                int hour = int.Parse(parts[3].Substring(0, 2));
                                int minute = int.Parse(parts[3].Substring(2, 2));
                                int second = int.Parse(parts[3].Substring(4, 2));
                                int milliSecond = int.Parse(parts[4]);
                                DT = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                                int duration = int.Parse(parts[5]);
                                Duration = PQZTimeSpan.FromSeconds(duration);
                                Index = Index = int.Parse(parts[parts.Length - 1]);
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
                                int milliSecond = int.Parse(parts[4]) / 1000;
                                DT = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
                                double duration = double.Parse(parts[5]);
                                Duration = PQZTimeSpan.FromSeconds(duration);
                                // F2 to F4 accept a decorated last part. "12(1)" is cut at '(' to
                                // "12". Any other text of three or more characters loses its last
                                // two characters, so "12ab" becomes "12". Anything shorter, or
                                // still non-numeric, fails.
                                if (!int.TryParse(parts[parts.Length - 1], out Index))
                                {
                                    if (parts[parts.Length - 1].Length >= 3)
                                    {
                                        string tempPartNumber = string.Empty;
                                        if (parts[parts.Length - 1].Contains("("))
                                        {
                                            tempPartNumber = parts[parts.Length - 1].Remove(parts[parts.Length - 1].IndexOf("("), parts[parts.Length - 1].Length - (parts[parts.Length - 1].IndexOf("(")));
                                        }
                                        else
                                            tempPartNumber = parts[parts.Length - 1].Remove(parts[parts.Length - 1].Length - 2, 2);
                                        if (!int.TryParse(tempPartNumber, out Index))
                                        {
                                            // These failure paths also clear fileExtension,
                                            // matching the catch below.
                                            DT = PQZDateTime.MinValue;
                                            Duration = PQZTimeSpan.Zero;
                                            Index = 0;
                                            fileExtension = null;
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        DT = PQZDateTime.MinValue;
                                        Duration = PQZTimeSpan.Zero;
                                        Index = 0;
                                        fileExtension = null;
                                        return false;
                                    }
                                }
                                break;
                            }
                        default:
                            DT = PQZDateTime.MinValue;
                            Duration = PQZTimeSpan.Zero;
                            Index = 0;
                            // Unlike the other failure paths, this one leaves fileExtension
                            // holding the value read from FileInfo.
                            return false;
                    }
                }
            }
            catch
            {
                DT = PQZDateTime.MinValue;
                Duration = PQZTimeSpan.Zero;
                Index = 0;
                fileExtension = null;
                return false;
            }
            return true;
        }

		/// <summary>
		/// Dosya ismi'den index bulma
		/// <para>If index not found then returns -1</para>
		/// </summary>
		public static int GetIndexFromFile(string Name)
		{
			try
			{
				if (Name[0] == '/') Name = Name.Substring(1);
				// Splitting on '_' and '.' makes the extension its own part. For other prefixes,
				// the second-to-last part is therefore the one just before the extension, so
				// "AB_x_y_42.ext" gives 42.
				string[] parts = Name.Split(SEPERATE_CHARS);
				string sIndex = string.Empty;
				int iIndex = -1;
				string sPrefix = parts[0];
				if (sPrefix == "EF"
					|| sPrefix == "FER"
					|| sPrefix == "DF"
					|| sPrefix == "FDR")
					sIndex = parts[3];
				else
					sIndex = parts[parts.Length - 2];
				// A non-numeric part or one outside int range gives -1. A name too short for the
				// chosen part is caught below, also giving -1.
				if (int.TryParse(sIndex, out iIndex))
				{
					return iIndex;
				}
				else
				{
					return -1;
				}
			}
			catch
			{
				return -1;
			}
		}

		public static PQZDateTime GetTSFromDirectory(string Name, out bool isStandardDirectoryPath)
		{
			// The flag starts true and is cleared only in the catch, and only for failures whose
			// Source lacks "TimeFormat".
			isStandardDirectoryPath = true;
			PQZDateTime creationDataTime;
			try
			{
				if (Name[0] == '/') Name = Name.Substring(1);
				string[] parts = Name.Split('_');
				string sPrefix = parts[0];

				#region PQZip dosyalari icin saat ve tarih bilgisi cikarma
				// FDR uses the same hex FILETIME field as DF file names.
				if (sPrefix == "FDR")
				{
					creationDataTime = new PQZDateTime(DateTime.FromFileTimeUtc(Int64.Parse(parts[2], System.Globalization.NumberStyles.HexNumber)));
				}

				else if (sPrefix == "FER")
				{
					// FER uses the same 17-digit field as EF file names.
					int year = int.Parse(parts[2].Substring(0, 4));
					int month = int.Parse(parts[2].Substring(4, 2));
					int day = int.Parse(parts[2].Substring(6, 2));
					int hour = int.Parse(parts[2].Substring(8, 2));
					int minute = int.Parse(parts[2].Substring(10, 2));
					int second = int.Parse(parts[2].Substring(12, 2));
					int milliSecond = int.Parse(parts[2].Substring(14, 3));
					creationDataTime = new PQZDateTime(year, month, day, hour, minute, second, milliSecond);
				}
				#endregion
				else
				{
					// Other names are read as a '/' path of year, month, day and hour segments,
					// such as y<yyyy>/m<MM>/d<dd>/<HH>, each optionally followed by '_' and more
					// text. Missing deeper segments default to month 1, day 1 and hour 0.
					string[] parts2 = Name.Split('/');
					int year = 1977;
					int month = 1;
					int day = 1;
					int hour = 0;
					if (parts2.Length > 0)
					{
						string[] wall = parts2[0].Split('_');
						// The y, m and d letter prefixes are optional, and only one leading letter
						// is removed.
						if (wall[0].StartsWith("y")) wall[0] = wall[0].Remove(0, 1);
						year = int.Parse(wall[0]);
						if (wall.Length > 1)
						{
							int monthOrDay;
							int.TryParse(wall[1], out monthOrDay);
						}
					}
					if (parts2.Length > 1)
					{
						string[] mail = parts2[1].Split('_');
						if (mail[0].StartsWith("m")) mail[0] = mail[0].Remove(0, 1);
						month = int.Parse(mail[0]);
					}
					if (parts2.Length > 2)
					{
						string[] day1 = parts2[2].Split('_');
						if (day1[0].StartsWith("d")) day1[0] = day1[0].Remove(0, 1);
						day = int.Parse(day1[0]);
					}
					if (parts2.Length > 3)
					{
						hour = int.Parse(parts2[3].Split('_')[0]);
					}
					// Minutes and seconds are 0 for every path-based directory.
					creationDataTime = new PQZDateTime(year, month, day, hour, 0, 0);
				}
			}
			catch (Exception ex)
			{
				// Exception.Source names the application or object that raised the error. When it
				// contains "TimeFormat", the path is still reported as standard even though the
				// returned time is MinValue.
				if (!ex.Source.Contains("TimeFormat"))
				{
					isStandardDirectoryPath = false;
				}
				creationDataTime = PQZDateTime.MinValue;
			}
			return creationDataTime;
		}

		/// <summary>
		/// Dosya ismi'den index'in validate edilmesi.
		/// <para>2147483647 dan buyuk ve negative index kabul edilmez !</para>
		/// </summary>
		public static bool ValidateIndex(string Name)
		{
			try
			{
				if (Name[0] == '/') Name = Name.Substring(1);
				// Chooses the index part exactly as GetIndexFromFile does, so both methods check
				// the same part of a name.
				string[] parts = Name.Split(SEPERATE_CHARS);
				string sIndex = string.Empty;
				long iIndex;
				string sPrefix = parts[0];
				if (sPrefix == "EF"
					|| sPrefix == "FER"
					|| sPrefix == "DF"
					|| sPrefix == "FDR")
					sIndex = parts[3];
				else
					sIndex = parts[parts.Length - 2];

				// Parsing as long lets values beyond int range be rejected explicitly.
				// "3000000000" parses but returns false, as does "-5". Text too large even for a
				// long fails TryParse and also returns false.
				if (long.TryParse(sIndex, out iIndex))
				{
					if (iIndex > 2147483647 || iIndex < 0)
					{
						return false;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Klasor ismi'den index bulma
		/// <para>If index not found then returns -1</para>
		/// </summary>
		public static int GetIndexFromDirectory(string Name)
		{
			try
			{
				if (Name[0] == '/') Name = Name.Substring(1);
				string[] parts = Name.Split(SEPERATE_CHARS);
				// The index is the last part after splitting on '_' and '.', so "FDR_a_b_12" gives
				// 12 and "x_1.5" gives 5.
				string sIndex = parts[parts.Length - 1];
				int iIndex = -1;
				if (int.TryParse(sIndex, out iIndex))
				{
					return iIndex;
				}
				else
				{
					return -1;
				}
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Used by the three index methods; including '.' is what puts a file extension into its
		/// own part.
		/// </summary>
		static readonly char[] SEPERATE_CHARS = new char[] { '_', '.' };
		#endregion

		#region Internal
		/// <summary>
		/// Returns how long two ranges overlap. When a start is not before its end, that end moves
		/// forward one day, treating the range as crossing midnight. So main 22:00 to 02:00 on one
		/// date spans 4 hours, and equal start and end spans 24 hours. Ranges that only touch, one
		/// ending as the other starts, give Zero.
		/// </summary>
		public static PQZTimeSpan GetIntersection(PQZDateTime mainStart, PQZDateTime mainEnd, PQZDateTime intervalStart, PQZDateTime intervalEnd)
		{
			if (mainStart >= mainEnd)
				mainEnd += PQZTimeSpan.FromDays(1);
			if (intervalStart >= intervalEnd)
				intervalEnd += PQZTimeSpan.FromDays(1);
			// Disjoint ranges are handled first, then containment in either direction, so what
			// reaches the else overlaps at one edge only.
			if (intervalStart >= mainEnd || intervalEnd <= mainStart)
			{
				return PQZTimeSpan.Zero;
			}
			else if (intervalStart >= mainStart && intervalEnd <= mainEnd)
			{
				return intervalEnd - intervalStart;
			}
			else if (intervalStart <= mainStart && intervalEnd >= mainEnd)
			{
				return mainEnd - mainStart;
			}
			else
			{
				PQZDateTime start = intervalStart;
				PQZDateTime end = intervalEnd;
				// Example: main 10:00 to 12:00 and interval 11:00 to 13:00. The interval starts
				// inside main and ends after it, so the overlap runs from 11:00 to 12:00, one
				// hour.
				if (mainStart <= intervalStart && intervalStart < mainEnd && intervalEnd >= mainEnd)
				{
					start = intervalStart;
					end = mainEnd;
				}
				else if (intervalStart < mainStart && intervalEnd > mainStart && intervalEnd <= mainEnd)
				{
					start = mainStart;
					end = intervalEnd;
				}
				return end - start;
			}
		}

		/// <summary>
		/// Returns the duration of directory time between its start and end.
		/// </summary>
		/// <param name="Name"></param>
		/// <returns></returns>
		public static PQZTimeSpan GetDirectoryDuration(string Name, out PQZDateTime EndDateTime)
		{
			// EndDateTime starts at MaxValue and is replaced only after a path-based name parses
			// in full. FDR, FER and failed names therefore leave MaxValue with a Zero duration.
			PQZTimeSpan duration = PQZTimeSpan.Zero;
			EndDateTime = PQZDateTime.MaxValue;
			try
			{
				if (Name[0] == '/') Name = Name.Substring(1);
				string[] parts = Name.Split('_');
				string sPrefix = parts[0];

				if (sPrefix != "FDR" && sPrefix != "FER")
				{
					string[] parts2 = Name.Split('/');
					int year = 1977;
					int month = 1;
					int day = 1;
					int hour = 0;
					PQZDateTime end = PQZDateTime.MinValue;
					if (parts2.Length > 0)
					{
						string sYear = parts2[0].Split('_')[0];
						if (sYear.StartsWith("y")) sYear = sYear.Remove(0, 1);
						year = int.Parse(sYear);
						// With only a year, the range covers the whole year, up to January 1 of
						// the next year.
						end = new PQZDateTime(year + 1, 1, 1);
					}
					if (parts2.Length > 1)
					{
						string sMonth = parts2[1].Split('_')[0];
						if (sMonth.StartsWith("m")) sMonth = sMonth.Remove(0, 1);
						month = int.Parse(sMonth);
						// December rolls over to January of the next year, so a path ending in m12
						// lasts 31 days.
						if (month == 12)
						{
							end = new PQZDateTime(year + 1, 1, 1);
						}
						else
						{
							end = new PQZDateTime(year, month + 1, 1);
						}
					}
					if (parts2.Length > 2)
					{
						string sDay = parts2[2].Split('_')[0];
						if (sDay.StartsWith("d")) sDay = sDay.Remove(0, 1);
						day = int.Parse(sDay);
						// A day segment narrows the range to the 24 hours from that day's
						// midnight.
						end = new PQZDateTime(year, month, day);
						end += PQZTimeSpan.FromDays(1);
					}
					if (parts2.Length > 3)
					{
						hour = int.Parse(parts2[3].Split('_')[0]);
						end = new PQZDateTime(year, month, day);
						// An hour segment narrows the range to one hour, so hour 9 runs from 09:00
						// to 10:00.
						end += PQZTimeSpan.FromHours(hour + 1);
					}
					// start uses the same defaults as GetTSFromDirectory, so for a path-based name
					// it equals that method's result.
					PQZDateTime start = new PQZDateTime(year, month, day, hour, 0, 0);
					duration = end - start;
					EndDateTime = end;
				}
			}
			catch
			{
				duration = PQZTimeSpan.Zero;
			}
			return duration;
		}

		/// <summary>
		/// Dosya icin creationTime degerini geri dondurur. MinDate donmesi halinde FileName'den olusturmayi dene.
		/// </summary>
		/// <param name="file"></param>
		/// <param name="creationDataTime"></param>
		/// <param name="duration"></param>
		public static void GetCreationDate(FileRecord file, out PQZDateTime creationDataTime, out PQZTimeSpan duration, out bool insertToDBByForce)
		{
			duration = PQZTimeSpan.Zero;
			creationDataTime = PQZDateTime.MinValue;
			insertToDBByForce = false;
			// A real CreationTime on the record wins, and the name is not parsed at all.
			if (file.CreationTime != PQZDateTime.MinValue)
			{
				creationDataTime = file.CreationTime;
				return;
			}

			if (file.IsFolder)
			{
				bool isStandardDirectoryPath;
				// Folders are parsed as directory names and the standard-path flag is discarded.
				// Duration and insertToDBByForce keep their defaults even when parsing yields
				// MinValue.
				creationDataTime = PQZipUtils.GetTSFromDirectory(file.FullName, out isStandardDirectoryPath);
				return;
			}

			// The full name is passed in as it is. A PQZIP name is only recognised when it starts
			// the string after at most one leading '/', while the other layouts use only the
			// file-name part.
			if (!TryGetDateTimeFromFileName(file.FullName, out creationDataTime, out duration))
			{
				// An unparseable file name still returns MinValue and Zero, and only this flag
				// tells the caller to store the record anyway.
				insertToDBByForce = true;
			}
		}
		#endregion

	}
}
