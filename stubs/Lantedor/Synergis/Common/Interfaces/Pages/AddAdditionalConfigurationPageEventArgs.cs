// Stand-in for the SDK's configuration contract (the framework assembly is not here): asks plug-ins for more pages of an entity.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public class AddAdditionalConfigurationPageEventArgs : EventArgs
    {
        public AddAdditionalConfigurationPageEventArgs(IBOEntity entity)
        {
            Entity = entity;
        }

        public IBOEntity Entity { get; }

        public IList<IEntityConfigurationPage> Pages { get; } = new List<IEntityConfigurationPage>();
    }
}
