using System;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Carries a query of the entity browser right before it is launched, so subscribers can narrow it.
    /// </summary>
    public class BeforeQueryLaunchedEventArgs : EventArgs
    {
        public BeforeQueryLaunchedEventArgs(EntityQueryBase query)
        {
            Query = query;
        }

        public EntityQueryBase Query { get; }
    }
}
