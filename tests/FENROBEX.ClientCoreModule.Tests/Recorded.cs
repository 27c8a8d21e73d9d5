using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace FENROBEX.ClientCoreModule.Tests
{
    /// <summary>
    /// An interface whose calls are recorded and answered by a handler (method name, arguments): the server side
    /// (ICommunicationService) and the client's server list (IDataService) the services run against.
    /// </summary>
    internal class Recorded<T> : RealProxy
    {
        private readonly Func<string, object[], object> _answer;

        public Recorded(Func<string, object[], object> answer) : base(typeof(T))
        {
            _answer = answer;
        }

        public List<Tuple<string, object[]>> Calls { get; } = new List<Tuple<string, object[]>>();

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(Tuple.Create(call.MethodName, call.Args));
            return new ReturnMessage(_answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
        }
    }
}
