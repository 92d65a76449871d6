/*
 * Hosts a plug-in page in the workspace by wrapping an ICustomPageAdapter, which supplies the
 * view, the activation handling and the page's own saved state. On save, SerializeSurrogate fills
 * a data object with the adapter's type id and the bytes returned by its Serialize call. On load,
 * DeserializeSurrogate only stores that data. The next Initialize maps the type id through
 * TaskProvider, creates the type, reads its Adapter property, attaches the adapter to the
 * workspace and this page, takes its view and replays the bytes. Until then, or if that fails, the
 * page shows a placeholder text block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Workspace.Monitors;
using Lantedor.Synergis.Windows.Data.Tasks;

namespace Lantedor.Synergis.Tiles.Layouts
{
    /// <summary>
    /// Represents a custom page
    /// </summary>
    [SerializationServiceSurrogate(typeof(CustomPageSerializationData))]
    [Task("{E88FDF52-4B61-447C-B403-135075C35259}",
        229,
        "",
        SmallImage.Layout,
        LargeImage.TileLayout,
        0,
        false)]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [TaskConfiguration(new[] { ApplicationType.SecurityDesk, ApplicationType.PreviewApp }, IsVisible = false)]
    public sealed class CustomPage : PageLayoutBase, ICustomPage
    {
        /// <summary>
        /// Represents the custom page type data
        /// </summary>
        [DataContract(Name = "CustomPage", Namespace = "Lantedor.Synergis.Tiles.Layouts")]
        [SerializationServiceSurrogate(typeof(CustomPage))]
        class CustomPageSerializationData : PageLayoutBaseSerializationData
        {
            /// <summary>
            /// Gets or sets data
            /// </summary>
            [DataMember(Name = "Data")]
            public byte[] Data
            { get; set; }

            /// <summary>
            /// Gets or sets the custom page type
            /// </summary>
            [DataMember(Name = "Type")]
            public Guid Type
            { get; set; }
        }

        #region Attributes

        // Null until a constructor supplies an adapter or Initialize builds one. Dispose disposes
        // it and sets it back to null.
        private ICustomPageAdapter m_instance;
        // Holds loaded data between DeserializeSurrogate and Initialize. Initialize clears it so
        // the adapter is built only once.
        private CustomPageSerializationData m_serializedData;
        // Cache for TaskType, filled on the first read made once an adapter exists.
        private Type m_taskType;

        #endregion

        /// <inheritdoc />
        [SuppressMessage("ReSharper", "StringLiteralTypo")]
        public override bool IsSerializable => true;

        /// <inheritdoc />
        public Type TaskType
        {
            get
            {
                // The type is resolved lazily and kept after the first non-null result. With no
                // adapter, null is returned, and a null lookup result is tried again on the next
                // read.
                if (m_instance != null && m_taskType == null)
                {
                    m_taskType = TaskProvider.GetTaskType(m_instance.Type);
                }

                return m_taskType;
            }
        }

        #region IUserTaskPage implementation

        /// <inheritdoc />
        public Guid UserTask { get; set; }

        /// <inheritdoc />
        public bool CanExecuteSaveAsTask => m_instance != null && m_instance.CanSave();
        #endregion

        /// <inheritdoc />
        public object RealInstance
        {
            get
            {
                if (m_instance != null)
                {
                    return m_instance.Instance;
                }

                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPage"/> class
        /// </summary>
        public CustomPage()
        {
            // Placeholder shown until Initialize replaces it with an adapter's view or SetView is
            // called.
            View = new TextBlock
            {
                Text = "No view associated to the page",
                FontSize = 32.0f,
                Foreground = Brushes.LightGray,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPage"/> class
        /// </summary>
        /// <param name="instance"></param>
        public CustomPage(ICustomPageAdapter instance)
            : this()
        {
            // An adapter passed here is used as given. Initialize builds a new one only when
            // loaded data is pending.
            m_instance = instance;
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();

            if (m_serializedData != null)
            {
                // The stored Guid is mapped back to a runtime type. An unknown id gives null, the
                // page keeps its placeholder, and the pending data is still discarded below.
                var type = TaskProvider.GetTaskType(m_serializedData.Type);
                if (type != null)
                {
                    try
                    {
                        // The type needs a public parameterless constructor. Without one,
                        // Activator throws and the catch below leaves the page with no adapter.
                        var instance = Activator.CreateInstance(type);
                        m_instance = RetrieveAdapter(instance);
                        if (m_instance != null)
                        {
                            // Attach runs before Deserialize, so the adapter already knows its
                            // workspace and host page when its saved bytes are applied.
                            m_instance.Attach(Workspace,
                                this);
                            // A null view leaves the current view in place.
                            if (m_instance.View != null)
                                View = m_instance.View;
                            m_instance.Deserialize(m_serializedData.Data);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in creation, attach or restore is only written to the
                        // console. The page stays in whatever state it had reached.
                        Console.WriteLine(ex);
                    }
                }

                // Cleared after success and failure alike, so a second Initialize does not rebuild
                // the adapter.
                m_serializedData = null;
            }
        }

        /// <inheritdoc />
        public override void OnActivated(IMonitor monitor)
        {
            // Activation is forwarded straight to the adapter, so an adapter must exist by this
            // point.
            m_instance.OnActivated(monitor);
        }

        /// <inheritdoc />
        public override void OnDeactivated(IMonitor monitor)
        {
            m_instance.OnDeactivated(monitor);
        }

        /// <summary>
        /// Sets the view
        /// </summary>
        /// <param name="view">The visual to display</param>
        public void SetView(UIElement view)
        {
            View = view;
        }

        /// <inheritdoc />
        public override object SerializeSurrogate()
        {
            // The derived data type is created here so that the type test in FillSerializationData
            // matches and the adapter's type and bytes are included.
            var data = new CustomPageSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <inheritdoc />
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // Any PageLayoutBase data is accepted. Only CustomPageSerializationData also records
            // pending adapter state, through ApplySerializationData.
            if (obj is PageLayoutBaseSerializationData data)
            {
                ApplySerializationData(data);
            }

            return this;
        }

        /// <inheritdoc />
        protected override void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            base.ApplySerializationData(data);
            if (data is CustomPageSerializationData lData)
            {
                m_serializedData = lData;
            }
        }

        /// <inheritdoc />
        protected override void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            base.FillSerializationData(data);
            if (data is CustomPageSerializationData lData)
            {
                // Reads m_instance directly, so the page must have an adapter when it is saved.
                lData.Type = m_instance.Type;
                var pageData = m_instance.Serialize();
                lData.Data = pageData;
            }
        }

        private static ICustomPageAdapter RetrieveAdapter(object instance)
        {
            // Non-public properties are searched too, so a private Adapter property also works.
            var property = instance.GetType().GetProperty("Adapter",
                                                          BindingFlags.Public |
                                                          BindingFlags.NonPublic |
                                                          BindingFlags.Instance |
                                                          BindingFlags.GetProperty);
            // A missing property and a value that is not an ICustomPageAdapter both give null,
            // which Initialize treats as having no adapter.
            return property != null ? property.GetValue(instance, null) as ICustomPageAdapter : null;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The adapter is disposed and released only when disposing
            // is true.
            base.Dispose(disposing);
            if (m_instance != null)
            {
                if (disposing)
                {
                    m_instance.Dispose();
                    m_instance = null;
                }
            }
        }
    }
}
