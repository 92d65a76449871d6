/*
 * Base for enumeration filter settings; AcceptedValues returns null unless a subclass overrides it
 * with an explicit list.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    public abstract class EnumerationFilterConfig
    {
        public virtual IList<Enum> AcceptedValues => null;
    }
}
