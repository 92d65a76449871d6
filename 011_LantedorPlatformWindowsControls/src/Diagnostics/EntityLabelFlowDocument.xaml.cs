/*
 * A flow document that carries a piece of text and the workspace it belongs to. Both are
 * dependency properties, so they can be bound and raise change notifications. The workspace is
 * required at construction and is set before the document's XAML content is built.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using Lantedor.Epsilon.Common.Interfaces;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    /// <summary>
    /// Flow document holding a text and the workspace it is associated with.
    /// </summary>
    public partial class EntityLabelFlowDocument : FlowDocument
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityLabelFlowDocument"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public EntityLabelFlowDocument(IWorkspace workspace)
        {
            // Assigned before InitializeComponent so the workspace is already set when the XAML
            // content is created.
            Workspace = workspace;
            InitializeComponent();
        }

        #endregion

        #region Properties

        #region Text
        /// <summary>
        /// Text
        /// </summary>
        public string Text
        {
            // Reads an empty string, not null, until a value is set.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// TextProperty
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", 
            typeof(string),
            typeof(EntityLabelFlowDocument),
            new UIPropertyMetadata(string.Empty));

        #endregion

        #region Workspace
        /// <summary>
        /// Gets or sets the Workspace.
        /// </summary>
        /// <value>The Workspace.</value>
        [Description("Gets or sets the Workspace associated with this view.")]
        public IWorkspace Workspace
        {
            get
            {
                return (IWorkspace)GetValue(WorkspaceProperty);
            }
            set
            {
                SetValue(WorkspaceProperty, value);
            }
        }

        /// <summary>
        /// The workspace property.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(EntityLabelFlowDocument), 
            new UIPropertyMetadata(null));

        #endregion

        #endregion

    }
}
