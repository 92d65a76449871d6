/*
 * The contents a tile cycles through, with the one it shows now. Merging adds single contents in
 * order, once each, and adds the contents of a merged group one by one; the first content merged
 * becomes the current one. A group built from a record keeps its fields. Preparing contents marks
 * them as the prepared ones and tells at once that they are ready, since these contents need no
 * loading; contents already prepared are not prepared again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents a group of tile contents.
    /// </summary>
    public class TileContentGroup : ITileContentGroup
    {
        #region Fields

        private readonly List<ITileContent> m_contents = new List<ITileContent>();

        private List<ITileContent> m_preparedContents = new List<ITileContent>();

        private ITileContent m_current;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TileContentGroup"/> class.
        /// </summary>
        public TileContentGroup()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileContentGroup"/> class for a record.
        /// </summary>
        /// <param name="fields">The fields of the record.</param>
        public TileContentGroup(FieldsCollection fields)
        {
            Fields = fields ?? new FieldsCollection();
            UniqueId = Guid.NewGuid();
        }

        #endregion

        #region Events

        /// <inheritdoc />
        public event EventHandler CurrentChanged;

        /// <inheritdoc />
        public event EventHandler PrepareContentsDone;

        #endregion

        #region Properties

        /// <inheritdoc />
        public IList<ITileContent> Contents => m_contents;

        /// <inheritdoc />
        public ITileContent Current
        {
            get { return m_current; }
            set
            {
                if (m_current != value)
                {
                    m_current = value;
                    CurrentChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <inheritdoc />
        public ITileContent CurrentOverride { get; set; }

        /// <summary>
        /// Gets the fields of the record the group was built from.
        /// </summary>
        public FieldsCollection Fields { get; }

        /// <inheritdoc />
        public IList<ITileContent> PreparedContents => m_preparedContents;

        /// <summary>
        /// Gets or sets the title of the group.
        /// </summary>
        public string Title { get; set; }

        /// <inheritdoc />
        public Guid UniqueId { get; protected set; }

        /// <summary>
        /// Gets the workspace given to <see cref="Initialize"/>.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a group of one content.
        /// </summary>
        public static TileContentGroup Build(IWorkspace workspace, ITileContent content)
        {
            var group = new TileContentGroup();
            group.Initialize(workspace);
            group.Merge(content);
            return group;
        }

        /// <summary>
        /// Gets the value of a field of the record, or the default value of its type.
        /// </summary>
        public T GetValueOrDefault<T>(string name)
        {
            return Fields.GetValueOrDefault<T>(name);
        }

        /// <inheritdoc />
        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <inheritdoc />
        public bool CanPrepare(IList<ITileContent> contents)
        {
            return contents.Any(content => !m_preparedContents.Contains(content));
        }

        /// <inheritdoc />
        public void Prepare(IList<ITileContent> contents)
        {
            m_preparedContents = new List<ITileContent>(contents);
            PrepareContentsDone?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public void Merge(IContent content)
        {
            var group = content as ITileContentGroup;
            if (group != null)
            {
                Merge(group.Contents);
                return;
            }

            var tileContent = content as ITileContent;
            if (tileContent != null && !m_contents.Contains(tileContent))
            {
                m_contents.Add(tileContent);
                if (Current == null)
                {
                    Current = tileContent;
                }
            }
        }

        /// <inheritdoc />
        public void Merge(IEnumerable<IContent> contents)
        {
            foreach (IContent content in contents.ToList())
            {
                Merge(content);
            }
        }

        #endregion
    }
}
