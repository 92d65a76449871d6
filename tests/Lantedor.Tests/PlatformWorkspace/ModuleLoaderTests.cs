/*
 * Drives ModuleLoader through a manifest that each test instance writes to a uniquely named XML
 * file, with LANTEDOR_APPDATA pointed at a fresh temp folder; Dispose puts the variable back and
 * removes both. CreateWorkspace builds an in-process directory that holds a system configuration
 * entity, with or without a licence. It logs on, wraps a TestWorkspace as IWorkspace with
 * MemberDispatchProxy and initializes the FeatureAvailabilityManager singleton with that
 * workspace. The loader is then initialized with the workspace and the manifest, and the tests
 * read its module definitions, their licensed and unlicensed split, and their validity. Because
 * the singleton is shared, the class joins the FeatureAvailabilityManager collection, so xUnit
 * does not run it in parallel with other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Workspace.Modules;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Modules.Loaders;
using Lantedor.Workspace;
using Lantedor.Workspace.Modules;
using Xunit;

namespace Lantedor.Tests.PlatformWorkspace
{
    /// <summary>
    /// The module of this assembly; it needs the maps feature of the licence.
    /// </summary>
    [FeatureAvailability("39889e92-6622-44e2-b08d-3d7c3fc50d03")]
    public sealed class LicensedTestModule : Lantedor.Workspace.Modules.ModuleBase
    {
    }

    [Collection("FeatureAvailabilityManager")]
    public sealed class ModuleLoaderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// manifest name and no two tests write the same file.
        /// </summary>
        readonly string m_manifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules-" + Guid.NewGuid().ToString("N") + ".xml");
        readonly string m_appData = Path.Combine(Path.GetTempPath(), "modules-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the value from before
        /// the constructor overrides it, and Dispose restores that value.
        /// </summary>
        readonly string m_oldAppData = Environment.GetEnvironmentVariable("LANTEDOR_APPDATA");

        public ModuleLoaderTests()
        {
            Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", m_appData);
            // Three modules: the tiles module with one report and one task, this test assembly
            // (which holds LicensedTestModule), and Lantedor.Missing, which the first test expects
            // to be absent from loader.Modules.
            new XDocument(new XElement("Modules",
                new XElement("Module", new XAttribute("AssemblyName", "Lantedor.Synergis.Tiles"),
                    new XElement("Report", new XAttribute("AssemblyName", "Lantedor.Synergis.Reporting.AutoVu")),
                    new XElement("Task", new XAttribute("AssemblyName", "Lantedor.Platform.Maps"))),
                new XElement("Module", new XAttribute("AssemblyName", "Lantedor.Tests")),
                new XElement("Module", new XAttribute("AssemblyName", "Lantedor.Missing")))).Save(m_manifest);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", m_oldAppData);
            File.Delete(m_manifest);
            // The folder may never have been created, and Directory.Delete throws on a folder that
            // does not exist.
            if (System.IO.Directory.Exists(m_appData))
            {
                System.IO.Directory.Delete(m_appData, true);
            }
        }

        /// <summary>
        /// The members of the workspace that the loader and the modules read.
        /// </summary>
        public sealed class TestWorkspace
        {
            public TestWorkspace(IDatastoreProxy proxy)
            {
                Proxy = proxy;
            }

            public IDatastoreProxy Proxy { get; }

            public ModuleCollection Modules { get; } = new ModuleCollection();

            public Lantedor.Workspace.Services.ServiceCollection Services { get; } = new Lantedor.Workspace.Services.ServiceCollection();

            public bool IsInitialized => false;

            public ApplicationType ApplicationType => ApplicationType.SecurityDesk;

            public event EventHandler<InitializedEventArgs> Initialized;
        }

        /// <summary>
        /// Returns the proxy, which is passed to the loader, and the target, so a test can inspect
        /// the modules the loader adds to it.
        /// </summary>
        static (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace, TestWorkspace Target) CreateWorkspace(bool licensed)
        {
            var system = new XElement("entity", new XAttribute("type", EntityType.SystemConfiguration), new XAttribute("guid", Guids.SystemConfiguration), new XAttribute("name", "System"));
            // Only the licensed variant gets a licence element, and the licence test shows that
            // this is what makes the feature-bound module valid.
            if (licensed)
            {
                system.Add(new XElement("license", new XAttribute("szPackageName", "Standard")));
            }
            var client = new DirectoryClient(new InProcessDirectory(new XDocument(new XElement("directory", new XAttribute("user", "admin"), new XAttribute("password", "secret"), system))));
            client.LogOn("admin", "secret");
            var target = new TestWorkspace(client.Proxy);
            var workspace = MemberDispatchProxy.Create<Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace>(target);
            // Initializing the shared manager again points it at the new workspace, and the
            // licence test relies on this to change the validity of a definition it already holds.
            FeatureAvailabilityManager.Instance.Initialize(workspace);
            return (workspace, target);
        }

        [Fact]
        public void TheManifestsModulesAreLoadedOnceIntoTheWorkspace()
        {
            var (workspace, target) = CreateWorkspace(false);
            var loader = new ModuleLoader();
            loader.Initialize(workspace, m_manifest);

            // The list follows manifest order and leaves out Lantedor.Missing.
            Assert.Equal(new[] { "Lantedor.Synergis.Tiles", "Lantedor.Tests" }, loader.Modules.Select(m => m.AssemblyName));
            // Only the tiles definition is unlicensed; LicensedTestModule, which has a
            // FeatureAvailability attribute, is returned by GetLicensedModules instead.
            ModuleAssemblyDefinition tiles = Assert.Single(loader.GetUnlicensedModules());
            Assert.Equal("Lantedor.Synergis.Reporting.AutoVu", Assert.Single(tiles.Reports).AssemblyName);
            Assert.Equal("Lantedor.Platform.Maps", Assert.Single(tiles.Tasks).AssemblyName);

            // Called twice on purpose: the single module expected below shows that the second call
            // adds no second instance.
            loader.InitializeModule(tiles);
            loader.InitializeModule(tiles);

            IModule module = Assert.Single(target.Modules);
            Assert.Equal("Lantedor.Synergis.Tiles.TilesModule", module.GetType().FullName);
            Assert.True(tiles.Module.AssemblyLoaded);
            Assert.Same(module, tiles.Module.Instance);

            // In the monitoring client the tiles module loads the content builder extensions (its loading runs WPF).
            var loaders = (System.Collections.IEnumerable)typeof(Lantedor.Workspace.Modules.ModuleBase).GetProperty("Loaders", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
            // Loaders is not public on ModuleBase, hence the reflection; exactly one
            // ContentBuildersLoader is expected among them.
            Assert.Single(loaders.OfType<ContentBuildersLoader>());
        }

        [Fact]
        public void AModuleThatNeedsAFeatureIsValidOnlyUnderALicenceThatGivesIt()
        {
            var loader = new ModuleLoader();
            loader.Initialize(CreateWorkspace(false).Workspace, m_manifest);
            ModuleAssemblyDefinition licensed = Assert.Single(loader.GetLicensedModules());
            Assert.Equal(typeof(LicensedTestModule), licensed.Module.ModuleType);
            // Loaded under a workspace without a licence, the feature-bound module is not valid.
            Assert.False(licensed.Module.IsValid);

            // The result is discarded, because only the re-initialization of the shared manager
            // matters; the same definition then reports valid, so IsValid is evaluated against the
            // manager's current state.
            CreateWorkspace(true);
            Assert.True(licensed.Module.IsValid);
            Assert.True(loader.GetUnlicensedModules().Single().Module.IsValid);
        }

        [Fact]
        public void WithoutAManifestThereIsNoModule()
        {
            var loader = new ModuleLoader();
            // A manifest path that does not exist leaves the loader empty rather than making
            // Initialize fail.
            loader.Initialize(CreateWorkspace(false).Workspace, m_manifest + ".missing");

            Assert.Empty(loader.Modules);
            Assert.Empty(loader.GetUnlicensedModules());
        }
    }
}
