/*
 * Records a logged-in user (name, UTC login time, source, URL, IsMe flag and source type) and
 * round-trips it through a '#'-separated string. ToString writes six fields in the order UserName,
 * ticks, Source, URL, IsMe, SourceType, and the string constructor reads that same layout back.
 */
using FENROBEX.Data.Permissions.Enums;
using System;

namespace FENROBEX.Data.Permissions
{
    public class LoggedUser
    {
        public string UserName { get; set; } = "";
        public DateTime UTCLoggedFrom { get; set; } = DateTime.MinValue;
        public string Source { get; set; } = "";
        public string URL { get; set; } = "";



        public LoggedUser()
        {
          
        }
       
        /// <summary>
        /// Fields missing from a short string keep their defaults. With two to five parts, only
        /// UserName is set, plus UTCLoggedFrom if the ticks parse.
        /// </summary>
        public LoggedUser(string data)
        {
            string[] strs = data.Split('#');

            if(strs.Length > 1)
            {
                UserName = strs[0];
                if(Int64.TryParse(strs[1], out long value)) {
                    UTCLoggedFrom = new DateTime(value, DateTimeKind.Utc);
                }
                if(strs.Length > 5)
                {
                    Source = strs[2];
                    // URL is rebuilt from the middle parts, so it may contain '#' itself. With
                    // seven parts, strs[3] and strs[4] are rejoined as "a#b", and IsMe and
                    // SourceType still come from the last two parts.
                    URL = string.Join("#", strs, 3, strs.Length - 5);
                    bool IsMeValue = false;
                    if(!string.IsNullOrEmpty(strs[strs.Length - 2]))
                    {
                        bool.TryParse(strs[strs.Length - 2], out IsMeValue);
                    }
                    IsMe = IsMeValue;
                    LoggedUserSourceType LoggedUserSourceTypeValue = LoggedUserSourceType.Unknown;

                    if (!string.IsNullOrEmpty(strs[strs.Length - 1]))
                    {
                        // When parsing fails, Enum.TryParse resets the out value to the enum's
                        // default, so the Unknown start value survives only for an empty field.
                        Enum.TryParse(strs[strs.Length - 1], out LoggedUserSourceTypeValue);
                    }
                    SourceType = LoggedUserSourceTypeValue;


                }
            }
        }
        public bool IsMe { get; set; }
        public LoggedUserSourceType SourceType { get; set; }
        public override string ToString() => UserName + "#" + UTCLoggedFrom.Ticks.ToString() + "#" + Source + "#" + URL + "#" + IsMe.ToString() + "#" + SourceType.ToString();
    }
}
