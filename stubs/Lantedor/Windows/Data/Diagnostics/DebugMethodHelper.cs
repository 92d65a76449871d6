// Stand-in for the framework's debug console (the framework assembly is not here): the attributes that mark the
// methods the debug console may call (the framework's own and those of the SDK), with how to read them.
using System;
using System.Collections.Generic;

namespace Lantedor.Windows.Data.Diagnostics
{
    public static class DebugMethodHelper
    {
        static readonly Dictionary<Type, object> s_debugMethodAttributes = new Dictionary<Type, object>();
        static readonly Dictionary<Type, object> s_userCommandAttributes = new Dictionary<Type, object>();

        public static void RegisterDebugMethodAttribute(Type attributeType, object wrapper)
        {
            lock (s_debugMethodAttributes)
            {
                s_debugMethodAttributes[attributeType] = wrapper;
            }
        }

        public static void RegisterUserCommandAttribute(Type attributeType, object wrapper)
        {
            lock (s_userCommandAttributes)
            {
                s_userCommandAttributes[attributeType] = wrapper;
            }
        }
    }
}
