// Stand-in for the directory client's workflows (the framework assembly is not here): runs a macro with parameters.
using System;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Macro;

namespace Lantedor.Sentinel.DSProxy
{
    public interface IWFMacro
    {
        IAsyncResult BeginExecuteMacro(Guid macro, ExecutionContext context);
    }
}
