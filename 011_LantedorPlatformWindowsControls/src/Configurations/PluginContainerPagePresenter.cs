using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// The tab page that shows a configuration page a plug-in adds for an entity.
    /// </summary>
    public class PluginContainerPagePresenter : ConfigurationSubPagePresenter
    {
        private IEntityConfigurationPage m_content;

        /// <summary>
        /// Gets the priority in tab page list: the pages of plug-ins come after those of the entity.
        /// </summary>
        public override int Priority
        {
            get { return int.MaxValue; }
        }

        public override IConfigurationSubPageView CreateView()
        {
            return new ConfigurationSubPageView();
        }

        /// <summary>
        /// Shows the plug-in's page in the tab page.
        /// </summary>
        public void SetContent(IEntityConfigurationPage page)
        {
            m_content = page;
            Name = page.Name;
            SpecificPage.Content = page.View;
        }

        public override void RefreshData()
        {
            if (m_content != null && Entity != null)
            {
                m_content.Load(Entity);
            }
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            if (m_content != null && !m_content.Save())
            {
                return false;
            }
            return base.SaveState(beforeUnloading);
        }
    }
}
