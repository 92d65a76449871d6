/*
 * Swaps the delegate held in WPF's internal TreeWalkHelper.TreeChangeDelegate static field for a
 * stub that returns false, and puts it back later. The static constructor finds the field by
 * reflection, saves the delegate it holds and builds the stub once. Deactivate writes the stub
 * into the field and Reactivate writes the saved delegate back, so the two calls are meant to be
 * paired. A reflection failure is caught and written to the console, and leaves the field info
 * null so that both methods do nothing.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// TreeWalk Hacking
    /// </summary>
    public static class TreeWalkHacking
    {
        #region Fields (5) 

        /// <summary>
        /// Delegate found in the field when the type loads; Reactivate writes it back.
        /// </summary>
        private static readonly Delegate s_callback = null;
        private static readonly FieldInfo s_field = null;
        private static readonly Type s_typeTreeWalkHelper = null;
        private static readonly Type s_typeTreeChangeInfo = null;
        /// <summary>
        /// Stub built to match the saved delegate's signature; it ignores every argument.
        /// </summary>
        private static readonly Delegate s_stubCallback = null;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes static members of the <see cref="TreeWalkHacking" /> class.
        /// </summary>
        static TreeWalkHacking()
        {
            try
            {
                var assembly = Assembly.GetAssembly(typeof(FrameworkElement));
                s_typeTreeWalkHelper = assembly.GetType("System.Windows.TreeWalkHelper");
                s_typeTreeChangeInfo = assembly.GetType("System.Windows.TreeChangeInfo");
                if (s_typeTreeWalkHelper != null && s_typeTreeChangeInfo != null)
                {
                    // The field is static and non-public, so it is read and written with a null
                    // target.
                    s_field = s_typeTreeWalkHelper.GetField("TreeChangeDelegate", BindingFlags.Static | BindingFlags.NonPublic);
                    if (s_field != null)
                    {
                        s_callback = s_field.GetValue(null) as Delegate;
                        s_stubCallback = CreateStubDelegate();
                    }
                }
            }
            catch (Exception exception)
            {
                Console.Write(exception.Message);
            }
        }

        #endregion Constructors 

        #region Methods (4) 

            // Public Methods (2) 

        /// <summary>
        /// Deactivates this instance.
        /// </summary>
        public static void Deactivate()
        {
            if (s_field != null)
            {
                // Until Reactivate runs, whatever invokes this field gets the stub's false instead
                // of the saved delegate's result.
                s_field.SetValue(null, s_stubCallback);
            }
        }

        /// <summary>
        /// Reactivates this instance.
        /// </summary>
        public static void Reactivate()
        {
            if (s_field != null)
            {
                s_field.SetValue(null, s_callback);
            }
        }

            // Private Methods (2) 

        private static Delegate CreateStubDelegate()
        {
            Delegate result = null;
            if (s_typeTreeChangeInfo != null)
            {
                // Found by name, so renaming OnAncestorChanged leaves the stub null.
                var targetMethodInfo = typeof(TreeWalkHacking).GetMethod("OnAncestorChanged", BindingFlags.Static | BindingFlags.NonPublic);
                if (targetMethodInfo != null)
                {
                    var methodInfo = s_callback.Method;
                    var parameterInfoArray = methodInfo.GetParameters();
                    var parameterTypes = new Type[parameterInfoArray.Length];
                    for (var index = 0; index < parameterInfoArray.Length; index++)
                    {
                        parameterTypes[index] = parameterInfoArray[index].ParameterType;
                    }

                    // The stub takes the same parameter types as the saved delegate and returns
                    // bool. The last argument, true, skips visibility checks so the stub can bind
                    // to WPF's internal parameter types.
                    var dynamicMethod = new DynamicMethod("DynamicMethod_OnAncestorChanged", typeof(bool), parameterTypes, true);
                    var ilGenerator = dynamicMethod.GetILGenerator();
                    // The body only calls the parameterless OnAncestorChanged and returns its
                    // false. The arguments are never loaded, which keeps the stack balanced
                    // because the target takes none.
                    ilGenerator.EmitCall(OpCodes.Call, targetMethodInfo, null);
                    ilGenerator.Emit(OpCodes.Ret);
                    result = dynamicMethod.CreateDelegate(s_callback.GetType());
                }
            }

            return result;
        }

        private static bool OnAncestorChanged()
        {
            return false;
        }

        #endregion Methods 
    }
}
