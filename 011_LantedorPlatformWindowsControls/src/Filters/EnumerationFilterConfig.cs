using System;
using System.Collections.Generic;
using Lantedor.Bralemex.Common.Enumerations;
using Lantedor.Bralemex.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    public abstract class EnumerationFilterConfig
    {
        public virtual IList<Enum> AcceptedValues => null;
    }
}
