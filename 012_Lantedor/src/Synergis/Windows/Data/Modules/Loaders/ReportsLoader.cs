using System;
using System.Reflection;
using Lantedor.Epsilon.Common.Interfaces.Reporting;
using Lantedor.Epsilon.ModuleReport.Tasks;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Workspace;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the report types of a module (classes marked with a ReportAttribute) into the workspace's task extensions,
    /// so that the user can create report tasks of them.
    /// </summary>
    public sealed class ReportsLoader : TypeLoader
    {
        public ReportsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Reports have no common base here: every class of the module is looked at for its ReportAttribute.
        /// </summary>
        public override Type SupportedType
        {
            get { return typeof(object); }
        }

        protected override bool Load(Type type)
        {
            if (!type.IsDefined(typeof(ReportAttribute), false))
            {
                return true;
            }
            if (Workspace == null || Workspace.TaskExtensions == null)
            {
                return false;
            }
            var descriptor = new ReportDescriptor(type);
            if (Workspace.TaskExtensions.GetChild(descriptor.Identifier) != null)
            {
                return true;
            }
            var extension = new ReportTaskExtension(descriptor);
            extension.Initialize(Workspace);
            Workspace.TaskExtensions.Add(extension);
            return true;
        }

        /// <summary>
        /// A report type stays filed once added; it is hidden instead.
        /// </summary>
        protected override bool Unload(Type type)
        {
            ReportAttribute attribute = type.GetCustomAttribute<ReportAttribute>(false);
            var extension = attribute == null ? null : Workspace?.TaskExtensions?.GetChild(attribute.Guid) as TaskExtension;
            if (extension != null)
            {
                extension.IsVisible = false;
            }
            return attribute == null;
        }
    }
}
