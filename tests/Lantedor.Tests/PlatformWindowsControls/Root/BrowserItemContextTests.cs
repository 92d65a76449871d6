/*
 * Checks that BrowserItemContext works as a hash key: contexts with the same entity and partition
 * are equal and hash alike, while one built from the entity alone is a different key.
 */
using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Root
{
    public class BrowserItemContextTests
    {
        [Fact]
        public void ContextsWithTheSameEntityAndPartition_AreOneKey()
        {
            Guid entity = Guid.NewGuid();
            Guid partition = Guid.NewGuid();
            var contexts = new HashSet<BrowserItemContext> { new BrowserItemContext(entity, partition) };

            Assert.True(contexts.Contains(new BrowserItemContext(entity, partition)));
            Assert.False(contexts.Contains(new BrowserItemContext(entity)));
            // The static object.Equals calls the instance Equals for two non-null values.
            Assert.True(Equals(new BrowserItemContext(entity, partition), new BrowserItemContext(entity, partition)));
        }
    }
}
