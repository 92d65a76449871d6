using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Synergis.Common.Interfaces.Tasks;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
    /// <summary>
    /// The task types of the loaded assemblies: the classes marked with a <see cref="TaskAttribute"/>, found by the
    /// task type id the attribute gives.
    /// </summary>
    public static class TaskProvider
    {
        #region Fields

        private static readonly object s_lock = new object();

        private static readonly Dictionary<Guid, ITaskDescriptor> s_descriptors = new Dictionary<Guid, ITaskDescriptor>();

        private static readonly HashSet<Assembly> s_scannedAssemblies = new HashSet<Assembly>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the description of the task type with this id, or null when no loaded assembly has it.
        /// </summary>
        public static ITaskDescriptor GetTaskDescriptor(Guid taskType)
        {
            lock (s_lock)
            {
                Scan();
                ITaskDescriptor descriptor;
                return s_descriptors.TryGetValue(taskType, out descriptor) ? descriptor : null;
            }
        }

        /// <summary>
        /// Returns the description of a task's sub type when it has a known one, else of its type.
        /// </summary>
        public static ITaskDescriptor GetTaskDescriptor(Guid taskType, Guid taskSubType)
        {
            ITaskDescriptor descriptor = taskSubType != Guid.Empty ? GetTaskDescriptor(taskSubType) : null;
            return descriptor ?? GetTaskDescriptor(taskType);
        }

        /// <summary>
        /// Returns the class of the task type with this id, or null.
        /// </summary>
        public static Type GetTaskType(Guid taskType)
        {
            ITaskDescriptor descriptor = GetTaskDescriptor(taskType);
            return descriptor != null ? descriptor.Type : null;
        }

        /// <summary>
        /// Returns the task type id of a task class (from its <see cref="TaskAttribute"/>), or Guid.Empty when the class
        /// is not a task type.
        /// </summary>
        public static Guid GetTaskGuid(Type taskType)
        {
            TaskAttribute attribute = taskType == null ? null : taskType.GetCustomAttribute<TaskAttribute>(false);
            return attribute != null ? attribute.Guid : Guid.Empty;
        }

        #endregion

        #region Private Methods

        private static void Scan()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!s_scannedAssemblies.Add(assembly) || assembly.IsDynamic)
                {
                    continue;
                }

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (Type type in types)
                {
                    if (type.IsClass && type.IsDefined(typeof(TaskAttribute), false))
                    {
                        var descriptor = new TaskDescriptor(type);
                        descriptor.Initialize();
                        if (descriptor.IsValid && !s_descriptors.ContainsKey(descriptor.Identifier))
                        {
                            s_descriptors.Add(descriptor.Identifier, descriptor);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
