using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Lantedor.Tests.PlatformMaps
{
    /// <summary>
    /// Stands in for a host or directory interface in the tests: each call is answered by the handler of its member
    /// name (get_X for properties); GetHashCode and Equals go by reference; other calls return null.
    /// </summary>
    sealed class Fake<T> : RealProxy where T : class
    {
        readonly Dictionary<string, Func<object[], object>> m_handlers;

        Fake(Dictionary<string, Func<object[], object>> handlers)
            : base(typeof(T))
        {
            m_handlers = handlers;
        }

        public static T Of(Dictionary<string, Func<object[], object>> handlers)
        {
            return (T)new Fake<T>(handlers).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            try
            {
                Func<object[], object> handler;
                object result = m_handlers.TryGetValue(call.MethodName, out handler) ? handler(call.Args)
                    : call.MethodName == "GetHashCode" ? GetHashCode()
                    : call.MethodName == "Equals" ? (object)ReferenceEquals(call.Args[0], GetTransparentProxy())
                    : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }
    }
}
