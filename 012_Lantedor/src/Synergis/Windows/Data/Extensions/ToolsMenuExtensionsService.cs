/*
 * Loads the list of tools-menu extensions from an XML file beside the application, and hands it
 * out through a Begin/End asynchronous pair. When no file exists, it first writes a default file
 * with one entry. BeginRetrieve either completes at once from the cached list or queues Load on
 * the thread pool. Load deserializes the file, initializes each entry with the workspace given to
 * Initialize, and drops entries whose AdaptedFileName is not an existing file. Initialize should
 * run before the first retrieval, and FilePath must be set before it, because the first successful
 * load is cached for the life of the instance.
 */
namespace Lantedor.Synergis.Windows.Data.Extensions
{
    using Lantedor.Workspace;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// A extension service that exposes the tools menu extension
    /// </summary>
    public sealed class ToolsMenuExtensionsService : IWorkspaceExtension
    {
        private const string FileName = "ToolsMenuExtensions.xml";
        /// <summary>
        /// Cache filled by the first successful load; while it is null, every BeginRetrieve reads
        /// the file again.
        /// </summary>
        private List<ToolsMenuExtension> m_extensions;

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the workspace.
        /// </summary>
        //--------------------------------------------------------------------------------------------
        public IWorkspace Workspace
        {
            get; private set;
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets/sets the extensions' xml file path.
        /// </summary>
        //--------------------------------------------------------------------------------------------
        public string FilePath
        {
            get; set;
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the ToolsMenuExtensionService class.
        /// </summary>
        //--------------------------------------------------------------------------------------------
        public ToolsMenuExtensionsService()
        {
            // Defaults to the file beside the executable; callers may point FilePath elsewhere
            // before the first retrieval.
            FilePath = Path.Combine(Application.StartupPath, FileName);
        }

        //--------------------------------------------------------------------------------------------
        #region IWorkspaceExtension Members
        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes the extension.
        /// </summary>
        /// <param name="workspace">The workspace for which we handle extensions.</param>
        //--------------------------------------------------------------------------------------------
        public void Initialize(IWorkspace workspace)
        {
            // Rejecting null here keeps Workspace non-null once set, since Load passes it to every
            // extension it reads.
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            Workspace = workspace;
        }

        //--------------------------------------------------------------------------------------------
        #endregion
        #region ToolsMenuExtension members
        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Begins the retrieval of the extension users.
        /// </summary>
        /// <param name="callback">Async callback.</param>
        /// <param name="state">Async state.</param>
        /// <returns>The async result.</returns>
        //--------------------------------------------------------------------------------------------
        public IAsyncResult BeginRetrieve(AsyncCallback callback, object state)
        {
            // The result carries the caller's callback and state and is returned before any file
            // work is done, whether completion happens now or later on a pool thread.
            AsyncResult<IList<ToolsMenuExtension>> ar = new AsyncResult<IList<ToolsMenuExtension>>(callback, state);
            if (m_extensions != null)
            {
                // A cached list completes synchronously; EndRetrieve copies it, so callers never
                // get the cached instance itself.
                ar.Complete(m_extensions);
            }
            else
            {
                WaitCallback getUsers = (object c) =>
                {
                    try
                    {
                        // Load returns null when reading or deserializing failed; that case
                        // completes with an empty list rather than an error, and leaves the cache
                        // empty so the next call reads the file again.
                        IList<ToolsMenuExtension> users = Load();
                        if (users != null)
                        {
                            // The cache holds a copy, while the caller's result is the loaded list
                            // itself.
                            m_extensions = new List<ToolsMenuExtension>(users);
                            ar.Complete(users);
                        }
                        else
                        {
                            ar.Complete(new List<ToolsMenuExtension>());
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception escaping Load completes the result with the error instead
                        // of a list.
                        ar.Complete(e);
                    }
                };

                ThreadPool.QueueUserWorkItem(getUsers);
            }
            return ar;
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Ends the retrieval of the users.
        /// </summary>
        /// <param name="ar">The async ersult.</param>
        /// <returns>The users.</returns>
        //--------------------------------------------------------------------------------------------
        public IList<ToolsMenuExtension> EndRetrieve(IAsyncResult ar)
        {
            // Blocks until either the synchronous path or the work item has called Complete.
            ar.AsyncWaitHandle.WaitOne();
            IList<ToolsMenuExtension> result = ((AsyncResult<IList<ToolsMenuExtension>>)ar).Result;
            // A fresh list is returned on every call, so edits by the caller reach neither the
            // stored result nor the cache.
            return new List<ToolsMenuExtension>(result);
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Loads the xml file.
        /// </summary>
        /// <returns>The list of extensions.</returns>
        //--------------------------------------------------------------------------------------------
        private IList<ToolsMenuExtension> Load()
        {
            // A missing file is written with the default content first, so a first run leaves a
            // template file on disk.
            if (!File.Exists(FilePath))
            {
                Save();
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<ToolsMenuExtension>));
                using (StreamReader reader = new StreamReader(FilePath))
                {
                    // The as-cast yields null if the root is of another type, and the null check
                    // below then skips the filtering.
                    IList<ToolsMenuExtension> extensions = serializer.Deserialize(reader) as IList<ToolsMenuExtension>;
                    if (extensions != null)
                    {
                        for (int n = 0; n < extensions.Count; n++)
                        {
                            ToolsMenuExtension item = extensions[n];
                            // Every entry is initialized before its file check, so entries removed
                            // below have been initialized too. The cast is unchecked: a workspace
                            // not of that type throws, and the catch below turns that into a null
                            // result.
                            item.Initialize((Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)Workspace);

                            string typeName = item.AdaptedFileName;
                            if (!string.IsNullOrEmpty(typeName) && File.Exists(typeName))
                            {
                                // Tools menu extensions will be valid only if we can load their assembly on disk
                            }
                            else
                            {
                                // The post-decrement removes index n and steps back one, so after
                                // the loop's n++ the same index is examined again. Example: with
                                // entries A, B, C and B invalid, B is removed at n = 1, n becomes
                                // 0 and then 1, and C, now at index 1, is checked next.
                                extensions.RemoveAt(n--);
                            }
                        }
                    }
                    return extensions;
                }
            }
            catch
            {
            }
            // Reached on any exception, including a file that Save could not create; BeginRetrieve
            // turns this null into an empty list.
            return null;
        }

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Creates the default xml content.
        /// </summary>
        //--------------------------------------------------------------------------------------------
        private void Save()
        {
            List<ToolsMenuExtension> extensions = new List<ToolsMenuExtension>();
            // One entry with empty values gives the file a complete example of the serialized
            // shape.
            ToolsMenuExtension extension = new ToolsMenuExtension(string.Empty, string.Empty, string.Empty);
            extensions.Add(extension);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<ToolsMenuExtension>));
                // Overwrites any existing file (append is false) and writes UTF-8; a failure is
                // swallowed, and Load then fails when it opens the file.
                using (StreamWriter writer = new StreamWriter(FilePath, false, Encoding.UTF8))
                {
                    serializer.Serialize(writer, extensions);
                }
            }
            catch
            {
            }
        }

        //--------------------------------------------------------------------------------------------
        #endregion
    }
}
