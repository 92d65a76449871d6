// Stand-in for the service model's portal (the service domains are not here): makes client proxies of the services of
// the service domain. A proxy forwards each call to the named service over its channel; no service domain runs here,
// so a call fails with the error a client gets when the service cannot be reached.
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Lantedor.ServiceModel.Publishing.Core
{
    public sealed class ServicePortal
    {
        public T CreateServiceProxy<T>(string serviceName) where T : class
        {
            if (!typeof(T).IsInterface)
            {
                throw new ArgumentException(typeof(T).Name + " is not a service contract.");
            }
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentException("A service name is needed.", nameof(serviceName));
            }
            return (T)new ServiceProxy(typeof(T), serviceName).GetTransparentProxy();
        }

        sealed class ServiceProxy : RealProxy
        {
            readonly string m_serviceName;

            public ServiceProxy(Type contract, string serviceName)
                : base(contract)
            {
                m_serviceName = serviceName;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(new InvalidOperationException("The service " + m_serviceName + " cannot be reached: no service domain runs here."), call);
            }
        }
    }
}
