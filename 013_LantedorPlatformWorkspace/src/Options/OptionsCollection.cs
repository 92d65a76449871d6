/*
 * Imports and exports workspace option extensions as XML and, in the Monitor application, applies
 * a default options file automatically. Initialize takes the proxy from the workspace and hooks
 * the log-on, workspace-initialized and modules-loaded events. Log-on reloads options. The two
 * workspace events drive ImportIfRequired for local and machine settings, first for the extensions
 * present at initialization and then for those added by modules, followed by a one-time per-user
 * import. ImportIfRequired calls Import once per persistence attribute, Import calls Save, and
 * Save pushes changes to the directory through the proxy, while a marker file per attribute folder
 * records when an import last succeeded.
 */
namespace Lantedor.Platform.Workspace.Options
{
    public class OptionsCollection : Lantedor.Workspace.Options.OptionsCollection
    {
        /// <summary>
        /// Default options file name, resolved against the application startup folder both as the
        /// import source and as the file whose write time RequiresImport compares.
        /// </summary>
        private const string DefaultOptionsFileName = "DefaultOptions.xml";
        private const string IsEnabledTag = "IsEnabled";
        /// <summary>
        /// Marker file written into a persistence folder after a successful import; only its last
        /// write time is read back. FindLastImportTime and SaveLastImportTime build this path with
        /// the same literal name.
        /// </summary>
        private const string LastImportFileName = "LastDefaultOptionsImport.xml";
        /// <summary>
        /// Root element name; the next three constants are its attributes, shared by Export and
        /// Import, and extension wrappers reuse VersionTag for their assembly version.
        /// </summary>
        private const string OptionsExportTag = "OptionsExport";
        private const string StreamingTag = "Streaming";
        private const string VersionTag = "Version";
        /// <summary>
        /// Set by DetermineImportationSettings when a command-line file is given; it makes both
        /// candidate attributes import and bypasses the per-user already-imported flag.
        /// </summary>
        private bool m_forceImport;
        /// <summary>
        /// True only while ImportIfRequired runs Import, so file sections whose extension is not in
        /// the passed sequence are skipped without a warning.
        /// </summary>
        private bool m_ignoreWarningsDuringImportation;
        /// <summary>
        /// Import source chosen by DetermineImportationSettings; null until that method runs.
        /// </summary>
        private string m_importationFile;
        /// <summary>
        /// Taken from the workspace in Initialize and null before that; the subscribe helpers and
        /// UpdateDirectory check it for null.
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get;
            private set;
        }
        /// <summary>
        /// Local and machine persistence attributes chosen for import at initialization, reused
        /// when modules load so later extensions receive the same attributes.
        /// </summary>
        private readonly System.Collections.Generic.List<System.Type> m_attributesToImport = new System.Collections.Generic.List<System.Type>();
        /// <summary>
        /// Extensions already offered to the local and machine import; OnWorkspaceModulesLoaded
        /// subtracts these to find the ones added by modules.
        /// </summary>
        private readonly System.Collections.Generic.List<Lantedor.Workspace.Options.IOptionsExtension> m_importedOptions = new System.Collections.Generic.List<Lantedor.Workspace.Options.IOptionsExtension>();
        /// <summary>
        /// Proxy and the event subscriptions are set by Initialize, not here.
        /// </summary>
        internal OptionsCollection()
        {
        }
        protected override void Dispose(bool disposing)
        {
            // Event handlers are detached only on an explicit dispose, not during a finalizer
            // pass, which must not touch other managed objects.
            if (disposing)
            {
                UnsubscribeProxy();
                UnsubscribeWorkspace();
            }
            base.Dispose(disposing);
        }
        private void OnProxyLoggedOn(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs e)
        {
            // Each log-on reloads the options through the base class's LoadOptions.
            base.LoadOptions();
        }
        private void OnWorkspaceInitialized(object sender, Lantedor.Workspace.InitializedEventArgs e)
        {
            // Only the Monitor application type imports; for other types initialization leaves the
            // options untouched.
            if (Proxy.ApplicationType == Lantedor.Synergis.Common.Enumerations.ApplicationType.Monitor)
            {
                // Must run first: it picks the source file and fills m_attributesToImport, which
                // this call and the modules-loaded pass both use.
                DetermineImportationSettings();
                ImportIfRequired(m_importationFile, m_attributesToImport, this);
                // Every current extension is recorded whether or not anything was imported, so the
                // modules-loaded pass handles only extensions that appear later.
                m_importedOptions.AddRange(this);
            }
        }
        private void OnWorkspaceModulesLoaded(object sender, System.EventArgs e)
        {
            // Imports local and machine settings into extensions the modules added, then
            // user-level settings into all extensions once per user.
            if (Proxy.ApplicationType == Lantedor.Synergis.Common.Enumerations.ApplicationType.Monitor)
            {
                // Except uses default equality, so an extension counts as new unless that same
                // instance was recorded at initialization.
                System.Collections.Generic.List<Lantedor.Workspace.Options.IOptionsExtension> newExtensions = new System.Collections.Generic.List<Lantedor.Workspace.Options.IOptionsExtension>(System.Linq.Enumerable.Except<Lantedor.Workspace.Options.IOptionsExtension>(this, m_importedOptions));
                ImportIfRequired(m_importationFile, m_attributesToImport, newExtensions);
                m_importedOptions.AddRange(newExtensions);
                // Current user's entity; its IsOptionsAlreadyImported flag limits the user-level
                // import to one successful run per user unless importation was forced.
                Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOUser entity = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOUser>(Proxy.CurrentUserGuid, Lantedor.Synergis.Common.Enumerations.EntityType.BOUser, Lantedor.Synergis.Common.Enumerations.ValidFlags.Valid);
                if (entity != null)
                {
                    // Example: a user whose flag is false imports now; on the next startup the
                    // flag is true and only a trace is written, unless a command-line file set
                    // m_forceImport.
                    if (m_forceImport || !entity.IsOptionsAlreadyImported)
                    {
                        try
                        {
                            // User-persisted settings go through the whole collection and are not
                            // gated by RequiresImport; only a true result, meaning at least one
                            // Import call succeeded, sets the flag.
                            if (ImportIfRequired(m_importationFile, new System.Collections.Generic.List<System.Type>
                            {
                                typeof(Lantedor.Windows.Data.Options.UserPersistenceAttribute)
                            }, this))
                            {
                                entity.IsOptionsAlreadyImported = true;
                                // Pushes the changed flag to the directory; if this throws, the
                                // catch below only traces, and the flag stays set on the entity
                                // object.
                                UpdateDirectory();
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Importing user options failed: {0}", new object[]
                            {
                                ex.ToString()
                            });
                        }
                    }
                    else
                    {
                        Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("User options already imported");
                    }
                }
            }
        }
        /// <summary>
        /// Builds an XML string with an OptionsExport root and one wrapper per exportable
        /// extension; Import reads this same layout back.
        /// </summary>
        public override string Export(System.Collections.Generic.IEnumerable<System.Type> persistenceAttributes, System.Collections.Generic.IEnumerable<Lantedor.Workspace.Options.IOptionsExtension> extensions)
        {
            // CloseOutput makes disposing the XmlWriter also close the StringWriter, and the text
            // is taken after the writer's dispose has flushed everything into it.
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true,
                CloseOutput = true,
                NamespaceHandling = System.Xml.NamespaceHandling.OmitDuplicates
            };
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stringWriter, settings);
            string result;
            using (stringWriter)
            {
                using (writer)
                {
                    writer.WriteStartElement(OptionsExportTag);
                    writer.WriteAttributeString(IsEnabledTag, "true");
                    writer.WriteAttributeString(VersionTag, Lantedor.Synergis.Common.Config.Define.Product.CurrentAssemblyVersion.ToString());
                    // Streaming is written as a fixed value; Import only copies it into its log.
                    writer.WriteAttributeString(StreamingTag, 21768.ToString());
                    foreach (Lantedor.Workspace.Options.IOptionsExtension current in extensions)
                    {
                        System.Type type = current.GetType();
                        // XmlSerializer needs a public parameterless constructor, so extension
                        // types without one are left out of the export.
                        if (!(type.GetConstructor(System.Type.EmptyTypes) == null))
                        {
                            bool isEmpty;
                            System.Xml.Serialization.XmlAttributeOverrides overrides = Lantedor.Workspace.Options.PersistenceHelper.CreateOverridesAttribute(type, new System.Collections.Generic.List<System.Type>(persistenceAttributes), out isEmpty);
                            // When CreateOverridesAttribute reports isEmpty for the requested
                            // attributes, the extension produces no element.
                            if (!isEmpty)
                            {
                                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(type, overrides);
                                System.Reflection.AssemblyName name = type.Assembly.GetName();
                                string @namespace = type.Namespace;
                                // Types without a namespace are skipped. Each wrapper has the form
                                // InternalName in the type's namespace with a Version attribute,
                                // holding the serializer's own element, which Import later reaches
                                // with one Read and ReadOuterXml.
                                if (!string.IsNullOrEmpty(@namespace))
                                {
                                    writer.WriteStartElement(current.InternalName, @namespace);
                                    writer.WriteAttributeString(VersionTag, name.Version.ToString());
                                    xmlSerializer.Serialize(writer, current);
                                    writer.WriteEndElement();
                                }
                            }
                        }
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                result = stringWriter.ToString();
            }
            return result;
        }
        /// <summary>
        /// Copies values from an Export-style string into matching extensions, limited to
        /// properties carrying one of the requested persistence attribute types. Returns false only
        /// when an exception escapes the outer try; serializer or deserialization errors for a
        /// single extension go to log while the result stays true, and log always ends with the
        /// elapsed time.
        /// </summary>
        public override bool Import(string xml, System.Collections.Generic.IEnumerable<System.Type> persistenceAttributes, System.Collections.Generic.IEnumerable<Lantedor.Workspace.Options.IOptionsExtension> extensions, out string log)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            bool result = true;
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings
            {
                IgnoreWhitespace = true
            };
            try
            {
                stopwatch.Start();
                stringBuilder.AppendLine("Importing options from an xml file");
                using (System.IO.StringReader input = new System.IO.StringReader(xml))
                {
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(input, settings))
                    {
                        // Moves onto the root element. A missing IsEnabled attribute keeps isEnabled
                        // true; an unparseable value makes TryParse set it to false, disabling the
                        // import.
                        reader.MoveToContent();
                        bool isEnabled = true;
                        if (reader.HasAttributes)
                        {
                            if (reader.MoveToAttribute(IsEnabledTag))
                            {
                                reader.ReadAttributeValue();
                                bool.TryParse(reader.Value, out isEnabled);
                            }
                            stringBuilder.AppendLine("IsEnabled: " + isEnabled);
                            // Version and Streaming are only logged, never compared with the
                            // running version.
                            reader.MoveToAttribute(VersionTag);
                            reader.ReadAttributeValue();
                            string version = reader.Value;
                            stringBuilder.AppendLine("Version: " + version);
                            reader.MoveToAttribute(StreamingTag);
                            reader.ReadAttributeValue();
                            string streaming = reader.Value;
                            stringBuilder.AppendLine("Streaming: " + streaming);
                        }
                        if (isEnabled)
                        {
                            // The first Read moves past the root or its attributes onto the first
                            // wrapper; after each wrapper is consumed the reader sits on its end
                            // tag, and the next Read reaches the following wrapper.
                            while (reader.Read())
                            {
                                if (reader.IsStartElement())
                                {
                                    // Export writes wrappers with a default namespace and no
                                    // prefix, so Name is the InternalName used for matching.
                                    string name = reader.Name;
                                    // Placeholder logged when a wrapper carries no attributes.
                                    string extensionVersion = "???";
                                    if (reader.HasAttributes)
                                    {
                                        reader.MoveToAttribute(VersionTag);
                                        reader.ReadAttributeValue();
                                        extensionVersion = reader.Value;
                                    }
                                    stringBuilder.AppendLine("Reading extension {0} ({1})", new object[]
                                    {
                                        name,
                                        extensionVersion
                                    });
                                    // Matches by InternalName only; with duplicate names
                                    // FirstOrDefault takes the earliest extension in the sequence.
                                    Lantedor.Workspace.Options.IOptionsExtension optionsExtension = System.Linq.Enumerable.FirstOrDefault<Lantedor.Workspace.Options.IOptionsExtension>(extensions, (Lantedor.Workspace.Options.IOptionsExtension x) => x.InternalName == name);
                                    if (optionsExtension != null)
                                    {
                                        stringBuilder.AppendLine("Importing extension " + name);
                                        System.Type type = optionsExtension.GetType();
                                        System.Xml.Serialization.XmlSerializer xmlSerializer = null;
                                        try
                                        {
                                            bool isEmpty;
                                            System.Xml.Serialization.XmlAttributeOverrides overrides = Lantedor.Workspace.Options.PersistenceHelper.CreateOverridesAttribute(type, new System.Collections.Generic.List<System.Type>(persistenceAttributes), out isEmpty);
                                            // Without overrides the plain serializer mapping is
                                            // used; either way, filtering to the requested
                                            // attributes happens in the property copy below.
                                            if (!isEmpty)
                                            {
                                                xmlSerializer = new System.Xml.Serialization.XmlSerializer(type, overrides);
                                            }
                                            else
                                            {
                                                xmlSerializer = new System.Xml.Serialization.XmlSerializer(type);
                                            }
                                        }
                                        catch (System.Exception ex)
                                        {
                                            stringBuilder.AppendLine("ERROR: Unable to generate XmlSerializer for type {0}", new object[]
                                            {
                                                type.FullName
                                            });
                                            stringBuilder.AppendLine(ex.ToString());
                                        }
                                        // Returns from the Version attribute to the wrapper, then
                                        // one Read steps onto the serialized object element, which
                                        // ReadOuterXml returns whole while moving the reader past
                                        // it.
                                        reader.MoveToElement();
                                        reader.Read();
                                        string extensionXml = reader.ReadOuterXml();
                                        // A failed serializer construction or an empty wrapper
                                        // skips deserialization, but the extension is still
                                        // force-saved below.
                                        if (xmlSerializer != null && !string.IsNullOrEmpty(extensionXml))
                                        {
                                            using (System.IO.StringReader stringReader = new System.IO.StringReader(extensionXml))
                                            {
                                                object imported = null;
                                                try
                                                {
                                                    imported = xmlSerializer.Deserialize(stringReader);
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    stringBuilder.AppendLine("ERROR: Exception occured while deserializing type {0}", new object[]
                                                    {
                                                        type.FullName
                                                    });
                                                    stringBuilder.AppendLine(ex.ToString());
                                                }
                                                if (imported != null)
                                                {
                                                    try
                                                    {
                                                        // BeginImport and EndImport bracket the copies, and
                                                        // the finally runs EndImport even when a setter
                                                        // throws; that exception then reaches the outer
                                                        // catch and the call returns false.
                                                        optionsExtension.BeginImport();
                                                        System.Reflection.PropertyInfo[] properties = imported.GetType().GetProperties();
                                                        for (int i = 0; i < properties.Length; i++)
                                                        {
                                                            System.Reflection.PropertyInfo propertyInfo = properties[i];
                                                            // Returns attributes assignable to
                                                            // PersistenceAttribute, inherited ones included;
                                                            // properties with none are never copied.
                                                            object[] customAttributes = propertyInfo.GetCustomAttributes(typeof(Lantedor.Windows.Data.Options.PersistenceAttribute), true);
                                                            if (customAttributes.Length != 0)
                                                            {
                                                                bool isRequested = false;
                                                                for (int j = 0; j < customAttributes.Length; j++)
                                                                {
                                                                    object attribute = customAttributes[j];
                                                                    foreach (System.Type persistenceAttribute in persistenceAttributes)
                                                                    {
                                                                        // Exact type comparison, so a subclass of a
                                                                        // requested type does not match. Example: requesting
                                                                        // only LocalPersistenceAttribute leaves a property
                                                                        // marked only with MachinePersistenceAttribute at
                                                                        // its current value.
                                                                        if (attribute.GetType() == persistenceAttribute)
                                                                        {
                                                                            isRequested = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (isRequested)
                                                                {
                                                                    // The deserialized object has the extension's own
                                                                    // type, so the same PropertyInfo reads from the copy
                                                                    // and writes to the live extension.
                                                                    object propertyValue = propertyInfo.GetValue(imported, null);
                                                                    propertyInfo.SetValue(optionsExtension, propertyValue, null);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        optionsExtension.EndImport();
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            stringBuilder.AppendLine("ERROR: The xml is empty for extension named {0}.", new object[]
                                            {
                                                name
                                            });
                                        }
                                        // Extensions deriving from OptionsExtension persist right
                                        // away, even when nothing was deserialized.
                                        Lantedor.Workspace.Options.OptionsExtension savableExtension = optionsExtension as Lantedor.Workspace.Options.OptionsExtension;
                                        if (savableExtension != null)
                                        {
                                            savableExtension.ForceSaveOptions();
                                        }
                                    }
                                    else
                                    {
                                        if (!m_ignoreWarningsDuringImportation)
                                        {
                                            stringBuilder.AppendLine("WARNING: The extension named {0} cannot be found in the workspace.", new object[]
                                            {
                                                name
                                            });
                                        }
                                        // An unmatched wrapper is consumed the same way as a
                                        // matched one, so its inner element is not read as another
                                        // extension name.
                                        reader.MoveToElement();
                                        reader.Read();
                                        reader.ReadOuterXml();
                                    }
                                }
                            }
                            // Runs after every enabled import, matched or not; Save also updates
                            // the directory, and a failure there lands in the outer catch and
                            // returns false.
                            Save();
                        }
                        else
                        {
                            stringBuilder.AppendLine("Importation is disabled. Exiting...");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An escaping exception marks the whole call as failed, even when some extensions
                // were already copied and saved.
                result = false;
                stringBuilder.AppendLine("ERROR: An unknown exception occured");
                stringBuilder.AppendLine(ex.ToString());
            }
            stopwatch.Stop();
            stringBuilder.AppendFormat("The import process took {0} ms", stopwatch.ElapsedMilliseconds);
            log = stringBuilder.ToString();
            return result;
        }
        /// <summary>
        /// Must run before the subscribed events fire, since the handlers and UpdateDirectory read
        /// Proxy; the cast throws InvalidCastException when the workspace lacks the Epsilon
        /// IWorkspace interface.
        /// </summary>
        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            Proxy = ((Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace).Proxy;
            SubscribeProxy();
            SubscribeWorkspace();
        }
        /// <summary>
        /// Every save, including the one at the end of Import, is followed by a directory update
        /// that can throw while logged on.
        /// </summary>
        public override void Save()
        {
            base.Save();
            UpdateDirectory();
        }
        /// <summary>
        /// Decides per persistence attribute whether the default file should be imported. Example:
        /// an existing folder with xml files and a marker written after DefaultOptions.xml last
        /// changed gives false; editing DefaultOptions.xml afterwards gives true. An attribute with
        /// no folder never requires import.
        /// </summary>
        private static bool RequiresImport(System.Type persistenceAttribute)
        {
            string persistenceAttributeFolder = Lantedor.Workspace.Options.OptionsCollection.GetPersistenceAttributeFolder(persistenceAttribute);
            if (!string.IsNullOrEmpty(persistenceAttributeFolder))
            {
                if (!System.IO.Directory.Exists(persistenceAttributeFolder))
                {
                    return true;
                }
                // An existing folder with no xml files is treated like a missing one.
                if (System.IO.Directory.GetFiles(persistenceAttributeFolder, "*.xml").Length == 0)
                {
                    return true;
                }
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, OptionsCollection.DefaultOptionsFileName));
                // With no marker FindLastImportTime gives DateTime.MinValue, earlier than any file
                // time, so import is required.
                if (OptionsCollection.FindLastImportTime(persistenceAttribute) < fileInfo.LastWriteTimeUtc)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the marker's write time in UTC to match the UTC comparison in RequiresImport;
        /// DateTime.MinValue means no recorded import.
        /// </summary>
        private static System.DateTime FindLastImportTime(System.Type persistenceAttribute)
        {
            string persistenceAttributeFolder = Lantedor.Workspace.Options.OptionsCollection.GetPersistenceAttributeFolder(persistenceAttribute);
            if (!string.IsNullOrEmpty(persistenceAttributeFolder))
            {
                string path = persistenceAttributeFolder + "\\LastDefaultOptionsImport.xml";
                if (System.IO.File.Exists(path))
                {
                    return new System.IO.FileInfo(path).LastWriteTimeUtc;
                }
            }
            return System.DateTime.MinValue;
        }
        /// <summary>
        /// Chooses the import source and which of the local and machine attributes to import,
        /// storing the results in fields for both workspace handlers.
        /// </summary>
        private void DetermineImportationSettings()
        {
            System.Collections.Generic.List<System.Type> persistenceAttributes = new System.Collections.Generic.List<System.Type>
            {
                typeof(Lantedor.Windows.Data.Options.LocalPersistenceAttribute),
                typeof(Lantedor.Windows.Data.Options.MachinePersistenceAttribute)
            };
            m_forceImport = false;
            m_importationFile = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, OptionsCollection.DefaultOptionsFileName);
            // Command-line parameters are read only when the WPF application is a
            // WorkspaceApplication; otherwise the default file is used without forcing.
            Lantedor.Workspace.WorkspaceApplication workspaceApplication = System.Windows.Application.Current as Lantedor.Workspace.WorkspaceApplication;
            if (workspaceApplication != null)
            {
                Lantedor.Synergis.Windows.Data.CommandLine.DefaultCommandLineArguments defaultCommandLineArguments = workspaceApplication.Parameters as Lantedor.Synergis.Windows.Data.CommandLine.DefaultCommandLineArguments;
                // A command-line ImportOptions path counts only when the file exists; it then
                // replaces DefaultOptions.xml and forces both attributes.
                if (defaultCommandLineArguments != null && !string.IsNullOrEmpty(defaultCommandLineArguments.ImportOptions) && System.IO.File.Exists(defaultCommandLineArguments.ImportOptions))
                {
                    m_importationFile = defaultCommandLineArguments.ImportOptions;
                    m_forceImport = true;
                    Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Forcing options importation with file {0}", new object[]
                    {
                        defaultCommandLineArguments.ImportOptions
                    });
                }
            }
            foreach (System.Type current in persistenceAttributes)
            {
                // Unforced, each attribute is checked separately, so one may be imported while the
                // other is skipped.
                if (m_forceImport || OptionsCollection.RequiresImport(current))
                {
                    m_attributesToImport.Add(current);
                }
            }
        }
        /// <summary>
        /// Returns true when at least one attribute's Import succeeded; a missing or empty file or
        /// an empty attribute list gives false.
        /// </summary>
        private bool ImportIfRequired(string filename, System.Collections.Generic.List<System.Type> persistenceAttributes, System.Collections.Generic.IEnumerable<Lantedor.Workspace.Options.IOptionsExtension> extensions)
        {
            bool result = false;
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            try
            {
                Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.EnterScope("Importing options");
                stopwatch.Start();
                // An empty list means nothing was forced and RequiresImport found no work, so the
                // file is not opened.
                if (persistenceAttributes.Count > 0)
                {
                    if (System.IO.File.Exists(filename))
                    {
                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(filename))
                        {
                            string xml = streamReader.ReadToEnd();
                            if (!string.IsNullOrEmpty(xml))
                            {
                                foreach (System.Type current in persistenceAttributes)
                                {
                                    // A one-element list per pass lets each attribute succeed,
                                    // save and get its own marker time independently.
                                    System.Collections.Generic.List<System.Type> currentAttribute = new System.Collections.Generic.List<System.Type>
                                    {
                                        current
                                    };
                                    Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Importing type {0}", new object[]
                                    {
                                        current.Name
                                    });
                                    try
                                    {
                                        // Extensions is often a subset, such as only those added
                                        // after modules loaded, so sections for other extensions
                                        // are expected to find no match.
                                        this.m_ignoreWarningsDuringImportation = true;
                                        if (this.Import(xml, currentAttribute, extensions, out string log))
                                        {
                                            result = true;
                                            // The marker is written only after a successful
                                            // Import, so a failed attribute keeps its previous
                                            // marker time.
                                            OptionsCollection.SaveLastImportTime(current);
                                            log = string.Format("Importing file {0}{1}", filename, System.Environment.NewLine) + log;
                                            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Importation log: {0}", new object[]
                                            {
                                                log
                                            });
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Importing options failed: {0}", new object[]
                                        {
                                            ex.ToString()
                                        });
                                    }
                                    finally
                                    {
                                        // Reset in finally so direct Import calls outside this
                                        // method report unknown extensions again.
                                        this.m_ignoreWarningsDuringImportation = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("The options import file {0} doesn't exist", new object[]
                        {
                            filename
                        });
                    }
                    stopwatch.Stop();
                    Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Options importation took {0} ms", new object[]
                    {
                        stopwatch.ElapsedMilliseconds
                    });
                }
                else
                {
                    Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("Options import : Nothing to import");
                }
            }
            finally
            {
                Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.ExitScope();
            }
            return result;
        }
        /// <summary>
        /// Overwrites the marker in the attribute's folder; the content records the UTC time in
        /// invariant format, but RequiresImport and FindLastImportTime use only the file's write
        /// time.
        /// </summary>
        private static void SaveLastImportTime(System.Type persistenceAttribute)
        {
            string persistenceAttributeFolder = Lantedor.Workspace.Options.OptionsCollection.GetPersistenceAttributeFolder(persistenceAttribute);
            if (!string.IsNullOrEmpty(persistenceAttributeFolder))
            {
                string contents;
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings
                {
                    Indent = true,
                    OmitXmlDeclaration = true,
                    CloseOutput = true,
                    NamespaceHandling = System.Xml.NamespaceHandling.OmitDuplicates
                };
                System.IO.StringWriter stringWriter = new System.IO.StringWriter();
                System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stringWriter, settings);
                using (stringWriter)
                {
                    using (writer)
                    {
                        writer.WriteStartElement("ImportInfo");
                        writer.WriteAttributeString("LastImportTime", System.DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }
                    contents = stringWriter.ToString();
                }
                using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(persistenceAttributeFolder + "\\LastDefaultOptionsImport.xml"))
                {
                    streamWriter.Write(contents);
                }
            }
        }
        /// <summary>
        /// The null check lets Initialize complete when the workspace supplies no proxy.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn += OnProxyLoggedOn;
            }
        }
        /// <summary>
        /// Uses the Workspace set by base.Initialize; if it is null nothing is hooked and no
        /// automatic import happens.
        /// </summary>
        private void SubscribeWorkspace()
        {
            if (base.Workspace != null)
            {
                base.Workspace.Initialized += OnWorkspaceInitialized;
                base.Workspace.Modules.Loaded += OnWorkspaceModulesLoaded;
            }
        }
        /// <summary>
        /// Mirrors SubscribeProxy and is called from Dispose.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn -= OnProxyLoggedOn;
            }
        }
        /// <summary>
        /// Mirrors SubscribeWorkspace and is called from Dispose.
        /// </summary>
        private void UnsubscribeWorkspace()
        {
            if (base.Workspace != null)
            {
                base.Workspace.Initialized -= OnWorkspaceInitialized;
                base.Workspace.Modules.Loaded -= OnWorkspaceModulesLoaded;
            }
        }
        /// <summary>
        /// Commits pending entity changes through UpdateDS only while logged on, otherwise does
        /// nothing. On failure it throws Origin when present, else a localized message when
        /// ResourceId is not -1, else a generic exception.
        /// </summary>
        private void UpdateDirectory()
        {
            if (Proxy != null && Proxy.IsLoggedOn)
            {
                Lantedor.Synergis.Common.SystemError systemError;
                if (!Proxy.EntityManager.UpdateDS(out systemError))
                {
                    if (systemError != null)
                    {
                        if (systemError.Origin != null)
                        {
                            throw systemError.Origin;
                        }
                        if (systemError.ResourceId != -1)
                        {
                            throw new System.Exception(Lantedor.Sentinel.Resources.TLanguage.GetString(systemError.ResourceId));
                        }
                    }
                    throw new System.Exception("OptionsCollection --> UpdateDS(): UpdateDS failed without System Error filled in.");
                }
            }
        }
    }
}
