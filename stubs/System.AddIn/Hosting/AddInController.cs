// Stand-in for the .NET Framework's System.AddIn (Mono has none): the host's handle on an activated add-in.
// The add-in runs in the host's domain and process (see AddInToken); AppDomain is the other application
// domain the host asked for (null when it asked for its own, a new one, or an add-in process), Process the
// add-in process asked for, else one that stands for the host's own process.
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Runtime.CompilerServices;

namespace System.AddIn.Hosting
{
    public sealed class AddInController
    {
        private static readonly ConditionalWeakTable<object, AddInController> _controllers = new ConditionalWeakTable<object, AddInController>();

        private readonly AddInToken _token;
        private readonly AddInEnvironment _environment;
        private readonly ContractHandle _contractHandle;

        internal AddInController(AddInToken token, AddInEnvironment environment, IContract contract)
        {
            _token = token;
            _environment = environment;
            // The pipeline's own hold on the contract, released by Shutdown.
            _contractHandle = new ContractHandle(contract);
            environment.Process.Add(this);
        }

        internal static void Register(object hostView, AddInController controller)
        {
            _controllers.Add(hostView, controller);
        }

        /// <summary>The controller of the add-in behind the host view that Activate returned.</summary>
        public static AddInController GetAddInController(object addInView)
        {
            if (addInView == null)
            {
                throw new ArgumentNullException("addInView");
            }
            AddInController controller;
            if (!_controllers.TryGetValue(addInView, out controller))
            {
                throw new ArgumentException("The object is not a host view returned by AddInToken.Activate.", "addInView");
            }
            return controller;
        }

        public AddInToken Token
        {
            get { return _token; }
        }

        public AppDomain AppDomain
        {
            get { return _environment.AppDomain; }
        }

        public AddInEnvironment AddInEnvironment
        {
            get { return _environment; }
        }

        /// <summary>Releases the pipeline's hold on the add-in's contract.</summary>
        public void Shutdown()
        {
            _environment.Process.Remove(this);
            _contractHandle.Dispose();
        }
    }

    /// <summary>Where an add-in was activated.</summary>
    public sealed class AddInEnvironment
    {
        internal AddInEnvironment(AppDomain appDomain, AddInProcess process)
        {
            AppDomain = appDomain;
            Process = process ?? AddInProcess.HostProcess;
        }

        internal AppDomain AppDomain { get; private set; }

        public AddInProcess Process { get; private set; }
    }
}
