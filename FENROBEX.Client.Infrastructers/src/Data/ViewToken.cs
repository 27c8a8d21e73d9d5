/*
 * Identifies a view by its code and the name of the region it targets, and carries toolbar
 * settings and a security action as extra data. Equality and hashing use only the region name and
 * view code. Two tokens that differ only in toolbar settings or security action therefore compare
 * equal and share a hash slot.
 */
using System;
using FENROBEX.Data.Permissions.Enums;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class ViewToken : IEquatable<ViewToken>
    {
        public string ViewCode { get; private set; }
        public string RegionName { get; private set; }
        /// <summary>
        /// This can be replaced after construction, and it takes no part in equality.
        /// </summary>
        public ToolbarSettings ToolbarSettings { get; set; }

        public SecurityActions SecurityAction { get; private set; }

        public ViewToken(string code, string regionName, ToolbarSettings toolbarSettings, SecurityActions action = SecurityActions.DisplayView)
        {
            this.ViewCode = code;
            this.RegionName = regionName;
            this.ToolbarSettings = toolbarSettings;
            this.SecurityAction = action;
        }

        public bool Equals(ViewToken other)
        {
            if (other == null)
                return false;

            return this.RegionName == other.RegionName && this.ViewCode == other.ViewCode;
        }

        public override bool Equals(object other)
        {
            if (other == null)
                return false;
            ViewToken remoteObj = other as ViewToken;
            if (remoteObj == null)
                return false;
            return this.Equals(remoteObj);
        }

        public override int GetHashCode()
        {
            // The two string hashes are combined with XOR. A null RegionName or ViewCode throws
            // NullReferenceException here, whereas Equals compares null strings without error.
            return this.RegionName.GetHashCode() ^ this.ViewCode.GetHashCode();
        }
    }
}
