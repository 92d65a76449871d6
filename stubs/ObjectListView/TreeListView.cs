// Stand-in for the ObjectListView library (not available here): a tree list over the Windows Forms ListView in
// details view. Roots are the top objects, ChildrenGetter and CanExpandGetter give the tree below them; a
// double click (or Enter) on a row expands or collapses it. Each row shows the OLVColumns' aspects, indented by
// its depth (IndentCount, shown as leading spaces), and RowFormatter colours it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class TreeListView : ListView
    {
        readonly HashSet<object> m_expanded = new HashSet<object>();
        readonly Dictionary<object, OLVListItem> m_items = new Dictionary<object, OLVListItem>();
        IEnumerable m_roots;

        public TreeListView()
        {
            View = View.Details;
            FullRowSelect = true;
            ShowItemToolTips = true;
        }

        public Func<object, bool> CanExpandGetter { get; set; }

        public Func<object, IEnumerable> ChildrenGetter { get; set; }

        public Action<OLVListItem> RowFormatter { get; set; }

        /// <summary>
        /// The top objects of the tree; setting them rebuilds the list.
        /// </summary>
        public IEnumerable Roots
        {
            get { return m_roots; }
            set
            {
                m_roots = value;
                BuildList();
            }
        }

        public bool IsExpanded(object model)
        {
            return m_expanded.Contains(model);
        }

        public void Expand(object model)
        {
            if (CanExpand(model) && m_expanded.Add(model))
            {
                BuildList();
            }
        }

        public void Collapse(object model)
        {
            if (m_expanded.Remove(model))
            {
                BuildList();
            }
        }

        /// <summary>
        /// Shows the object's current aspects again, if its row is shown.
        /// </summary>
        public void RefreshObject(object model)
        {
            OLVListItem item;
            if (m_items.TryGetValue(model, out item))
            {
                FillItem(item);
            }
        }

        /// <summary>
        /// Rebuilds the rows from the roots and the expanded objects.
        /// </summary>
        public void BuildList()
        {
            BeginUpdate();
            Items.Clear();
            m_items.Clear();
            if (m_roots != null)
            {
                foreach (object root in m_roots)
                {
                    AddItem(root, 0);
                }
            }
            EndUpdate();
        }

        protected override void OnItemActivate(EventArgs e)
        {
            base.OnItemActivate(e);
            if (SelectedItems.Count == 1)
            {
                object model = ((OLVListItem)SelectedItems[0]).RowObject;
                if (IsExpanded(model))
                {
                    Collapse(model);
                }
                else
                {
                    Expand(model);
                }
            }
        }

        bool CanExpand(object model)
        {
            return CanExpandGetter != null && CanExpandGetter(model);
        }

        void AddItem(object model, int level)
        {
            var item = new OLVListItem(model) { IndentCount = level };
            m_items[model] = item;
            FillItem(item);
            Items.Add(item);
            if (IsExpanded(model) && ChildrenGetter != null)
            {
                foreach (object child in ChildrenGetter(model))
                {
                    AddItem(child, level + 1);
                }
            }
        }

        void FillItem(OLVListItem item)
        {
            item.SubItems.Clear();
            for (int i = 0; i < Columns.Count; i++)
            {
                OLVColumn column = Columns[i] as OLVColumn;
                string text = column != null ? column.GetText(item.RowObject) : string.Empty;
                if (i == 0)
                {
                    item.Text = new string(' ', 4 * item.IndentCount) + (CanExpand(item.RowObject) ? (IsExpanded(item.RowObject) ? "- " : "+ ") : "  ") + text;
                    object image = column?.ImageGetter?.Invoke(item.RowObject);
                    if (image is int)
                    {
                        item.ImageIndex = (int)image;
                    }
                    else if (image is string)
                    {
                        item.ImageKey = (string)image;
                    }
                }
                else
                {
                    item.SubItems.Add(text);
                }
            }
            RowFormatter?.Invoke(item);
        }
    }
}
