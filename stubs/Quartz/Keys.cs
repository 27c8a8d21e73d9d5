// Stand-in for Quartz.NET 2.x (with the 1.x members FENROBEX.DAL and FENROBEX.Scheduler call): the
// registry serves Quartz only from 3.x on, whose API differs. Keys that name jobs and triggers.
using System;

namespace Quartz.Util
{
    /// <summary>
    /// A name within a group; the group defaults to "DEFAULT". Two keys are equal when name and group are.
    /// </summary>
    [Serializable]
    public class Key<T>
    {
        public const string DefaultGroup = "DEFAULT";

        private readonly string name;
        private readonly string group;

        public Key(string name) : this(name, null)
        {
        }

        public Key(string name, string group)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name", "Name cannot be null.");
            }
            this.name = name;
            this.group = group ?? DefaultGroup;
        }

        public string Name
        {
            get { return name; }
        }

        public string Group
        {
            get { return group; }
        }

        public override string ToString()
        {
            return group + "." + name;
        }

        public override int GetHashCode()
        {
            return (31 * name.GetHashCode()) ^ group.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Key<T> other = obj as Key<T>;
            return other != null && other.GetType() == GetType() && other.name == name && other.group == group;
        }
    }

    /// <summary>
    /// Quartz 1.x name/group pair, as the job store hands them around. It converts to and from the
    /// 2.x trigger and job keys, so records filled by a 1.x store read as 2.x keys.
    /// </summary>
    [Serializable]
    public class Key : Key<Key>
    {
        public Key(string name, string group) : base(name, group)
        {
        }

        public static implicit operator TriggerKey(Key key)
        {
            return key == null ? null : new TriggerKey(key.Name, key.Group);
        }

        public static implicit operator JobKey(Key key)
        {
            return key == null ? null : new JobKey(key.Name, key.Group);
        }

        public static implicit operator Key(TriggerKey key)
        {
            return key == null ? null : new Key(key.Name, key.Group);
        }

        public static implicit operator Key(JobKey key)
        {
            return key == null ? null : new Key(key.Name, key.Group);
        }
    }
}

namespace Quartz
{
    [Serializable]
    public sealed class JobKey : Util.Key<JobKey>
    {
        public JobKey(string name) : base(name, null)
        {
        }

        public JobKey(string name, string group) : base(name, group)
        {
        }
    }

    [Serializable]
    public sealed class TriggerKey : Util.Key<TriggerKey>
    {
        public TriggerKey(string name) : base(name, null)
        {
        }

        public TriggerKey(string name, string group) : base(name, group)
        {
        }
    }
}
