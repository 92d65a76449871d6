using System;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Helpers;
using Xunit;

namespace Lantedor.Tests.SynergisTiles
{
    public class TypeStoreTests
    {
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
    }
}
