/*
 * Shows a macro entity's name followed by one row per execution parameter taken from a serialized
 * execution context. The constructor resolves the name once. Each DisplayData call clears and
 * rebuilds all children, resolving the name again first so a rename appears. Guid parameters are
 * shown as the name of the entity they reference; other parameters are shown as text.
 */
namespace Lantedor.Platform.Maps.Items
{
    using Lantedor.Sentinel.Common.XmlBusinessObjects.Macro;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Macro context presenter definition
    /// </summary>
    public sealed class MacroContextPresenter : StackPanel
    {
        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>
        /// The proxy.
        /// </value>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// Gets the entity identifier.
        /// </summary>
        /// <value>
        /// The entity identifier.
        /// </value>
        private Guid EntityId { get; set; }

        /// <summary>
        /// Gets the name of the entity.
        /// </summary>
        /// <value>
        /// The name of the entity.
        /// </value>
        private string EntityName { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MacroContextPresenter"/> class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="entityId">The entity id.</param>
        public MacroContextPresenter(IDatastoreProxy proxy, Guid entityId)
        {
            Proxy = proxy;
            EntityId = entityId;

            // The name is resolved before any DisplayData call; if the id is empty or can't be
            // resolved, EntityName stays null.
            InitializeEntity(entityId);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Displays the data.
        /// </summary>
        /// <param name="useExecutionContext">Whether or not context is app macro context</param>
        /// <param name="context">The context.</param>
        public void DisplayData(bool useExecutionContext, string context)
        {
            // Clearing first means each call replaces the previous rows instead of appending to
            // them.
            Children.Clear();

            // Reads the name again; if the lookup fails, the name from the last successful lookup
            // is kept.
            InitializeEntity(EntityId);

            // Check if context should be used for displaying params
            var executionContext = ExecutionContext.Deserialize(context);

            var entityValueTextBlock = new TextBlock { Text = EntityName };
            Children.Add(entityValueTextBlock);

            // Parameter rows need the flag, a deserialized context and a proxy for Guid lookups;
            // otherwise only the name line is shown, with a localized suffix.
            if (useExecutionContext && executionContext != null && Proxy != null)
            {
                // Add execution parameters
                foreach (var entityParam in executionContext.ExecutionParameters)
                {
                    var name = entityParam.PropertyName + ": ";
                    var value = string.Empty;

                    // For example, a Guid parameter named Door whose value resolves to an entity
                    // called Lobby gives the row "Door: " "Lobby"; an unknown Guid leaves the
                    // value blank.
                    if (entityParam.Type == typeof(Guid))
                    {
                        var referencedEntity = Proxy.EntityManager.GetEntity<IBOEntity>((Guid)entityParam.Value);
                        if (referencedEntity != null)
                            value = referencedEntity.Name;
                    }
                    else
                    {
                        value = entityParam.Value.ToString();
                    }

                    // Each parameter gets its own horizontal row, offset slightly from the left
                    // and top.
                    var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2, 2, 0, 0) };

                    panel.Children.Add(new TextBlock { Text = name });
                    panel.Children.Add(new TextBlock { Text = value });

                    Children.Add(panel);
                }
            }
            else
            {
                entityValueTextBlock.Text += TLanguage.GetString(12131);
            }
        }

        /// <summary>
        /// Initializes the entity.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        private void InitializeEntity(Guid entityId)
        {
            // Skips the lookup when there is no proxy or the id is empty, which leaves EntityName
            // unchanged.
            if (Proxy != null && !entityId.Equals(Guid.Empty))
            {
                var opEntity = Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                if (opEntity != null)
                {
                    EntityName = opEntity.Name;
                }
            }
        }
    }
}
