// Stand-in for the directory server's client objects (the directory server is not rebuilt here): makes an object of
// an interface from a plain object that has members of the same names. A call of the interface runs the object's
// public member of that name and parameters (a property's get_/set_ accessor, an event's add_/remove_, a generic
// method made with the call's type arguments); an object that answers members by name (IDynamicMembers) answers the
// others; any other call fails with NotSupportedException, which names the member. The stand-ins of the directory's
// client types (datastore proxy, entity manager, entities) are made this way, so that they answer the members the code
// calls whatever the interfaces add.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Lantedor.DirectoryServer
{
    public sealed class MemberDispatchProxy : RealProxy, IRemotingTypeInfo
    {
        readonly object m_target;
        readonly Func<Type, bool> m_canCastTo;

        MemberDispatchProxy(Type interfaceType, object target, Func<Type, bool> canCastTo)
            : base(interfaceType)
        {
            m_target = target;
            m_canCastTo = canCastTo;
            TypeName = interfaceType.FullName;
        }

        /// <summary>
        /// An object of <typeparamref name="T"/> answered by <paramref name="target"/>.
        /// </summary>
        public static T Create<T>(object target) where T : class
        {
            return (T)Create(typeof(T), target, null);
        }

        /// <summary>
        /// An object of <paramref name="interfaceType"/> answered by <paramref name="target"/>, which can also be cast
        /// to the types <paramref name="canCastTo"/> accepts.
        /// </summary>
        public static object Create(Type interfaceType, object target, Func<Type, bool> canCastTo)
        {
            return new MemberDispatchProxy(interfaceType, target, canCastTo).GetTransparentProxy();
        }

        /// <summary>
        /// The plain object that answers an object made by Create, or null for any other object.
        /// </summary>
        public static object GetTarget(object proxy)
        {
            return RemotingServices.IsTransparentProxy(proxy) ? (RemotingServices.GetRealProxy(proxy) as MemberDispatchProxy)?.m_target : null;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsAssignableFrom(GetProxiedType()) || (m_canCastTo != null && m_canCastTo(fromType)) || fromType.IsInstanceOfType(m_target);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            object[] args = call.Args;
            try
            {
                MethodInfo implementation = FindImplementation(method);
                object result;
                if (implementation != null)
                {
                    result = implementation.Invoke(m_target, args);
                }
                else if (method.DeclaringType == typeof(object))
                {
                    result = method.Invoke(m_target, args);
                }
                else
                {
                    var dynamicMembers = m_target as IDynamicMembers;
                    if (dynamicMembers == null || !dynamicMembers.TryInvoke(method, args, out result))
                    {
                        throw new NotSupportedException("The in-process directory does not answer " + method.DeclaringType.Name + "." + method.Name + ".");
                    }
                }
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        MethodInfo FindImplementation(MethodInfo method)
        {
            Type[] parameterTypes = method.GetParameters().Select(p => p.ParameterType).ToArray();
            foreach (MethodInfo candidate in m_target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (candidate.Name != method.Name || candidate.GetParameters().Length != parameterTypes.Length || candidate.IsGenericMethodDefinition != method.IsGenericMethod)
                {
                    continue;
                }
                MethodInfo made = candidate;
                if (method.IsGenericMethod)
                {
                    if (candidate.GetGenericArguments().Length != method.GetGenericArguments().Length)
                    {
                        continue;
                    }
                    made = candidate.MakeGenericMethod(method.GetGenericArguments());
                }
                ParameterInfo[] parameters = made.GetParameters();
                bool matches = true;
                for (int i = 0; i < parameters.Length && matches; i++)
                {
                    matches = parameters[i].ParameterType == parameterTypes[i];
                }
                if (matches && method.ReturnType.IsAssignableFrom(made.ReturnType))
                {
                    return made;
                }
            }
            return null;
        }
    }
}
