using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Lantedor.Tests.ArchiverCommon
{
    /// <summary>
    /// Stands in for a directory entity interface in the tests: each call is answered by the handler of its
    /// method name (get_X and set_X for properties) and its arguments are kept.
    /// </summary>
    sealed class EntityFake<T> : RealProxy where T : class
    {
        readonly Dictionary<string, Func<object[], object>> m_handlers;

        public EntityFake(Dictionary<string, Func<object[], object>> handlers)
            : base(typeof(T))
        {
            m_handlers = handlers;
        }

        public Dictionary<string, object[]> Calls { get; } = new Dictionary<string, object[]>();

        public T Entity => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            Calls[call.MethodName] = call.Args;
            try
            {
                Func<object[], object> handler;
                object result = m_handlers.TryGetValue(call.MethodName, out handler) ? handler(call.Args) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }
    }
}
