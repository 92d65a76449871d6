/*
 * Warms up serialization and static initialization work on separate threads at process start,
 * driven by an XML options file next to the application. Start reads the file through LoadOptions.
 * On a machine reporting more than one processor, and with the options enabled, it launches two
 * threads. Optimize resolves each listed type in each listed assembly and builds an XmlSerializer
 * for it, and Optimize2 runs the static constructors of two fixed types. SaveDefaultOptions writes
 * the same file format from a built-in list, using the three nested data contract classes that
 * LoadOptions reads back. Failures in loading, saving and warm-up are swallowed or written to the
 * console rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Workspace
{
    /// <summary>
    /// Class that reads an XML file to generate serialization assemblies to improve startup performance.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "We need to create all these objects to create the right serializers"), SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "WorkspaceOptimizer is not required")]
    public static class WorkspaceOptimizer
    {
        /// <summary>
        /// File name looked up in the application base directory by both LoadOptions and
        /// SaveDefaultOptions.
        /// </summary>
        public const string OptionsFilename = "WorkspaceOptimizer.xml";

        /// <summary>
        /// Does not wait for the warm-up: the work runs on two new threads, and each
        /// EnqueueOptimize call blocks for at most about 100 ms while its thread begins. A missing,
        /// unreadable or disabled options file means no thread is started.
        /// </summary>
        public static void Start()
        {
            // Processor count returns 1 if processor affinity is set to 1, even on a many core machine
            if (Environment.ProcessorCount > 1)
            {
                var options = LoadOptions();
                if (options != null && options.IsEnabled)
                {
                    // Both threads get the same options instance; Optimize only reads it and
                    // Optimize2 ignores its contents.
                    EnqueueOptimize(Optimize, options, 1);
                    EnqueueOptimize(Optimize2, options, 2);
                }
            }            
        }

        /// <summary>
        /// Enqueues the optimize method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="options">The options.</param>
        /// <param name="index">The thread index.</param>
        private static void EnqueueOptimize(Action<WorkspaceOptimizerOptions> callback, WorkspaceOptimizerOptions options, int index)
        {
            // Signalled by the new thread as its first step, so the caller can tell that the
            // thread is actually running.
            var lockObject = new ManualResetEvent(false);
            // Threads created this way are foreground threads by default, so a warm-up that is
            // still running keeps the process alive until it finishes.
            var thread = new Thread(() =>
                {
                    lockObject.Set();
                    callback(options);
                })
                             { Name = "Optimizer#" + index, Priority = ThreadPriority.AboveNormal };
            // Apartment state has to be set before Start; setting it afterwards throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waits until the thread has signalled or 100 ms have passed, whichever comes first.
            // The result is ignored, so a slow start just lets the caller go on. The wait never
            // covers the callback itself, because Set runs before it.
            lockObject.WaitOne(100);
        }

        private static WorkspaceOptimizerOptions LoadOptions()
        {
            WorkspaceOptimizerOptions options = null;
            // Any failure, such as a missing file or malformed XML, is swallowed and leaves
            // options null, which Start treats as disabled.
            try
            {
                // Only the underlying stream of the reader is used, and disposing the reader
                // closes it.
                using (var reader = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, OptionsFilename)))
                {
                    // The root element and its members must match the data contract names and
                    // namespace declared below. A document holding another type yields null from
                    // the as cast.
                    options = new DataContractSerializer(typeof(WorkspaceOptimizerOptions)).ReadObject(reader.BaseStream) as WorkspaceOptimizerOptions;
                }
            }
            catch (Exception)
            {
            }

            return options;
        }

        private static void Optimize(WorkspaceOptimizerOptions options)
        {
            // Started before the try block, so the finally block reports the elapsed time even
            // when the warm-up fails.
            var timer = new Stopwatch();
            timer.Start();
            try
            {
                // A set, so a type listed more than once, for example under two assembly entries,
                // gets only one serializer.
                var serializationTypes = new HashSet<Type>();
                foreach (var assemblyItem in options.Assemblies)
                {
                    // Assembly names are relative to the application base directory, and entries
                    // whose file does not exist are skipped silently.
                    var fullname = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyItem.Name);
                    if (File.Exists(fullname))
                    {
                        // A load or resolution failure abandons the remaining types of this
                        // assembly only; the other assemblies are still processed.
                        try
                        {
                            var assembly = Assembly.LoadFile(fullname);
                            foreach (var type in assemblyItem.Types)
                            {
                                var serializationType = type.GetType(assembly);
                                // A non-list type that Assembly.GetType cannot find comes back
                                // null and is left out.
                                if (serializationType != null)
                                {
                                    serializationTypes.Add(serializationType);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                foreach (var type in serializationTypes)
                {
                    // The instance is discarded, because only the work of building it matters. The
                    // XmlSerializer(Type) constructor caches the serialization code it generates
                    // for each type, so later serializers for the same type in this process can
                    // reuse it.
                    var serializer = new XmlSerializer(type);
                }
            }
            catch (Exception ex)
            {
                // Reached for errors outside the per-assembly try, such as a failing XmlSerializer
                // construction, which also stops the remaining types.
                Console.WriteLine("Error while optimizing the workspace {0}", ex);
            }
            finally
            {
                Console.WriteLine("Optimizing workspace took {0} ms", timer.ElapsedMilliseconds);
            }
        }

        private static void Optimize2(WorkspaceOptimizerOptions options)
        {
            var timer = new Stopwatch();
            timer.Start();
            try
            {
                // RunClassConstructor runs a type's static constructor only if it has not run yet,
                // so calling it here moves that cost onto this thread. A failing static
                // constructor surfaces as TypeInitializationException, and the second call is then
                // skipped.
                RuntimeHelpers.RunClassConstructor(typeof(TDSProxy).TypeHandle);
                RuntimeHelpers.RunClassConstructor(typeof(EventBuilder).TypeHandle);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error while optimizing the workspace {0}", ex);
            }
            finally
            {
                Console.WriteLine("Optimizing workspace v2 took {0} ms", timer.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Writes the built-in default list to the options file in the application base directory,
        /// replacing any existing file, in the format LoadOptions reads. All errors are swallowed.
        /// </summary>
        internal static void SaveDefaultOptions()
        {
            // The two entries created with true set IsList, so they are warmed as List<T> of the
            // named type rather than the type itself.
            var options = new WorkspaceOptimizerOptions(true, new List<AssemblyItem>
                                                              {
                                                                  new AssemblyItem("Lantedor.dll", new List<TypeItem> { new TypeItem("Lantedor.Reflection", "PluginConfiguration") }),
                                                                  new AssemblyItem("Lantedor.Directory.Proxy.dll", new List<TypeItem> { new TypeItem("Lantedor.Directory.Proxy.Helpers", "DescriptionHelper") }),
                                                                  new AssemblyItem("Lantedor.Platform.BusinessObjects.dll", new List<TypeItem>
                                                                      {
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.Application", "XmlApplication"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance", "NetworkXml"), 
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.Unit", "XmlUnit"), 
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem", "XmlExternalSystemConnectionInfo"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.Role", "XmlRole"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.Server", "XmlServer"),
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.Server", "XmlRedirectorServer"),
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.Role", "XmlRoleMembership"),
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig", "AuditDefaultLogs"), 
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.AccessPoint", "AccessPoint"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.Monitor", "MonitorXml"), 
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.SystemConfig", "XmlSystemConfig"), 
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.User", "UserLayouts"), 
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.UserTask", "XmlUserTask"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.Peripherals", "JoystickPreferences", true),
                                                                          new TypeItem("Lantedor.Sentinel.Common.XmlBusinessObjects.Event", "EventInfo", true),
                                                                      }),                                                                  
                                                                  new AssemblyItem("Lantedor.Platform.Common.dll", new List<TypeItem> { new TypeItem("Lantedor.Sentinel.Common.Config", "PrivilegeDefinitions") }),
                                                                  new AssemblyItem("Lantedor.Platform.Configuration.dll", new List<TypeItem> { new TypeItem("Lantedor.Synergis.Configuration.Settings.Sections", "LocalizationSection") }),
                                                                  new AssemblyItem("Lantedor.VideoSurveillance.BusinessObjects.dll", new List<TypeItem>
                                                                      {
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance", "XmlCamera"),
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance", "XmlOmnicast"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance", "StreamManagementXml"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance", "PTZCapabilitiesXml"), 
                                                                          new TypeItem("Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance", "StreamRedirectionXml")
                                                                      })
                                                              });

            try
            {
                var filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, OptionsFilename);
                // Produces indented XML without the leading XML declaration.
                var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true };
                using (var stream = new StreamWriter(filename))
                {
                    using (var xmlwriter = XmlWriter.Create(stream, settings))
                    {
                        // Serializes with the runtime type, here WorkspaceOptimizerOptions, so the
                        // root element carries its data contract name and namespace.
                        new DataContractSerializer(options.GetType()).WriteObject(xmlwriter, options);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Root of the options file. DataContractSerializer does not run constructors when reading,
        /// so the empty list set by the parameterless constructor only applies to objects built in
        /// code.
        /// </summary>
        [DataContract(Name = "WorkspaceOptimizerOptions", Namespace = "Lantedor.Platform.Workspace")]
        private sealed class WorkspaceOptimizerOptions
        {
            [DataMember]
            public List<AssemblyItem> Assemblies { get; set; }

            /// <summary>
            /// The private setter is still filled in by DataContractSerializer on read. A value of
            /// false, or a file that omits it, keeps Start from launching any thread.
            /// </summary>
            [DataMember]
            public bool IsEnabled { get; private set; }

            public WorkspaceOptimizerOptions()
            {
                Assemblies = new List<AssemblyItem>();
            }

            public WorkspaceOptimizerOptions(bool isEnabled, List<AssemblyItem> assemblies)
            {
                IsEnabled = isEnabled;
                // Keeps the caller's list instance rather than copying it.
                Assemblies = assemblies;
            }
        }

        /// <summary>
        /// One assembly entry: a file name relative to the application base directory and the types
        /// to warm up from it.
        /// </summary>
        [DataContract(Name = "Assembly", Namespace = "Lantedor.Platform.Workspace")]
        private sealed class AssemblyItem
        {
            [DataMember]
            public string Name { get; private set; }

            [DataMember]
            public List<TypeItem> Types { get; private set; }

            public AssemblyItem()
            {
                Types = new List<TypeItem>();
            }

            public AssemblyItem(string name, List<TypeItem> types)
            {
                Name = name;
                Types = types;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Names a type by namespace and simple name, optionally wrapped as a generic list.
        /// </summary>
        [DataContract(Name = "Type", Namespace = "Lantedor.Platform.Workspace")]
        private sealed class TypeItem
        {
            [DataMember]
            public string Namespace { get; private set; }

            [DataMember]
            public string Name { get; private set; }

            /// <summary>
            /// Not written when false, and it may be absent on read, in which case it stays false.
            /// </summary>
            [DataMember(IsRequired = false, EmitDefaultValue = false)]
            public bool IsList { get; private set; }

            public TypeItem()
            {
            }

            public TypeItem(string @namespace, string name)
                : this(@namespace, name, false)
            {
            }

            public TypeItem(string @namespace, string name, bool isList)
            {
                Namespace = @namespace;
                Name = name;
                IsList = isList;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Trusted context")]
            public Type GetType(Assembly assembly)
            {
                // For example, "Lantedor.Reflection" and "PluginConfiguration" give
                // "Lantedor.Reflection.PluginConfiguration". Nested types would need the '+' form
                // in Name, because only a dot is added here.
                var fullname = Namespace + "." + Name;
                var type = assembly.GetType(fullname);
                if (IsList)
                {
                    type = typeof(List<>).MakeGenericType(type);
                }

                return type;
            }

            /// <summary>
            /// Gives the same dotted name that GetType looks up, without the list wrapping.
            /// </summary>
            public override string ToString()
            {
                return Namespace + "." + Name;
            }
        }
    }
}
