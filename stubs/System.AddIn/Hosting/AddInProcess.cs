// Stand-in for the .NET Framework's System.AddIn (Mono has none): an external process for add-ins. This run
// time starts no process (there is no AddInProcess32/64.exe): the add-ins activated "in" it run in the
// host's process, so it reports the host's process id, IsCurrentProcess is true, and Shutdown shuts down
// the add-ins activated in it.
using System.Collections.Generic;

namespace System.AddIn.Hosting
{
    public sealed class AddInProcess
    {
        internal static readonly AddInProcess HostProcess = new AddInProcess(Platform.Host);

        private readonly List<AddInController> _controllers = new List<AddInController>();

        public AddInProcess() : this(Platform.Host)
        {
        }

        public AddInProcess(Platform platform)
        {
            Platform = platform;
        }

        public Platform Platform { get; private set; }

        public int ProcessId
        {
            get { return System.Diagnostics.Process.GetCurrentProcess().Id; }
        }

        public bool IsCurrentProcess
        {
            get { return true; }
        }

        public bool Start()
        {
            return true;
        }

        public bool Shutdown()
        {
            AddInController[] controllers;
            lock (_controllers)
            {
                controllers = _controllers.ToArray();
            }
            foreach (AddInController controller in controllers)
            {
                controller.Shutdown();
            }
            return true;
        }

        internal void Add(AddInController controller)
        {
            if (this == HostProcess)
            {
                // add-ins activated without a process: nobody shuts them down through it
                return;
            }
            lock (_controllers)
            {
                _controllers.Add(controller);
            }
        }

        internal void Remove(AddInController controller)
        {
            lock (_controllers)
            {
                _controllers.Remove(controller);
            }
        }
    }
}
