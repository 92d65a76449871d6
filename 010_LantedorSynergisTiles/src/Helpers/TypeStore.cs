/*
 * Maps data-format names to .NET types through one lazily created instance. The constructor
 * pre-registers common format names with a null type so they resolve to nothing. Get resolves any
 * other name on first request with Type.GetType and remembers the answer. Initialize starts a
 * background scan that adds every IContent type, under its full name, from this assembly, the SDK
 * workspace assembly and each workspace module's assembly. Until that scan has run, Get only knows
 * the defaults and what Type.GetType finds.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Windows.Data.Diagnostics;

namespace Lantedor.Synergis.Tiles.Helpers
{
    public sealed class TypeStore
    {
        #region Members

        /// <summary>
        /// Created on first access to Instance and reused for every later call.
        /// </summary>
        private static TypeStore instance;

        /// <summary>
        /// A null value records that a name is known not to map to a type, so later lookups stop
        /// here without calling Type.GetType again.
        /// </summary>
        private readonly Dictionary<string, Type> m_dicTypes = new Dictionary<string, Type>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the instance of TypeStore.
        /// </summary>
        public static TypeStore Instance
        {
            get
            {
                if (instance == null) instance = new TypeStore();
                return instance;
            }
        }

        #endregion

        private TypeStore()
        {
            InsertDefaultTypes();
        }

        /// <summary>
        /// Cleans the types buffered in the type store.
        /// </summary>
        [DebugMethod(DisplayName = "clean", Description = "Cleans the types buffered in the type store", IsHidden = true, IsSecured = true)]
        public void Clean()
        {
            // The defaults are cleared too, so their names go back through Type.GetType on the
            // next Get.
            lock (m_dicTypes)
            {
                m_dicTypes.Clear();
            }
            Log("Type store has been cleaned.\r\n");
        }

        /// <summary>
        /// Checks if type store is in a valid state.
        /// </summary>
        [DebugMethod(DisplayName = "diag", Description = "Shows a diagnostic of the type store")]
        public void DisplayDiagnostic()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.AppendLine();
            buffer.AppendLine("---------------------------------------------------------");
            buffer.AppendLine("-- Type store diagnostic                               --");
            buffer.AppendLine("---------------------------------------------------------");
            buffer.AppendLine(string.Format("Count = {0}", m_dicTypes.Count));
            buffer.AppendLine("- - - - - - - - - - - - - - - - - - - - - - - - - - - - -");
            int index = 1;
            lock (m_dicTypes)
            {
                foreach (KeyValuePair<string, Type> current in m_dicTypes)
                {
                    // Each entry shows a two-digit 1-based index, the name and whether a type is
                    // mapped. Index 7 with name FileDrop and no type prints 07: FileDrop
                    // (IsValid=False).
                    buffer.AppendLine(string.Format("{0:00}: {1} (IsValid={2})", index++, current.Key, current.Value != null));
                }
            }
            buffer.AppendLine("---------------------------------------------------------");
            buffer.AppendLine();
            Log(buffer.ToString());
        }


        /// <summary>
        /// Initializes the TypeStore instance.
        /// </summary>
        /// <param name="workspace">The base workspace.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // Returns at once while the scan runs on a thread-pool thread. A Get made before the
            // scan finishes misses the types only the scan adds.
            System.Threading.ThreadPool.QueueUserWorkItem((a) => InternalInitialize(workspace));
        }

        /// <summary>
        /// Gets the type of the specified name.
        /// </summary>
        /// <param name="typeName">The name of the type.</param>
        /// <returns>The type instance.</returns>
        public Type Get(string typeName)
        {
            Type format = null;
            lock (m_dicTypes)
            {
                // A cached null is returned as is, so a name that resolved to nothing is never looked
                // up again.
                if (m_dicTypes.ContainsKey(typeName))
                {
                    format = m_dicTypes[typeName];
                }
                else
                {
                    try
                    {
                        // With a plain name, Type.GetType only searches the calling assembly and
                        // mscorlib and returns null otherwise, and that null is cached too. If it
                        // throws, nothing is cached and the next call tries again.
                        format = Type.GetType(typeName);
                        m_dicTypes.Add(typeName, format);
                    }
                    catch { }
                }
            }
            return format;
        }

        /// <summary>
        /// These format names, including DragDropHelper's DragSource format, are held with null
        /// types so GetDraggableFormat skips them.
        /// </summary>
        private void InsertDefaultTypes()
        {
            m_dicTypes.Add("Shell IDList Array", null);
            m_dicTypes.Add("Shell Object Offsets", null);
            m_dicTypes.Add("UsingDefaultDragImage", null);
            m_dicTypes.Add("DragImageBits", null);
            m_dicTypes.Add("DragContext", null);
            m_dicTypes.Add("InShellDragLoop", null);
            m_dicTypes.Add("FileDrop", null);
            m_dicTypes.Add("FileNameW", null);
            m_dicTypes.Add("FileName", null);
            m_dicTypes.Add("PersistentObject", null);
            m_dicTypes.Add("DragSourceHelperFlags", null);
            m_dicTypes.Add("IsShowingLayered", null);
            m_dicTypes.Add("DragWindow", null);
            m_dicTypes.Add("IsComputingImage", null);
            m_dicTypes.Add("DropDescription", null);
            m_dicTypes.Add("DisableDragText", null);
            m_dicTypes.Add("ComputedDragImage", null);
            m_dicTypes.Add("IsShowingText", null);
            m_dicTypes.Add("Text", null);
            m_dicTypes.Add("OEMText", null);
            m_dicTypes.Add("UnicodeText", null);
            m_dicTypes.Add("Woozle", null);
            m_dicTypes.Add("Object Descriptor", null);
            m_dicTypes.Add("Rich Text Format", null);
            m_dicTypes.Add("HTML Format", null);
            m_dicTypes.Add("System.String", null);
            m_dicTypes.Add("EnhancedMetafile", null);
            m_dicTypes.Add("System.Drawing.Imaging.Metafile", null);
            m_dicTypes.Add("MetaFilePict", null);
            m_dicTypes.Add("Embed Source", null);
            m_dicTypes.Add("Link Source", null);
            m_dicTypes.Add("Link Source Descriptor", null);
            m_dicTypes.Add("ObjectLink", null);
            m_dicTypes.Add("HyperlinkWordBkmk", null);
            m_dicTypes.Add(DragDropHelper.DragSourceFormat, null);
        }

        private void InternalInitialize(Lantedor.Workspace.IWorkspace workspace)
        {
            try
            {
                //Left the following code in a try catch because this class usually never dies
                //and we don't want it to block the app.
                HashSet<Assembly> assemblies = new HashSet<Assembly>();
                // The HashSet keeps each assembly once even when several modules come from the
                // same assembly.
                assemblies.Add(Assembly.GetExecutingAssembly());

                // Takes the first loaded assembly whose lower-cased full name starts with
                // lantedor.sdk.workspace. If none is loaded, it is left out.
                Assembly sdkWorkspace = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.FullName.ToLowerInvariant().StartsWith("lantedor.sdk.workspace")).FirstOrDefault();
                if (sdkWorkspace != null)
                    assemblies.Add(sdkWorkspace);


                foreach (var module in workspace.Modules)
                {
                    Type type = module.GetType();
                    assemblies.Add(type.Assembly);
                }


                List<Type> contentTypes = new List<Type>();
                foreach (Assembly assembly in assemblies)
                {
                    try
                    {
                        // GetTypes can throw when some of an assembly's types fail to load. That
                        // assembly is traced and skipped while the others are still scanned.
                        foreach (Type type in assembly.GetTypes())
                        {
                            if (type.IsImplementationOf(typeof(IContent)))
                            {
                                contentTypes.Add(type);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        ApplicationDiagnostic.Trace("Unable to extract types from " + assembly.FullName, ex);
                    }
                }


                lock (m_dicTypes)
                {
                    foreach (var type in contentTypes)
                    {
                        var fullName = type.FullName;
                        if (!string.IsNullOrEmpty(fullName))
                        {
                            // A name that is already present keeps its entry unless that entry is
                            // null, in which case the scanned type replaces it. Types without a full
                            // name are skipped.
                            if (!m_dicTypes.ContainsKey(fullName) || m_dicTypes[fullName] == null)
                            {
                                m_dicTypes[fullName] = type;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any other failure is only traced, so the background work never throws.
                ApplicationDiagnostic.Trace("Error occured while initializing the TypeStore", e);
            }
        }

        private static void Log(string strMessage)
        {
            DebugMethodContext.Output.AppendLine(strMessage);
        }
    }
}
