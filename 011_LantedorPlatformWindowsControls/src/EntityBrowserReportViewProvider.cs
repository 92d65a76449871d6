using System;
using System.Linq;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// An <see cref="EntityBrowserPresenter"/> that checks for the reports the user can see
    /// </summary>
    public class EntityBrowserReportViewProvider : EntityBrowserFlatView
    {
        /// <summary>
        /// Gets the default Entity Types for the <see cref="EntityBrowserReportViewProvider"/>.
        /// </summary>
        /// <value>
        /// An <see cref="IEntityTypeCollection"/> of the Entity Types to populate the view by default.
        /// </value>
        public override IEntityTypeCollection DefaultEntityTypes
        {
            get
            {
                return m_entityTypes;
            }
        }

        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection();

        /// <summary>
        /// Constructor
        /// </summary>
        public EntityBrowserReportViewProvider()
        {
            m_entityTypes.Add(EntityType.Task);
        }

        /// <summary>
        /// Occurs when the query has completed and the results must be filtered.
        /// </summary>
        /// <param name="e">An EntityQueryCompletedEventArgs containing the results</param>
        /// <remarks>Use this method to filter the results, for example using a privilege validation</remarks>
        public override void FilterAdvancedSearchResults(EntityQueryCompletedEventArgs e)
        {
            var results = e.Result.Where(result => !CanShowEntity(result)).ToList();
            foreach (var refused in results)
            {
                e.Result.Remove(refused);
            }
        }

        /// <summary>
        /// Determines whether an instance of <see cref="BrowserItem"/> can be inserted in the item source.
        /// </summary>
        /// <param name="entity">The item source for the <see cref="BrowserItem"/>.</param>
        /// <returns>
        ///   <c>true</c> if the insert is successed.
        /// </returns>
        /// <remarks>
        /// The entity type must be contained in <see cref="IEntityBrowserPresenter.EntityTypes"/>.
        /// Finally, no <see cref="IBOEntity"/> must exist in the <see cref="Presenter.Items">item collection</see> that has the same value as the <see cref="BrowserItem.Key"/> to insert.
        /// </remarks>
        public override bool CanInsertEntity(IBOEntity entity)
        {
            if (!base.CanInsertEntity(entity))
            {
                return false;
            }

            return CanShowEntity(entity);
        }

        /// <summary>
        /// Validates if user is allowed to see the guid
        /// </summary>
        /// <param name="guid">The guid of the task</param>
        /// <returns>True if the guid can be seen, false otherwise</returns>
        private bool CanShowEntity(Guid guid)
        {
            if (Proxy == null)
            {
                return false;
            }

            var task = Proxy.EntityManager.GetEntity<IBOUserTask>(guid);

            return CanShowEntity(task);
        }

        /// <summary>
        /// Validates if user is allowed to see the entity type
        /// </summary>
        /// <param name="boEntity">The entity</param>
        /// <returns>True if this type of entity can be seen, false otherwise</returns>
        private bool CanShowEntity(IBOEntity boEntity)
        {
            if (!(boEntity is IBOUserTask task))
            {
                return false;
            }

            if (!Workspace.Privileges.HasPrivilege(task.EntityGuid, EntityAccessLevel.Execute))
            {
                return false;
            }

            ITaskDescriptor taskDescriptor = null;
            if (task.TaskSubType != Guid.Empty)
            {
                taskDescriptor = TaskProvider.GetTaskDescriptor(task.TaskSubType);
            }

            if (taskDescriptor == null)
            {
                taskDescriptor = ReportsProvider.GetTaskDescriptor(task.TaskType);
            }

            if (taskDescriptor == null)
            {
                taskDescriptor = TaskProvider.GetTaskDescriptor(task.TaskType);
            }

            if (taskDescriptor == null)
            {
                return false;
            }

            return taskDescriptor is Platform.Windows.Data.Tasks.ExecutableTaskDescriptor;
        }
    }
}
