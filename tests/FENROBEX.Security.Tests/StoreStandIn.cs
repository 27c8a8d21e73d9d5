using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace FENROBEX.Security.Tests
{
    /// <summary>
    /// The FENROBEX stores (FENROBEX.Server.DAL, FENROBEX.Node.DAL) run only on SQL Server or Oracle: this
    /// stands in for one. Each method is answered by name from the answers given; a property of an
    /// interface type answers with a stand-in of that interface; any other call with null or the default.
    /// </summary>
    class StoreStandIn : RealProxy
    {
        readonly Dictionary<string, Func<object[], object>> _Answers;

        StoreStandIn(Type type, Dictionary<string, Func<object[], object>> answers) : base(type) { _Answers = answers; }

        public static T Of<T>(Dictionary<string, Func<object[], object>> answers)
        {
            return (T)new StoreStandIn(typeof(T), answers).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            object result = null;
            if (_Answers.TryGetValue(call.MethodName, out Func<object[], object> answer))
                result = answer(call.Args);
            else if (returnType.IsInterface && call.MethodName.StartsWith("get_"))
                result = new StoreStandIn(returnType, _Answers).GetTransparentProxy();
            if (result == null && returnType.IsValueType && returnType != typeof(void))
                result = Activator.CreateInstance(returnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
