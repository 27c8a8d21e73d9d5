// Stand-in for the .NET Framework's System.AddIn.Contract (Mono has none): the contract interfaces and
// the two pipeline attributes that this assembly holds, with the members of the framework's reference
// assembly, so that code compiled against that reference binds to them at run time.
using System;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyFileVersion("4.0.0.0")]

namespace System.AddIn.Contract
{
    /// <summary>
    /// Base of every contract: the segment that crosses between the host-side and the add-in-side adapters.
    /// </summary>
    public interface IContract
    {
        IContract QueryContract(string contractIdentifier);
        int GetRemoteHashCode();
        bool RemoteEquals(IContract contract);
        string RemoteToString();
        int AcquireLifetimeToken();
        void RevokeLifetimeToken(int token);
    }

    /// <summary>
    /// Contract of a window handle (what the WPF FrameworkElementAdapters pass between the two sides).
    /// </summary>
    public interface INativeHandleContract : IContract
    {
        IntPtr GetHandle();
    }
}

namespace System.AddIn.Pipeline
{
    /// <summary>Marks an interface of the Contracts folder as a contract the pipeline can use.</summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class AddInContractAttribute : Attribute
    {
        public AddInContractAttribute()
        {
        }
    }

    /// <summary>Name/value pair a pipeline segment or add-in gives to the host (AddInToken.QualificationData).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class QualificationDataAttribute : Attribute
    {
        public QualificationDataAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
