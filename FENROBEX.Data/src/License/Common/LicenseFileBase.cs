/*
 * Holds the fields shared by license files and decides whether a license has expired and whether
 * two licenses match. LicenseGlobals supplies the current file version for each kind of license
 * and the default product descriptor. The base constructor fills OrderID, WebsiteOrderID,
 * MaintenanceInDays and ProductDescriptor with defaults, and DeviceLicenseFile sets
 * LicenseFileVersion in its own constructor.
 */
using System;
using System.ComponentModel;

namespace FENROBEX.Data.License.Common
{
    public abstract class LicenseFileBase
    {
        /// <summary>
        /// This runs before any derived constructor, so a derived class can override these
        /// defaults; LicenseFileVersion is still 0 at this point.
        /// </summary>
        public LicenseFileBase() 
        {
            OrderID = "";
            WebsiteOrderID = 1;
            MaintenanceInDays = 365;
            ProductDescriptor = LicenseGlobals.EmptyProductDescriptor;
        }

        [Description("License file version")]
        public int LicenseFileVersion { get; set; }
        public LicenseCustomerInfo CustomerInfo { get; set; }
        [Description("License time limit")]
        public LicenseTimeLimitType TimeLimitType { get; set; }
        public DateTime ExpiredDate { get; set; }
        [Description("License period (in days)")]
        public TimeSpan TimeValidity { get; set; }
        public DateTime FirstActivationTime { get; set; }
        public string OrderID { get; set; }
        public uint WebsiteOrderID { get; set; }
        public string ProductDescriptor { get; set; }
        [Description("Maintenance In Days")]
        public UInt32 MaintenanceInDays { get; set; }

        /// <summary>
        /// NoLimit never expires. Any other limit type compares ExpiredDate with the local current
        /// time, and an ExpiredDate equal to that time still counts as not expired.
        /// </summary>
        public bool IsLicenseExpired()
        {
            if (TimeLimitType == LicenseTimeLimitType.NoLimit)
            {
                return false;
            }
            else
            {
                DateTime dateToCompare = DateTime.Now;
                if (ExpiredDate < dateToCompare)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }            
        }        

        /// <summary>
        /// Only limit type, validity period, order IDs and maintenance days are compared; version,
        /// customer info, dates and product descriptor do not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is LicenseFileBase))
                return false;
            else
            {
                LicenseFileBase lic = (LicenseFileBase)obj;
                if (TimeLimitType != lic.TimeLimitType)
                {
                    return false;
                }

                if (TimeValidity != lic.TimeValidity)
                {
                    return false;
                }

                if (OrderID != lic.OrderID)
                {
                    return false;
                }

                if (WebsiteOrderID != lic.WebsiteOrderID)
                {
                    return false;
                }

                if (MaintenanceInDays != lic.MaintenanceInDays)
                {
                    return false;
                }
                return true;
            }
        }

        public override int GetHashCode()
        {
            return LicenseFileVersion.GetHashCode() ^ TimeLimitType.GetHashCode();
        }
    }

    /// <summary>
    /// The setters are private, so outside code can read these values but not change them.
    /// </summary>
    public static class LicenseGlobals
    {
        public static int CurrentLicenseFileVersionDevice { get; private set; } = 5;
        public static int CurrentLicenseFileVersionFENROBEX { get; private set; } = 8;
        public static int CurrentLicenseFileVersionNetworkPlan { get; private set; } = 1;
        public static int CurrentLicenseFileVersionPushServer { get; private set; } = 1;
        /// <summary>
        /// LicenseFileBase's constructor assigns this as the ProductDescriptor of every new
        /// license.
        /// </summary>
        public static string EmptyProductDescriptor { get; private set; } = "SDD-00-00000000-00-00-00-00-00-00-00-000-00-000";
    }
}
