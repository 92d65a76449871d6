using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Platform.Windows.Controls.Search.Dialogs
{
    /// <summary>
    /// Dialog to allow the user to select and order the search result fields.
    /// </summary>
    public partial class SearchFieldSelectionDlg
    {
        private readonly ObservableCollection<IField> m_colFields = new ObservableCollection<IField>();
        private readonly ICollectionView m_colView;

        /// <summary>
        /// Initializes a new instance of the SearchFieldSelectionDlg class.
        /// </summary>
        public SearchFieldSelectionDlg()
        {
            InitializeComponent();
            m_colView = CollectionViewSource.GetDefaultView(m_colFields);
            m_colView.Filter = FilterField;
            this.m_lvFields.ItemsSource = m_colView;
            this.FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Gets or sets the collection of fields to show in the dialog.
        /// </summary>
        /// <value>The fields.</value>
        public IList<IField> Fields
        {
            get { return m_colFields; }
            set
            {
                m_colFields.Clear();
                if (value != null)
                {
                    foreach (Field @field in value)
                    {
                        m_colFields.Add((Field)@field.Clone());
                    }
                }
            }
        }

        protected static readonly DependencyProperty CanMoveDownProperty = DependencyProperty.Register("CanMoveDown", typeof (bool), typeof (SearchFieldSelectionDlg));

        protected static readonly DependencyProperty CanMoveUpProperty = DependencyProperty.Register("CanMoveUp", typeof (bool), typeof (SearchFieldSelectionDlg));

        private bool CanMoveDown
        {
            get { return (bool) GetValue(CanMoveDownProperty); }
            set { SetValue(CanMoveDownProperty, value); }
        }

        private bool CanMoveUp
        {
            get { return (bool) GetValue(CanMoveUpProperty); }
            set { SetValue(CanMoveUpProperty, value); }
        }

        #region MoveDown

        /// <summary>
        /// Called when [button move down click] is called.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonMoveDownClick(object sender, RoutedEventArgs e)
        {
            if (m_lvFields.SelectedItems.Count == 1)
            {
                var currentSelectedItem = m_lvFields.SelectedItems[0] as Field;

                int currentIndex = m_colFields.IndexOf(currentSelectedItem);
                if (currentIndex < m_colFields.Count - 1)
                {
                    object savedSelectedItem = m_lvFields.SelectedItem;
                    m_colFields.Move(currentIndex, currentIndex + 1);
                    m_lvFields.SelectedItem = savedSelectedItem;
                    m_colView.Refresh();
                    UpdateButtons();
                }
            }
        }

        #endregion MoveDown

        #region MoveUp

        /// <summary>
        /// Called when [button move up click] is called.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonMoveUpClick(object sender, RoutedEventArgs e)
        {
            if (m_lvFields.SelectedItems.Count == 1)
            {
                var currentSelectedItem = m_lvFields.SelectedItems[0] as Field;

                int currentIndex = m_colFields.IndexOf(currentSelectedItem);
                if (currentIndex > 0)
                {
                    object savedSelectedItem = m_lvFields.SelectedItem;
                    m_colFields.Move(currentIndex, currentIndex - 1);
                    m_lvFields.SelectedItem = savedSelectedItem;
                    m_colView.Refresh();
                    UpdateButtons();
                }
            }
        }

        #endregion MoveUp

        #region ActionsCall

        /// <summary>
        /// Called when [button OK click] is called.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        #endregion ActionsCall

        #region ControlsCall

        /// <summary>
        /// Called when [list fields selection changed] is called.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnListFieldsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtons();
        }

        #endregion ControlsCall

        #region Methods

        private bool FilterField(object obj)
        {
            if (obj is Field)
            {
                var field = obj as Field;
                bool bIsSelectable = field.IsDisplayable;
                bIsSelectable &= field.VerifyPrivileges(Proxy);
                return bIsSelectable;
            }
            return false;
        }

        private void UpdateButtons()
        {
            CanMoveUp = m_lvFields.SelectedIndex > 0;
            CanMoveDown = m_lvFields.SelectedIndex >= 0 && m_lvFields.SelectedIndex < m_lvFields.Items.Count - 1;
        }

        #endregion Methods
    }
}
