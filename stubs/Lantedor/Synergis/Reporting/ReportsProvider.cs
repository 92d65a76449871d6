// Stand-in for the reporting framework's report catalogue (the framework assembly is not here): the report types of the
// loaded assemblies, found by their ReportAttribute.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantedor.Synergis.Reporting
{
    public static class ReportsProvider
    {
        /// <summary>
        /// The report type whose ReportAttribute has this id, among the loaded assemblies; null when there is none.
        /// </summary>
        public static Type GetReportType(Guid id)
        {
            return GetReportTypes().FirstOrDefault(t => t.GetCustomAttribute<ReportAttribute>(false).Guid == id);
        }

        /// <summary>
        /// The configuration of the report type with this id, or null when there is no such report.
        /// </summary>
        public static ReportConfiguration GetReportConfiguration(Guid id)
        {
            Type type = GetReportType(id);
            return type == null ? null : new DefaultReportConfiguration(type);
        }

        public static IEnumerable<Type> GetReportTypes()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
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
                    if (type.IsClass && !type.IsAbstract && IsReport(type))
                    {
                        yield return type;
                    }
                }
            }
        }

        /// <summary>
        /// Whether a type is marked as a report; a type whose base types cannot be loaded here (a control of a user
        /// interface library that is not installed) is none.
        /// </summary>
        static bool IsReport(Type type)
        {
            try
            {
                return type.IsDefined(typeof(ReportAttribute), false);
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// The task description of the report type with this id: reports run from the client's UI, so it is the
        /// executable task description of the client's task framework (Lantedor.Platform.Windows.Data), made for the
        /// report's class. Null when there is no such report, or when that framework is not loaded.
        /// </summary>
        public static Lantedor.Synergis.Common.Interfaces.Tasks.ITaskDescriptor GetTaskDescriptor(Guid id)
        {
            Type reportType = GetReportType(id);
            if (reportType == null)
            {
                return null;
            }
            Type descriptorType = AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType("Lantedor.Platform.Windows.Data.Tasks.ExecutableTaskDescriptor", false))
                .FirstOrDefault(type => type != null);
            var descriptor = descriptorType == null ? null : Activator.CreateInstance(descriptorType, reportType) as Lantedor.Synergis.Common.Interfaces.Tasks.ITaskDescriptor;
            descriptor?.Initialize();
            return descriptor;
        }
    }
}
