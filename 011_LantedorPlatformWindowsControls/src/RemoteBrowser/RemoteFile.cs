/*
 * Models one file node of a remote folder tree, keeping its byte size in a WPF dependency property
 * so bindings can follow it. The public constructor always passes false for the dummy-item flag to
 * the base constructor. As a leaf, the node ends its child loading at once.
 */
using System.Collections.Generic;
using System.Linq;
using Lantedor.Concurrency;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    /// <summary>
    /// Represents a file to be listed in a remote tree view browser.
    /// </summary>
    public class RemoteFile : RemoteItem
    {
        /// <summary>
        /// Files have a file size in bytes.
        /// </summary>
        public long Size
        {
            // The cast cannot fail because the property is registered as long with a default of
            // 0L, so a file whose size was never set reads 0; an int default of 0 would fail
            // registration against the long type.
            get { return (long)GetValue(RemoteFile.SizeProperty); }
            set { SetValue(RemoteFile.SizeProperty, value); }
        }

        /// <summary>
        /// Dependency property for the <see cref="Size"/> property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(long), typeof(RemoteFile), new PropertyMetadata(0L));

        /// <summary>
        /// Constructor only for the place holder items
        /// </summary>
        /// <param name="parent">Parent of the item. If not null, the new item will be inserted in the parent's children collection.</param>
        /// <param name="server">Managed host containing the items to be listed in the remote tree view browser.</param>
        /// <param name="addDummyItem">True to add a dummy item as a resolved item</param>
        private RemoteFile(RemoteItem parent, IServerInformationService server, bool addDummyItem) : base(parent, server, addDummyItem) { }

        /// <summary>
        /// Default constructor.
        /// <param name="parent">Parent of the item. If not null, the new item will be inserted in the parent's children collection.</param>
        /// <param name="server">Managed host containing the items to be listed in the remote tree view browser.</param>
        /// </summary>
        public RemoteFile(RemoteItem parent, IServerInformationService server) : this (parent, server, false) { }
        /// <summary>
        /// Files have no children
        /// </summary>
        /// <returns>Enumerator that only returns from the call flow</returns>
        public override IEnumerator<IContinuation> LoadChildren()
        {
            // Yields a single CallFlowReturn and nothing else, so the continuation-driven load
            // ends straight away without creating any child items.
            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Sorting name of the file
        /// </summary>
        protected override void SetSortingName()
        {
            // Every file key begins with "1", so "log.txt" becomes "1log.txt" and files group
            // together when sorted, ordered by name within the group.
            SortingName = "1" + Name;
        }

        public override string ToString()
        {
            // Returns only the name, without the size, wherever the item is turned into text.
            return Name;
        }
    }
}
