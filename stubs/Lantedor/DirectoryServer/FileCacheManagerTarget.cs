// Stand-in for the directory client (the directory server is not rebuilt here): the file cache. The in-process
// directory serves no tile plug-ins, so the download callback is kept for when one would be downloaded. The files that
// entities keep (custom icons, custom field pictures) are the directory's elements
//   <file owner="guid" guid="guid" category="System|CustomField" customField="guid">base64 bytes</file>
// when the file cache is made with the directory client.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.DirectoryServer
{
    public sealed class FileCacheManagerTarget
    {
        EventHandler<TilePluginDownloadEventArgs> m_tilePluginDownloadCallback;
        readonly DirectoryClient m_client;

        public FileCacheManagerTarget()
        {
        }

        public FileCacheManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        /// <summary>
        /// The bytes of the file the owner keeps under the guid, or null.
        /// </summary>
        public byte[] GetFile(Guid ownerGuid, Guid fileGuid)
        {
            XElement file = FindFile(ownerGuid, fileGuid);
            return file == null ? null : Convert.FromBase64String(file.Value);
        }

        /// <summary>
        /// Keeps the icon (as PNG) under the guid; false when one is kept there already and may not be overwritten.
        /// </summary>
        public bool SetCustomIcon(Guid ownerGuid, Image image, Guid iconGuid, bool overwrite)
        {
            if (image == null || (FindFile(ownerGuid, iconGuid) != null && !overwrite))
            {
                return false;
            }
            Store(ownerGuid, iconGuid, FileCacheCategories.System, Guid.Empty, image);
            return true;
        }

        public void RemoveFile(Guid ownerGuid, Guid fileGuid, FileCacheCategories category)
        {
            FindFile(ownerGuid, fileGuid)?.Remove();
        }

        public Image GetCustomFieldPicture(Guid entityGuid, Guid imageGuid, Guid customFieldGuid)
        {
            byte[] bytes = GetFile(entityGuid, imageGuid);
            return bytes == null ? null : Image.FromStream(new MemoryStream(bytes));
        }

        /// <summary>
        /// Keeps the picture of the entity's custom field in place of the one kept before; returns its guid (none for no picture).
        /// </summary>
        public Guid SetCustomFieldPicture(Guid entityGuid, Guid customFieldGuid, Image image)
        {
            foreach (XElement old in Files().Where(f => (Guid?)f.Attribute("owner") == entityGuid && (Guid?)f.Attribute("customField") == customFieldGuid).ToList())
            {
                old.Remove();
            }
            if (image == null)
            {
                return Guid.Empty;
            }
            Guid imageGuid = Guid.NewGuid();
            Store(entityGuid, imageGuid, FileCacheCategories.CustomField, customFieldGuid, image);
            return imageGuid;
        }

        System.Collections.Generic.IEnumerable<XElement> Files()
        {
            return m_client == null ? Enumerable.Empty<XElement>() : m_client.Directory.Document.Root.Elements("file");
        }

        XElement FindFile(Guid ownerGuid, Guid fileGuid)
        {
            return Files().FirstOrDefault(f => (Guid?)f.Attribute("owner") == ownerGuid && (Guid?)f.Attribute("guid") == fileGuid);
        }

        void Store(Guid ownerGuid, Guid fileGuid, FileCacheCategories category, Guid customFieldGuid, Image image)
        {
            if (m_client == null)
            {
                throw new InvalidOperationException("The file cache keeps no files without the directory.");
            }
            FindFile(ownerGuid, fileGuid)?.Remove();
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                var file = new XElement("file", new XAttribute("owner", ownerGuid), new XAttribute("guid", fileGuid), new XAttribute("category", category), Convert.ToBase64String(stream.ToArray()));
                if (customFieldGuid != Guid.Empty)
                {
                    file.SetAttributeValue("customField", customFieldGuid);
                }
                m_client.Directory.Document.Root.Add(file);
            }
        }

        public void SetTilePluginDownloadCallback(EventHandler<TilePluginDownloadEventArgs> callback)
        {
            m_tilePluginDownloadCallback = callback;
        }
    }
}
