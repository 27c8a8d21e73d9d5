namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    /// <summary>
    /// Identifies an item by its name and group
    /// </summary>
    public class Key
    {
        private string _Name;
        private string _Group;

        public Key(string name, string group)
        {
            _Name = name;
            _Group = group;
        }

        public virtual string Name
        {
            get { return _Name; }
        }

        public virtual string Group
        {
            get { return _Group; }
        }

        /// <summary>
        /// Returns the key as "Group.Name"
        /// </summary>
        public override string ToString()
        {
            // A null part becomes an empty string here. For example, the group "G" and a null name
            // give "G.".
            return _Group + "." + _Name;
        }
    }
}
