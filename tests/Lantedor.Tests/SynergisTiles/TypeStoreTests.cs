/*
 * Checks how the shared TypeStore instance resolves type names. Framework and tiles types resolve,
 * while FileDrop, DragSource and unknown names give null. A type in a module's assembly is found
 * after Initialize, even when it was asked for and missed before.
 */
using System;
using System.Threading;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Workspace;
using Lantedor.Workspace.Modules;
using Moq;
using Xunit;

namespace Lantedor.Tests.SynergisTiles
{
    public class TypeStoreTests
    {
        /// <summary>
        /// Nested here so that the store doesn't resolve its name before Initialize, as the first
        /// assertion of the second test requires.
        /// </summary>
        private sealed class ModuleContent : IContent
        {
        }

        private sealed class ContentModule : IModule
        {
            public string Name => "contents";

            public void Initialize(IWorkspace workspace)
            {
            }

            public void Load()
            {
            }
        }

        [Fact]
        public void Get_ResolvesTypeNames_AndSkipsTheShellFormats()
        {
            TypeStore store = TypeStore.Instance;

            Assert.Equal(typeof(Guid), store.Get("System.Guid"));
            Assert.Equal(typeof(TileContentGroup), store.Get(typeof(TileContentGroup).FullName));
            Assert.Null(store.Get("FileDrop"));
            Assert.Null(store.Get("DragSource"));
            Assert.Null(store.Get("No.Such.Type"));
        }

        [Fact]
        public void Initialize_FindsAModuleContentType_AskedForBeforeTheScan()
        {
            TypeStore store = TypeStore.Instance;
            string name = typeof(ModuleContent).FullName;
            Assert.Null(store.Get(name));

            var workspace = new Mock<IWorkspace>();
            workspace.SetupGet(w => w.Modules).Returns(new ModuleCollection { new ContentModule() });
            store.Initialize(workspace.Object);
            // Initialize finishes its scan in the background, so the lookup is polled up to 100
            // times, 50 ms apart, which is about five seconds, before the final assertion.
            for (int i = 0; i < 100 && store.Get(name) == null; i++)
            {
                Thread.Sleep(50);
            }

            Assert.Equal(typeof(ModuleContent), store.Get(name));
        }
    }
}
