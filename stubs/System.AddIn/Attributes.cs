// Stand-in for the .NET Framework's System.AddIn (Mono has none): the attributes by which the pipeline
// finds an add-in and its segments.
using System;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyFileVersion("4.0.0.0")]

namespace System.AddIn
{
    /// <summary>
    /// Marks a class of an add-in folder as an add-in; its name, version, description and publisher become the
    /// AddInToken's.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public AddInAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Publisher { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }
    }
}

namespace System.AddIn.Pipeline
{
    /// <summary>Marks a type of the AddInViews folder as the base an add-in derives from or implements.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class AddInBaseAttribute : Attribute
    {
        public AddInBaseAttribute()
        {
        }
    }

    /// <summary>Marks a class of the AddInSideAdapters folder: built from an add-in view, it implements a contract.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAdapterAttribute : Attribute
    {
        public AddInAdapterAttribute()
        {
        }
    }

    /// <summary>Marks a class of the HostSideAdapters folder: built from a contract, it is a host view.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HostAdapterAttribute : Attribute
    {
        public HostAdapterAttribute()
        {
        }
    }
}
