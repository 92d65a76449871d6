// Stand-in for the UI framework's application data (the framework assembly is not here): what the About box shows of
// the running application, read from the entry assembly's attributes.
using System.Collections.Generic;
using System.Reflection;

namespace Lantedor.Windows.Data.Application
{
    public abstract class ApplicationData
    {
        protected static Assembly EntryAssembly => Assembly.GetEntryAssembly() ?? typeof(ApplicationData).Assembly;

        public virtual string Title => EntryAssembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? EntryAssembly.GetName().Name;

        public virtual string ShortTitle => EntryAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Title;

        public virtual string Copyright => EntryAssembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        public virtual string Edition => EntryAssembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration ?? string.Empty;

        public virtual string ProductVersion => EntryAssembly.GetName().Version.ToString();

        public virtual string VersionString => ProductVersion;

        public virtual IList<ProductUpdate> Updates => new List<ProductUpdate>();
    }
}
