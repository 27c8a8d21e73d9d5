// Stand-in for the .NET Framework's System.AddIn (Mono has none): an add-in found by AddInStore.FindAddIns,
// and its activation through the pipeline: the add-in is created, wrapped by its add-in-side adapter (which
// is the contract) and that by the host-side adapter (which is the host view the host gets).
// Isolation this run time cannot give: every add-in runs in the host's own application domain and process,
// with the host's trust. An add-in asked for in a new application domain (Activate(level, name)) or in an
// AddInProcess runs in the host's domain; one asked for in an application domain the host made runs in the
// host's domain too, and its AddInController reports that domain (so the host unloads what it made).
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace System.AddIn.Hosting
{
    public sealed class AddInToken
    {
        private readonly Type _addInType;
        private readonly ConstructorInfo _addInAdapterConstructor;
        private readonly ConstructorInfo _hostAdapterConstructor;
        private readonly AddInAttribute _addInAttribute;
        private readonly IDictionary<AddInSegmentType, IDictionary<string, string>> _qualificationData;

        internal AddInToken(Type addInType, Type addInView, ConstructorInfo addInAdapterConstructor, Type contract, ConstructorInfo hostAdapterConstructor, Type hostView)
        {
            _addInType = addInType;
            _addInAdapterConstructor = addInAdapterConstructor;
            _hostAdapterConstructor = hostAdapterConstructor;
            _addInAttribute = (AddInAttribute)addInType.GetCustomAttributes(typeof(AddInAttribute), false)[0];
            _qualificationData = new Dictionary<AddInSegmentType, IDictionary<string, string>>
            {
                { AddInSegmentType.HostViewOfAddIn, QualificationsOf(hostView) },
                { AddInSegmentType.HostSideAdapter, QualificationsOf(hostAdapterConstructor.DeclaringType) },
                { AddInSegmentType.Contract, QualificationsOf(contract) },
                { AddInSegmentType.AddInSideAdapter, QualificationsOf(addInAdapterConstructor.DeclaringType) },
                { AddInSegmentType.AddInView, QualificationsOf(addInView) },
                { AddInSegmentType.AddIn, QualificationsOf(addInType) }
            };
        }

        public string Name
        {
            get { return _addInAttribute.Name; }
        }

        public string Version
        {
            get { return _addInAttribute.Version; }
        }

        public string Description
        {
            get { return _addInAttribute.Description; }
        }

        public string Publisher
        {
            get { return _addInAttribute.Publisher; }
        }

        public AssemblyName AssemblyName
        {
            get { return _addInType.Assembly.GetName(); }
        }

        public string AddInFullName
        {
            get { return _addInType.FullName; }
        }

        /// <summary>The [QualificationData] pairs of each segment of the add-in's pipeline.</summary>
        public IDictionary<AddInSegmentType, IDictionary<string, string>> QualificationData
        {
            get { return _qualificationData; }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>Activates the add-in with the given trust (here: in the host's domain, with the host's trust).</summary>
        public T Activate<T>(AddInSecurityLevel trustLevel)
        {
            return Activate<T>(new AddInEnvironment(null, null));
        }

        /// <summary>
        /// Activates the add-in in a new application domain of the given name and trust; here it runs in the
        /// host's domain.
        /// </summary>
        public T Activate<T>(AddInSecurityLevel trustLevel, string appDomainName)
        {
            return Activate<T>(new AddInEnvironment(null, null));
        }

        /// <summary>
        /// Activates the add-in in the given application domain; here it runs in the host's domain, and the
        /// controller reports <paramref name="target"/> when that is another domain.
        /// </summary>
        public T Activate<T>(AppDomain target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            return Activate<T>(new AddInEnvironment(target == AppDomain.CurrentDomain ? null : target, null));
        }

        /// <summary>Activates the add-in in the given add-in process; here it runs in the host's process.</summary>
        public T Activate<T>(AddInProcess process, AddInSecurityLevel level)
        {
            if (process == null)
            {
                throw new ArgumentNullException("process");
            }
            process.Start();
            return Activate<T>(new AddInEnvironment(null, process));
        }

        private T Activate<T>(AddInEnvironment environment)
        {
            if (!typeof(T).IsAssignableFrom(_hostAdapterConstructor.DeclaringType))
            {
                throw new InvalidOperationException("The add-in " + Name + " was found for the host view " + _hostAdapterConstructor.DeclaringType + ", not " + typeof(T) + ".");
            }
            try
            {
                lock (PipelineStore.SyncRoot)
                {
                    object addIn = Activator.CreateInstance(_addInType);
                    IContract contract = (IContract)_addInAdapterConstructor.Invoke(new[] { addIn });
                    object hostView = _hostAdapterConstructor.Invoke(new object[] { contract });
                    AddInController.Register(hostView, new AddInController(this, environment, contract));
                    return (T)hostView;
                }
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private static IDictionary<string, string> QualificationsOf(Type segment)
        {
            Dictionary<string, string> qualifications = new Dictionary<string, string>();
            foreach (QualificationDataAttribute attribute in segment.GetCustomAttributes(typeof(QualificationDataAttribute), false).Cast<QualificationDataAttribute>())
            {
                qualifications[attribute.Name] = attribute.Value;
            }
            return qualifications;
        }
    }
}
