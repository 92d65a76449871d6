/*
 * Builds each module's set of loaders, finds the types those loaders handle, and keeps those types
 * loaded or unloaded to match the application type, login state, features and privileges.
 * Initialize registers loaders chosen by application type. The first Load calls Discover once for
 * each loader's SupportedType, and Discover records each accepted type in m_discoveredTypes with a
 * DiscoveredType category. Every Load call then re-evaluates ShouldBeLoaded on each record,
 * unloads types that are no longer allowed, loads types that have become allowed, and updates
 * their IsLoaded flags. Extra assemblies added through AddDiscoverableAssembly are scanned only if
 * they are added before the first Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Lantedor.Platform.Windows.Data.Modules.Loaders;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Modules;
using Lantedor.Synergis.Windows.Data.Modules.Loaders;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Modules;
using Lantedor.Workspace.Interfaces.Modules;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// Base class for all modules
    /// </summary>
    public abstract class ModuleBase : Lantedor.Workspace.Modules.ModuleBase, IModule
    {
        /// <summary>
        /// One record per discovered type, shared by Discover, which adds records, and Load, which
        /// reads ShouldBeLoaded and flips IsLoaded. Each add is preceded by a Type check, so a type
        /// is recorded once.
        /// </summary>
        readonly IList<TypeDefinition> m_discoveredTypes = new List<TypeDefinition>();
        /// <summary>
        /// Assemblies to scan beyond those of the base discovery. Each comes with sample types that
        /// only decide whether the assembly is relevant to a given interface. The field stays null
        /// until the first AddDiscoverableAssembly call.
        /// </summary>
        IDictionary<Assembly, IList<Type>> m_discoverableAssemblies;
        /// <summary>
        /// Set after the first Load has run discovery for all loaders, so later Load calls only
        /// re-evaluate the recorded types and never rescan.
        /// </summary>
        bool m_isTypesDiscovered;

        #region Class TypeDefinition
        /// <summary>
        /// Holds a discovered type's load state and decides, from its category and the workspace's
        /// login state, whether it should be loaded right now.
        /// </summary>
        sealed class TypeDefinition
        {
            public bool IsLoaded { get; set; }
            /// <summary>
            /// Evaluated on every read, so its answer can change between Load calls as the user
            /// logs on or off.
            /// </summary>
            public bool ShouldBeLoaded
            {
                get
                {
                    if (m_discoveredType == DiscoveredType.Normal) return true;
                    if (m_discoveredType == DiscoveredType.RequiredProxy)
                    {
                        // RequiredProxy types qualify only with a logged-on proxy. Before login
                        // this branch is skipped and the getter falls through to false, so Load
                        // unloads such a type if it was loaded.
                        if (m_workspace != null && m_workspace.Proxy != null && m_workspace.Proxy.Login.IsLoggedOn)
                            return IsFeatureAvailable(Type) && IsPrivilegeGranted(Type);
                    }
                    else if (m_discoveredType == DiscoveredType.AvailableOffline)
                        return true;

                    return false;
                }
            }

            public Type Type { get; private set; }
            private readonly DiscoveredType m_discoveredType;
            private readonly IWorkspace m_workspace;

            /// <summary>
            /// Discover always passes isLoaded as false; Load sets it to true once a loader reports
            /// success.
            /// </summary>
            public TypeDefinition(IWorkspace workspace, Type type, bool isLoaded, DiscoveredType discoveredType)
            {
                m_workspace = workspace;
                Type = type;
                IsLoaded = isLoaded;
                m_discoveredType = discoveredType;
            }

            public override string ToString()
            {
                // Reading ShouldBeLoaded here runs the same feature and privilege checks that Load
                // runs.
                return string.Format("Type: {0}; ShouldBeLoaded: {1}; IsLoaded: {2}; DiscoveredType: {3}", Type, ShouldBeLoaded, IsLoaded, m_discoveredType);
            }

            private bool IsFeatureAvailable(Type type)
            {
                // Availability comes from the shared FeatureAvailabilityManager instance, so every
                // record sees the same feature state.
                return FeatureAvailabilityManager.Instance.IsAvailable(type);
            }

            /// <summary>
            /// Returns true when the user is not logged on or the type has no privilege attribute.
            /// ShouldBeLoaded calls it only after confirming logon.
            /// </summary>
            private bool IsPrivilegeGranted(Type type)
            {
                if (m_workspace != null && m_workspace.Proxy != null && m_workspace.Proxy.Login.IsLoggedOn)
                {
                    // Administrators pass every check below.
                    if (m_workspace.Proxy.IsAdministrator)
                        return true;

                    AccessReservedToAdminAttribute privilegeSecurityAttribute;
                    // This line is reached only by non-administrators, so a type carrying this
                    // attribute is refused.
                    if (type.TryGetFirstAttribute(out privilegeSecurityAttribute))
                        return m_workspace.Proxy.IsAdministrator;

                    var attributes = type.GetCustomAttributes(typeof(PrivilegeSecurityAttribute), true);
                    if (attributes.Any())
                    {
                        foreach (PrivilegeSecurityAttribute psa in attributes)
                        {
                            // The attributes are alternatives: the type is granted when at least
                            // one attribute has all its RequiredPrivileges held. For example,
                            // attributes {A,B} and {C} pass for a user who holds only C.
                            if (psa.RequiredPrivileges.All(privilege => m_workspace.Privileges.HasPrivilege(privilege)))
                                return true;
                        }
                        // Privilege attributes were present, but none was fully satisfied.
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion

        #region Enum DiscoveredType
        // Indicates if a module needs to be available after login
        public enum DiscoveredType
        {
            /// <summary>
            /// no restriction on login, it can be available offline.
            /// </summary>
            AvailableOffline,
            /// <summary>
            /// Default
            /// </summary>
            Normal,
            /// <summary>
            /// Indicates the modules needs to be broadcast by proxy after login
            /// </summary>
            RequiredProxy,
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Diposes in depth
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaches the Loaded handler that OnWorkspaceInitialized may have attached, so the
            // workspace's module collection no longer calls back into this module.
            if (disposing)
                UnsubscribeWorkspaceModules();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called whem the workspace has been initialized.
        /// </summary>
        protected virtual void OnWorkspaceInitialized()
        {
            // Runs OnWorkspaceModuleLoaded now if the workspace's modules are already loaded, or
            // later through the Loaded event. Without the IsLoaded check, a module initialized
            // after the event fired would never get the callback.
            if (Workspace != null && Workspace.Modules != null)
            {
                if (Workspace.Modules.IsLoaded)
                    OnWorkspaceModuleLoaded();
                else
                    SubscribeWorkspaceModules();
            }
        }

        /// <summary>
        /// Called whem the workspace has been initialized.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnWorkspaceInitialized(Lantedor.Workspace.InitializedEventArgs e)
        {
            base.OnWorkspaceInitialized(e);
            // Base processing runs before the hook that inspects Workspace.Modules.
            OnWorkspaceInitialized();
        }

        /// <summary>
        /// Called whem the workspace has loaded the module.
        /// </summary>
        protected virtual void OnWorkspaceModuleLoaded()
        {
        }

        /// <summary>
        /// Called whem the workspace has loaded the module.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnWorkspaceModuleLoaded(object sender, EventArgs e)
        {
            // Handler attached to Workspace.Modules.Loaded; it stays attached until Dispose.
            OnWorkspaceModuleLoaded();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the application type.
        /// </summary>
        /// <value>The application type.</value>
        protected virtual ApplicationType ApplicationType
        {
            get
            {
                // Falls back to Undefined when no workspace is set. The application-type tests in
                // Initialize then fail, and a type with SupportedApplicationTypeAttribute passes
                // only if that attribute lists Undefined.
                ApplicationType result = ApplicationType.Undefined;
                if (Workspace != null)
                {
                    result = Workspace.ApplicationType;
                }
                return result;
            }
        }

        protected IDatastoreProxy Proxy
        {
            // Requires Workspace to be set; with no workspace this access throws
            // NullReferenceException.
            get { return Workspace.Proxy; }
        }

        protected new IWorkspace Workspace
        {
            // Casts the base workspace to IWorkspace; a workspace that does not implement it makes
            // the cast throw InvalidCastException.
            get { return (IWorkspace)base.Workspace; }
        }

        /// <summary>
        /// Adds a discoverable assembly.
        /// </summary>
        public void AddDiscoverableAssembly(Assembly assembly, IList<Type> discoverableTypes)
        {
            // The dictionary is created lazily, and Discover treats null and empty the same.
            if (m_discoverableAssemblies == null)
                m_discoverableAssemblies = new Dictionary<Assembly, IList<Type>>();

            if (!m_discoverableAssemblies.ContainsKey(assembly))
                m_discoverableAssemblies.Add(assembly, new List<Type>());

            // Types are appended without removing duplicates, so adding the same assembly twice
            // lengthens its list. The list only serves the relevance test in Discover.
            foreach (Type discoverableType in discoverableTypes)
                m_discoverableAssemblies[assembly].Add(discoverableType);
        }

        /// <summary>
        /// Adds a discoverable assembly.
        /// </summary>
        public void AddDiscoverableAssembly(string assemblyFile, IList<Type> discoverableTypes)
        {
            try
            {
                // The file name is resolved against the directory of the assembly that contains
                // this class, not the process's current directory.
                string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string filePath = Path.Combine(currentPath, assemblyFile);
                Assembly assembly = Assembly.LoadFrom(filePath);

                AddDiscoverableAssembly(assembly, discoverableTypes);
            }
            catch (Exception ex)
            {
                var message = string.Format("Unable to add discoverable assembly {0}", assemblyFile);
                // Failures are traced and swallowed, leaving nothing registered for that file.
                ApplicationDiagnostic.Trace(message, ex);
            }
        }
        #endregion

        #region Overrides of Module
        /// <summary>
        /// Initializes the Module with a <see cref="IWorkspace"/> object and a unique identifier.
        /// </summary>
        /// <param name="workspace">Workspace object used by the module manage its GUI.</param>
        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);

            // These loaders are registered for every application type.
            Loaders.Add(new TaskExtensionBuildersLoader(Workspace));
            Loaders.Add(new ActionHandlersLoader(Workspace));
            Loaders.Add(new ActionConfigCtlsLoader(Workspace));
            Loaders.Add(new ConditionalTriggerCtlsLoader(Workspace));

            // Configuration-related loaders are added only for the Administration application or
            // when FeatureAvailabilityManager.IsSecurityCenterCompact is set.
            if ((ApplicationType == ApplicationType.Administration) || FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                Loaders.Add(new ConfigurationCtlsLoader(Workspace));
                Loaders.Add(new ConfigurationPagesLoader(Workspace));
                Loaders.Add(new ConfigurationSubPagesLoader(Workspace));
                Loaders.Add(new CopyConfigProvidersLoader(Workspace));
                Loaders.Add(new DrillsDownLoader(Workspace));
            }

            if (ApplicationType == ApplicationType.Monitoring
                || ApplicationType == ApplicationType.MonitoringMobile)
            {
                // Content builders are added only for the two monitoring application types.
                Loaders.Add(new ContentBuildersLoader(Workspace));
            }

            Loaders.Add(new InputListenerLoader(Workspace));
            Loaders.Add(new WizardsLoader(Workspace));
            Loaders.Add(new UnitEnrollersLoader(Workspace));
            Loaders.Add(new ContextualActionGroupsLoader(Workspace));
            Loaders.Add(new ContextualActionsLoader(Workspace));
            Loaders.Add(new EntitySearchProvidersLoader(Workspace));
            Loaders.Add(new SharedComponentsLoader(Workspace));
            Loaders.Add(new EventServiceExtendersLoader(Workspace));
            Loaders.Add(new TasksLoader(Workspace));
            Loaders.Add(new ReportsLoader(Workspace));
            Loaders.Add(new SystemStatusProvidersLoader(Workspace));
            Loaders.Add(new EntityBrowserItemsLoader(Workspace));
            Loaders.Add(new UnitSwapperLoader(Workspace));
            Loaders.Add(new AreaWidgetExtensionsLoader(Workspace));
            Loaders.Add(new AreaContentCommandHandlersLoader(Workspace));
            Loaders.Add(new DeviceStatusLoader(Workspace));
            Loaders.Add(new InitialConfigurationPagesLoader(Workspace));

            // The subclass hook runs after all loaders are registered, so overrides can inspect or
            // extend Loaders.
            Initialize();
        }

        /// <summary>
        /// Loads the module and its content. Once loaded, the module cannot be unloaded.
        /// </summary>
        public override void Load()
        {
            try
            {
                // Discovery covers only the loaders present at the first Load; types for loaders
                // added afterwards are never discovered.
                if (!m_isTypesDiscovered)
                {
                    foreach (ILoader loader in Loaders)
                    {
                        // Load relies on Discover filling m_discoveredTypes, not on the list it
                        // returns.
                        Discover(loader.SupportedType);
                    }
                    m_isTypesDiscovered = true;
                }

                var toBeLoaded = new Dictionary<ILoader, IList<Type>>();
                var toBeUnloaded = new Dictionary<ILoader, IList<Type>>();
                // Sorts the records: allowed but not loaded go to toBeLoaded, loaded but no longer
                // allowed go to toBeUnloaded, and the rest are left alone.
                foreach (TypeDefinition type in m_discoveredTypes)
                {
                    bool shouldBeLoaded = type.ShouldBeLoaded;
                    if (shouldBeLoaded && !type.IsLoaded)
                    {
                        FindAndAddToTypeLoader(toBeLoaded, type.Type);
                        continue;
                    }
                    if (!shouldBeLoaded && type.IsLoaded)
                        FindAndAddToTypeLoader(toBeUnloaded, type.Type);
                }

                // Unloading runs before loading, from the highest Priority down, the reverse of
                // the load order below.
                foreach (KeyValuePair<ILoader, IList<Type>> kvp in toBeUnloaded.OrderByDescending(c => c.Key.Priority))
                {
                    // Flags change only when the loader reports success. A failed group keeps its
                    // types marked as loaded, so the next Load tries them again.
                    if (Unload(kvp.Key, kvp.Value))
                    {
                        foreach (Type type in kvp.Value)
                        {
                            foreach (TypeDefinition td in m_discoveredTypes)
                            {
                                // Every record with this Type is updated, so a type grouped under
                                // several loaders is marked as soon as any one of its groups
                                // succeeds.
                                if (td.Type == type)
                                    td.IsLoaded = false;
                            }
                        }
                    }
                }

                // Loading runs from the lowest Priority up.
                foreach (KeyValuePair<ILoader, IList<Type>> kvp in toBeLoaded.OrderBy(c => c.Key.Priority))
                {
                    if (Load(kvp.Key, kvp.Value))
                    {
                        foreach (Type type in kvp.Value)
                        {
                            foreach (TypeDefinition td in m_discoveredTypes)
                            {
                                if (td.Type == type)
                                    td.IsLoaded = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends this pass and is traced with the module's Name; flags already
                // changed stay changed.
                ApplicationDiagnostic.Trace("An error occurs while loading module " + Name, e);
            }
        }

        /// <summary>
        /// Lists each record with its live ShouldBeLoaded value, one per line.
        /// </summary>
        private string DisplayModulesTypes()
        {
            var result = new StringBuilder();

            foreach (TypeDefinition typeDef in m_discoveredTypes)
                result.AppendLine(typeDef.ToString());

            return result.ToString();
        }

        /// <summary>
        /// Adds the type under every loader whose SupportedType it implements or derives from,
        /// creating that loader's list on first use. A type that matches no loader is dropped from
        /// the batch.
        /// </summary>
        private void FindAndAddToTypeLoader(Dictionary<ILoader, IList<Type>> typeLoaders, Type type)
        {
            foreach (ILoader loader in Loaders)
            {
                if (loader.SupportedType.IsAssignableFrom(type) || type.IsSubclassOf(loader.SupportedType))
                {
                    if (!typeLoaders.ContainsKey(loader))
                        typeLoaders.Add(loader, new List<Type> { type });
                    else
                        typeLoaders[loader].Add(type);
                }
            }
        }

        private bool IsApplicationTypeSupported(Type type)
        {
            SupportedApplicationTypeAttribute applicationTypeAttribute;
            // A type without the attribute is accepted for any application type.
            return !type.TryGetFirstAttribute(out applicationTypeAttribute) ||
                   applicationTypeAttribute.ApplicationTypes.Contains(ApplicationType);
        }

        private bool IsMachineAllowed(Type type)
        {
            AllowedMachinesAttribute allowedMachine;
            // A type without the attribute is allowed on any machine; otherwise the attribute's
            // IsAvailable decides.
            return !type.TryGetFirstAttribute(out allowedMachine) || allowedMachine.IsAvailable;
        }

        /// <summary>
        /// Combines base discovery with the registered extra assemblies, filters by application
        /// type and machine, and records each new type once with its category. Only newly recorded
        /// Normal types are returned.
        /// </summary>
        protected override IList<Type> Discover(Type interfaceType)
        {
            IList<Type> result = base.Discover(interfaceType);

            if (m_discoverableAssemblies != null && m_discoverableAssemblies.Count > 0)
            {
                foreach (KeyValuePair<Assembly, IList<Type>> kvp in m_discoverableAssemblies)
                {
                    // An assembly is scanned only if one of its registered sample types matches
                    // interfaceType. For example, an assembly registered with one type
                    // implementing interface X is scanned when discovering X and skipped for every
                    // other interface.
                    if (kvp.Value.Any(c => interfaceType.IsAssignableFrom(c) || c.IsSubclassOf(interfaceType)))
                    {
                        IList<Type> types = Discover(kvp.Key, interfaceType);
                        if (types != null && types.Count > 0)
                        {
                            foreach (Type type in types)
                            {
                                // Types from extra assemblies are appended to the base result, so
                                // a type found by both appears twice here but is recorded only
                                // once below.
                                result.Add(type);
                            }
                        }
                    }
                }
            }

            // apply rules to load or unload types
            var batch = new List<Type>();
            foreach (Type type in result)
            {
                // Types that fail either check are never recorded, so Load never loads them.
                bool shouldBeLoaded = IsApplicationTypeSupported(type) && IsMachineAllowed(type);
                if (shouldBeLoaded)
                {
                    AllowOfflineExecutionAttribute allowOfflineExecutionAsttribute;
                    // The offline attribute takes precedence over every login-related attribute
                    // checked below.
                    if (type.TryGetFirstAttribute(out allowOfflineExecutionAsttribute))
                    {
                        // A type already recorded by an earlier loader's discovery keeps its first
                        // category.
                        if (m_discoveredTypes.All(c => c.Type != type))
                            m_discoveredTypes.Add(new TypeDefinition(Workspace, type, false, DiscoveredType.AvailableOffline));
                    }
                    else
                    {
                        // Any of the four attributes below makes the type depend on a logged-on
                        // proxy; the checks stop at the first one found.
                        bool discoverProxyNeeded = false;

                        // features only available with proxy after login, modules with no restriction are already registered
                        //availability attribute means module is loaded after login.
                        object[] featureAttributes = type.GetCustomAttributes(typeof(FeatureAvailabilityAttribute),
                            true);
                        if (featureAttributes.Any())
                        {
                            discoverProxyNeeded = true;
                        }

                        if (!discoverProxyNeeded)
                        {
                            PrivilegeSecurityAttribute[] privilegeSecurityAttribute =
                                (PrivilegeSecurityAttribute[])
                                    type.GetCustomAttributes(typeof(PrivilegeSecurityAttribute), true);
                            if (privilegeSecurityAttribute.Any())
                            {
                                discoverProxyNeeded = true;
                            }
                        }

                        if (!discoverProxyNeeded)
                        {
                            AccessReservedToAdminAttribute[] adminAttribute = (AccessReservedToAdminAttribute[])
                                type.GetCustomAttributes(typeof(AccessReservedToAdminAttribute), true);
                            if (adminAttribute.Any())
                            {
                                discoverProxyNeeded = true;
                            }
                        }

                        if (!discoverProxyNeeded)
                        {
                            AnyRequiredPrivilegesAttribute[] anyRequiredPrivilegesAttribute = (AnyRequiredPrivilegesAttribute[])
                              type.GetCustomAttributes(typeof(AnyRequiredPrivilegesAttribute), true);
                            if (anyRequiredPrivilegesAttribute.Any())
                            {
                                discoverProxyNeeded = true;
                            }
                        }

                        if (!discoverProxyNeeded)
                        {
                            if (m_discoveredTypes.All(c => c.Type != type))
                            {
                                m_discoveredTypes.Add(new TypeDefinition(Workspace, type, false, DiscoveredType.Normal));
                                // Only newly recorded Normal types go into the batch; offline and
                                // proxy-dependent types are recorded but not returned.
                                batch.Add(type);
                            }
                        }
                        else
                        {
                            // Recorded as RequiredProxy, so ShouldBeLoaded checks features and
                            // privileges again on each Load.
                            if (m_discoveredTypes.All(c => c.Type != type))
                                m_discoveredTypes.Add(new TypeDefinition(Workspace, type, false, DiscoveredType.RequiredProxy));
                        }
                    }
                }
            }

            return batch;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected virtual void Initialize()
        { }

        private void SubscribeWorkspaceModules()
        {
            // Attaches the two-parameter OnWorkspaceModuleLoaded, the same handler that
            // UnsubscribeWorkspaceModules removes.
            if (Workspace != null && Workspace.Modules != null)
                Workspace.Modules.Loaded += OnWorkspaceModuleLoaded;
        }

        private void UnsubscribeWorkspaceModules()
        {
            if (Workspace != null && Workspace.Modules != null)
                Workspace.Modules.Loaded -= OnWorkspaceModuleLoaded;
        }
        #endregion
    }
}
