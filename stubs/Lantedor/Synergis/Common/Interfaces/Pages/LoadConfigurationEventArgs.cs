// Stand-in for the SDK's configuration page contract (the framework assembly is not here): the entity whose
// configuration a page must load again.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public class LoadConfigurationEventArgs : EventArgs
    {
        public LoadConfigurationEventArgs(Guid entity)
        {
            Entity = entity;
        }

        public Guid Entity { get; }
    }
}
