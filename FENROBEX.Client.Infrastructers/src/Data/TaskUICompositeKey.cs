/*
 * Immutable pair of type code and version used as a value key; equality compares both strings
 * ordinally, and the hash XORs their hashes.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Translator;
using System;


namespace FENROBEX.Client.Infrastructers.Data
{
    public struct TaskUICompositeKey : IEquatable<TaskUICompositeKey>
    {
        public readonly String TaskUITypeCode;
        public readonly String TaskUITVersion;

        public TaskUICompositeKey(String taskUITypeCode,String taskUITVersion)
        {
            this.TaskUITypeCode = taskUITypeCode;
            this.TaskUITVersion = taskUITVersion;
        }

        public bool Equals(TaskUICompositeKey other)
        {
            if (other.TaskUITypeCode != this.TaskUITypeCode)
                return false;
            if (other.TaskUITVersion != this.TaskUITVersion)
                return false;
            return true;
        }
        public override int GetHashCode()
        {
            return this.TaskUITypeCode.GetHashCode() ^ this.TaskUITVersion.GetHashCode();
        }

        /// <summary>
        /// Concatenates with no separator: ("AB","1") and ("A","B1") both print "AB1" though the
        /// keys are not equal.
        /// </summary>
        public override string ToString()
        {
            return this.TaskUITypeCode + this.TaskUITVersion.ToString();
        }
    }
}
