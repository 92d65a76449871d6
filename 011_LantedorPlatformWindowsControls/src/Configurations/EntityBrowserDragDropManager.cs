using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.EntityRelations;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Moves the entities dragged in the entity browser of a configuration page under the entity they are dropped on
    /// (copies them when the Ctrl key is held), through the relations of the entity types, and saves the change.
    /// </summary>
    public sealed class EntityBrowserDragDropManager : IDisposable
    {
        private EntityBrowser m_entityBrowser;
        private IConfigurationPage m_page;
        private IWorkspace m_workspace;

        /// <summary>
        /// Handles the drags and drops of the entity browser of the page.
        /// </summary>
        public void Initialize(IWorkspace workspace, IConfigurationPage page, EntityBrowser entityBrowser)
        {
            m_workspace = workspace;
            m_page = page;
            m_entityBrowser = entityBrowser;

            m_entityBrowser.EntityDragEnter += OnEntityDrag;
            m_entityBrowser.EntityDragOver += OnEntityDrag;
            m_entityBrowser.EntityDropped += OnEntityDropped;
        }

        public void Dispose()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.EntityDragEnter -= OnEntityDrag;
                m_entityBrowser.EntityDragOver -= OnEntityDrag;
                m_entityBrowser.EntityDropped -= OnEntityDropped;
                m_entityBrowser = null;
            }
        }

        /// <summary>
        /// Gets what a drop does: a move or a copy when the destination takes every dragged entity, otherwise nothing.
        /// </summary>
        private DragDropEffects GetEffects(EntityDragDropEventArgs e)
        {
            IBOEntity destination = e.Destination != null ? e.Destination.Entity : null;
            if (destination == null || e.SourceItems == null || e.SourceItems.Count == 0)
                return DragDropEffects.None;

            EntityRelation relation = EntityRelation.GetManager(destination.Type, m_workspace);
            if (relation == null)
                return DragDropEffects.None;

            bool copy = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
            foreach (BrowserItem item in e.SourceItems)
            {
                if (item.Entity == null || item.Guid == destination.EntityGuid)
                    return DragDropEffects.None;

                IBOEntity sourceParent = item.Parent != null ? item.Parent.Entity : null;
                bool supported = copy
                    ? relation.SupportsCopy(destination, item.Entity, Guid.Empty)
                    : relation.SupportsAdd(destination, item.Entity, sourceParent);
                if (!supported)
                    return DragDropEffects.None;
            }

            return copy ? DragDropEffects.Copy : DragDropEffects.Move;
        }

        private void OnEntityDrag(object sender, EntityDragDropEventArgs e)
        {
            e.Effects = GetEffects(e);
        }

        private void OnEntityDropped(object sender, EntityDroppedEventArgs e)
        {
            DragDropEffects effects = GetEffects(e);
            e.Effects = effects;
            if (effects == DragDropEffects.None || m_page.EndModifications() != true)
                return;

            IBOEntity destination = e.Destination.Entity;
            IList<IBOEntity> entities = e.SourceItems.Select(item => item.Entity).ToList();

            var partition = destination as IBOPartition;
            var configurationPage = m_page as ConfigurationPage;
            if (partition != null && configurationPage != null && !configurationPage.CanAlterEntitiesInPartition(m_workspace.Proxy.CurrentUserGuid, entities, partition, true))
                return;

            EntityRelation relation = EntityRelation.GetManager(destination.Type, m_workspace);
            foreach (BrowserItem item in e.SourceItems)
            {
                IBOEntity parent = item.Parent != null ? item.Parent.Entity : null;
                if (effects == DragDropEffects.Move && parent != null)
                {
                    EntityRelation parentRelation = EntityRelation.GetManager(parent.Type, m_workspace);
                    if (parentRelation != null)
                    {
                        parentRelation.RemoveChild(parent, item.Entity, destination);
                    }
                }
                relation.AddChild(destination, item.Entity);
            }

            if (!EntityConfigurationHelper.UpdateDS(m_workspace))
            {
                m_workspace.Proxy.EntityManager.Rollback();
            }

            m_entityBrowser.Refresh();
        }
    }
}
