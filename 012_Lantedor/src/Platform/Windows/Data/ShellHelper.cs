namespace Lantedor.Platform.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Definitions = Lantedor.Synergis.Common.Config.Define;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Pages;
    using Lantedor.Synergis.Windows.Data.Interfaces;
    using Synergis = Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Windows.Controls;
    using Lantedor.Synergis.Common.Interfaces.Services;
    
    /// <summary>
    /// Provides some Sentinel-specific helper methods for the applications.
    /// </summary>
    public static class ShellHelper
    {
        // The streaming version used when an entity has no original version.
        private const int CurrentStreamingVersion = 22287;

        /// <summary>
        /// Returns a boolean indicating wether or not the application can open an entity in the configuration tool.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="entityId">The entity identifier.</param>
        /// <returns>true if the entity can be opened in the configuration tool.</returns>
        public static bool CanOpenEntityInConfigTool(IWorkspace workspace, Guid entityId)
        {
            // Check if the passed workspace is null, the proxy is disconnected, the app does not have the right privileges or the entity is null
            if (workspace != null && workspace.Proxy != null && workspace.Privileges.HasPrivilege(Synergis.Privilege.RunConfigTool)
                && entityId != Guid.Empty)
            {
                // The workspace, proxy, privilege and entity-ID checks above must all pass before
                // the entity is looked up; any miss returns false.
                IBOEntity entity = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);

                // An entity the proxy cannot resolve also ends in false.
                if (entity != null)
                {
                    // Check if the application is Playback and the entity is archiver
                    if (workspace.ApplicationType == Synergis.ApplicationType.LantedorVideo && entity.Type == Synergis.EntityType.Archiver)
                        return false;

                    // Check if the application is Config tool and the entity is local
                    if (workspace.ApplicationType == Synergis.ApplicationType.Configuration && !entity.IsFederated)
                    {
                        // In the configuration application, a local entity with no original
                        // version that the active configuration page already supports is not
                        // offered for opening elsewhere.
                        if (entity.OriginalVersion == null && workspace.ActiveMonitor != null)
                        {
                            IConfigurationPage page = workspace.ActiveMonitor.ActivePage as IConfigurationPage;

                            // For example, with that page active and able to show the entity, the
                            // method returns false even though the user holds the privilege.
                            if (page != null && page.IsEntitySupported(entity))
                            {
                                return false;
                            }
                        }
                    }

                    // Check if the entity is federated by omnicast 4
                    if (entity.IsFederated && entity.Owners.MasterRole != Guid.Empty)
                    {
                        // Federated entities are resolved to their master role so the role type
                        // decides whether opening is blocked.
                        IBORole masterRole = workspace.Proxy.EntityManager.GetEntity<IBORole>(entity.Owners.MasterRole);
                        if (masterRole != null && masterRole.RoleType == Lantedor.Sentinel.Common.Config.Define.RoleGuids.OmnicastFederation)
                        {
                            return false;
                        }
                    }

                    // Check if you are in the Omnicast4 backward compatibility mode
                    if (workspace.Proxy.IsInBackwardCompatibilityMode)
                    {
                        // In backward compatibility mode no entity can be opened, whatever the
                        // access levels.
                        return false;
                    }

                    // Check for the level of access to the entity, maybe the user don't even have the right to see the entity
                    return workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(Synergis.EntityAccessLevel.Viewing, entity.EntityGuid);
                }
            }

            // Reached when the workspace, proxy, privilege or entity ID check fails, or the entity
            // is not found.
            return false;
        }

        /// <summary>
        /// Open an entity in the configuration tool.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="entityId">The entity identifier.</param>
        public static bool OpenEntityInConfigTool(IWorkspace workspace, Guid entityId)
        {
            // Returns true only when the configuration tool was started; displaying the entity
            // inside the current configuration application leaves it false.
            var result = false;
            // The workspace and its proxy are dereferenced without checks, so callers must pass a
            // connected workspace.
            IBOEntity entity = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);

            if (entity != null)
            {
                // An entity without an original version is treated as the current streaming
                // version, so only entities with a different version need another installed tool.
                int version = entity.OriginalVersion ?? CurrentStreamingVersion;
                bool startConfigTool = false;

                // The in-place path needs the configuration application, a current-version entity
                // and a local one; every other case starts a separate tool.
                if (workspace.ApplicationType == Synergis.ApplicationType.Configuration)
                {
                    if (version == CurrentStreamingVersion && !entity.IsFederated)
                    {
                        // Request a zoom to the entity in the config tool
                        IConfigurationService configService = workspace.Services.Get<IConfigurationService>();
                        if (configService != null)
                        {
                            // Without a configuration service nothing is shown and the method
                            // still returns false.
                            configService.DisplayEntity(entityId);
                        }
                    }
                    else
                    {
                        startConfigTool = true;
                    }
                }
                else
                {
                    startConfigTool = true;
                }

                // Starting the tool needs the shell service; without it the method quietly returns
                // false.
                if (startConfigTool)
                {
                    IShellService shellService = workspace.Services.Get<IShellService>();
                    if (shellService != null)
                    {
                        // Find the location of the config tool by using the OriginalVersion info on the entity
                        Lantedor.Synergis.Common.Config.Configurations.Product products = Definitions.Product.GetInstalledProduct(Synergis.ApplicationType.Configuration, version);

                        // Build the parameters that will be used to start the config tool
                        Guid guid = entity.EntityGuid;

                        // For translatable entities with an original identifier, that identifier
                        // is passed on instead of the local entity GUID.
                        ITranslatableBOEntity transEntity = entity as ITranslatableBOEntity;
                        if (transEntity != null && transEntity.OriginalId != Guid.Empty)
                        {
                            guid = transEntity.OriginalId;
                        }

                        // Gives an argument string such as "/entity " followed by the GUID in its
                        // default hyphenated format.
                        String stringEntityId = "/entity " + guid;

                        if (products != null)
                        {
                            // The result of starting the application becomes the method's return
                            // value; the entity's original directory goes with it.
                            result = shellService.StartApplication(products.InstallLocation, Synergis.ApplicationType.Configuration,
                                entity.OriginalDirectory, stringEntityId, (Definitions.Product.StreamingVersion)version);
                        }
                        else
                        {
                            string message;

                            // A version string of "0" selects the message without a version
                            // number; any other string is inserted into the message.
                            string versionString = Definitions.Product.GetStringVersionOfStreamingVersion(version);
                            if (versionString != "0")
                                message = string.Format(TLanguage.GetString(9535), versionString);
                            else
                                message = string.Format(TLanguage.GetString(9536));

                            // The user is told no suitable configuration tool was found, and the
                            // method returns false.
                            EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Error, null);
                        }
                    }
                }
            }

            return result;
        }
    }
}
