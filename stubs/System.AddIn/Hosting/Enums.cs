// Stand-in for the .NET Framework's System.AddIn (Mono has none): its hosting enumerations, with the values
// of the framework's, since callers compiled against the framework carry the numbers.
namespace System.AddIn.Hosting
{
    /// <summary>The segments of a pipeline, from the host's view to the add-in.</summary>
    public enum AddInSegmentType
    {
        HostViewOfAddIn = 0,
        HostSideAdapter = 1,
        Contract = 2,
        AddInSideAdapter = 3,
        AddInView = 4,
        AddIn = 5
    }

    /// <summary>
    /// The trust an add-in is given. This run time activates every add-in in the host's application domain,
    /// with the host's trust, whatever level is asked for.
    /// </summary>
    public enum AddInSecurityLevel
    {
        Internet = 0,
        Intranet = 1,
        FullTrust = 2,
        Host = 3
    }

    /// <summary>Where the pipeline root is when no folder is given: the host's application base.</summary>
    public enum PipelineStoreLocation
    {
        ApplicationBase = 0
    }

    /// <summary>The bitness an external add-in process is asked to run with.</summary>
    public enum Platform
    {
        Host = 0,
        AnyCpu = 1,
        X86 = 2,
        X64 = 3,
        ARM = 4
    }
}
