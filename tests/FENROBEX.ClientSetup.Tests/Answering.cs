using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace FENROBEX.ClientSetup.Tests
{
    /// <summary>
    /// An interface whose calls are answered by a handler (method name, arguments): the client's ICommunicationService
    /// (FENROBEX.Client.Communication in the client) handing requests to the server in the test, and the client's
    /// logger.
    /// </summary>
    internal class Answering<T> : RealProxy
    {
        private readonly Func<string, object[], object> _answer;

        public Answering(Func<string, object[], object> answer) : base(typeof(T))
        {
            _answer = answer;
        }

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            return new ReturnMessage(_answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
        }
    }
}
