/*
 * Keeps per-page column layout state for a primary and a secondary field grid: which fields are
 * visible, their order, their widths and the sort order. A presenter first calls InitializeFields
 * or InitializeSecondaryFields, which loads the current user's per-task field preferences and,
 * when no saved layout was restored, seeds the visible list from the fields; until then the
 * matching Update methods return at once. Views call GetFields or GetSecondaryFields to push the
 * stored visibility, order and widths onto field objects, and the Update methods read the view's
 * state back, mark the layout dirty and sync the preferences into the user's XML through an
 * asynchronous datastore update. ApplySerializationData and FillSerializationData move the same
 * lists to and from a data contract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User.Dto;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Fields;
using User = Lantedor.Sentinel.Common.XmlBusinessObjects.User.User;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Synergis.Windows.Data.Tasks;

namespace Lantedor.Synergis.Windows.Data.Layouts
{
    /// <summary>
    /// Base class for all layout that need to define columns.
    /// </summary>
    public abstract class FieldLayout : PageLayoutBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldLayout" /> class.
        /// </summary>
        protected FieldLayout()
        {
            // All six layout lists start empty, and an empty visible-field list means "no stored
            // layout": GetFields then leaves visibility alone and keeps the caller's order. The
            // preference lists are not created here and stay null until LoadFieldPreferences runs.
            m_visibleFields = new List<string>();
            m_columnWidths = new List<double>();
            m_sortDescriptions = new SortDescriptionCollection();
            m_visibleSecondaryFields = new List<string>();
            m_columnSecondaryWidths = new List<double>();
            m_sortSecondaryDescriptions = new SortDescriptionCollection();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether the fields have been customized by the user.
        /// </summary>
        public bool HasFields { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the secondary fields have been customized by the user.
        /// </summary>
        public bool HasSecondaryFields { get; private set; }

        /// <summary>
        /// Gets a value indicating whether secondary fields were initialized.
        /// </summary>
        public bool IsSecondaryInitialized => m_isSecondaryInitialized;

        /// <summary>
        /// Gets the sort descriptions.
        /// </summary>
        /// <value>
        /// The sort descriptions.
        /// </value>
        public virtual SortDescriptionCollection SortDescriptions => m_sortDescriptions;

        /// <summary>
        /// Gets the sort secondary descriptions.
        /// </summary>
        public SortDescriptionCollection SortSecondaryDescriptions => m_sortSecondaryDescriptions;
        #endregion

        #region Methods
        /// <summary>
        /// Completion callback for the BeginUpdateDS call made in SaveFieldPreferences; it only
        /// ends the asynchronous call, so a failure of the update surfaces from EndUpdateDS inside
        /// this callback.
        /// </summary>
        void OnUpdateDSCompleted(IAsyncResult asyncResult)
        {
            Workspace.Proxy.EntityManager.EndUpdateDS(asyncResult);
        }

        #region Area

        /// <summary>
        /// Gets the fields to display in the view.
        /// This method should be called by view to know what fields to display.
        /// </summary>
        /// <returns>The collection of fields to display</returns>
        public virtual IEnumerable<IField> GetFields(IEnumerable<IField> fields)
        {
            // Visibility must be set before ordering, because GetFieldsOrder keeps only named
            // fields once the visible list is non-empty, so hidden fields drop out of the result.
            ChangeFieldsVisibility(fields, m_visibleFields);

            var result = GetFieldsOrder(fields, m_visibleFields);

            if (result != null)
            {
                // Widths are matched by position, not by name: m_columnWidths holds one width per
                // visible column in display order. For example, visible ["B","A"] with widths
                // [120, 80] gives B a width of 120 and A a width of 80. Fields past the end of the
                // width list keep their current width.
                int i = 0;
                foreach (IField field in result)
                {
                    if (i < m_columnWidths.Count)
                    {
                        field.Width = m_columnWidths[i];
                    }

                    i++;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the secondary fields to display in view.
        /// This method should be called by view to know wich fields to display.
        /// </summary>
        /// <returns>The collection of fields to display</returns>
        public virtual IEnumerable<IField> GetSecondaryFields(IEnumerable<IField> fields)
        {
            // Same steps as GetFields, but driven by the secondary visible-name list and the
            // secondary width list.
            ChangeFieldsVisibility(fields, m_visibleSecondaryFields);

            var result = GetFieldsOrder(fields, m_visibleSecondaryFields);

            if (result != null)
            {
                int i = 0;
                foreach (IField field in result)
                {
                    if (i < m_columnSecondaryWidths.Count)
                    {
                        field.Width = m_columnSecondaryWidths[i];
                    }

                    i++;
                }
            }

            return result;
        }

        /// <summary>
        /// Initializes the fields order and width.
        /// This method should be called by the presenter to initialize the layout.
        /// </summary>
        /// <param name="fields">The fields.</param>
        public virtual void InitializeFields(IEnumerable<IField> fields)
        {
            // LoadFieldPreferences works the same way whether or not a saved layout exists. Only
            // ApplySerializationData sets HasFields, so when a layout was restored first its
            // visible names are kept. Otherwise the list is rebuilt from the fields' current
            // IsVisible flags.
            LoadFieldPreferences(fields, ref m_fieldPreferences);

            if (!HasFields)
            {
                UpdateVisibleFields(fields, ref m_visibleFields);
            }

            // Until this flag is set, both UpdateFields overloads return without doing anything.
            // Without this, view events raised during setup would overwrite the restored layout
            // with default state.
            m_isInitialized = true;
        }

        /// <summary>
        /// Initializes the secondary fields order and width.
        /// This method should be called by the presenter to initialize the layout.
        /// </summary>
        /// <param name="fields">The secondary fields.</param>
        public virtual void InitializeSecondaryFields(IEnumerable<IField> fields)
        {
            // Fills m_fieldSecondaryPreferences, not m_fieldPreferences. Since
            // LoadFieldPreferences reads the same task entry's FieldsPreference in both cases, the
            // two lists start from the same stored data.
            LoadFieldPreferences(fields, ref m_fieldSecondaryPreferences);

            if (!HasSecondaryFields)
            {
                UpdateVisibleFields(fields, ref m_visibleSecondaryFields);
            }

            m_isSecondaryInitialized = true;
        }

        /// <summary>
        /// Called when view need to update fields layout.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="sortDescriptions">The sort descriptions.</param>
        public virtual void UpdateFields(IEnumerable<IField> fields, IEnumerable<SortDescription> sortDescriptions)
        {
            if (!m_isInitialized)
            {
                return;
            }

            // The three Update calls clear and refill each list from the view's current state.
            // Visible names follow the enumeration order of fields, and widths are taken only from
            // visible fields, so the two lists stay aligned by position as GetFields expects.
            UpdateVisibleFields(fields, ref m_visibleFields);

            UpdateColumnWidths(fields, ref m_columnWidths);

            UpdateSortDescriptions(sortDescriptions, ref m_sortDescriptions);

            // IsDirty comes from PageLayoutBase; setting it before the preference sync means the
            // layout is marked changed even if saving the preferences throws.
            IsDirty = true;

            UpdateFieldPreferences(ref m_fieldPreferences, m_visibleFields);
        }

        /// <summary>
        /// Updates the secondary fields.
        /// </summary>
        /// <param name="secondaryFields">The secondary fields.</param>
        /// <param name="sortDescriptions">The secondary sort descriptions.</param>
        public virtual void UpdateSecondaryFields(IEnumerable<IField> secondaryFields, IEnumerable<SortDescription> sortDescriptions)
        {
            if (!m_isSecondaryInitialized)
            {
                return;
            }

            UpdateVisibleFields(secondaryFields, ref m_visibleSecondaryFields);

            // UpdateColumnWidths casts each element to Field, so every item in secondaryFields
            // must be a Field and not just an IField.
            var result = secondaryFields;

            UpdateColumnWidths(result, ref m_columnSecondaryWidths);

            UpdateSortDescriptions(sortDescriptions, ref m_sortSecondaryDescriptions);

            IsDirty = true;

            UpdateFieldPreferences(ref m_fieldSecondaryPreferences, m_visibleSecondaryFields);
        }

        /// <summary>
        /// Called when view need to update fields layout.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="sortDescriptions">The sort descriptions.</param>
        public virtual void UpdateFields(IEnumerable<string> fields, IEnumerable<SortDescription> sortDescriptions)
        {
            if (!m_isInitialized)
            {
                return;
            }

            // This overload takes names directly and copies them as given, with no visibility
            // check, and it leaves the width list untouched. A reordered or trimmed name list can
            // therefore shift which stored width GetFields assigns to which column.
            UpdateVisibleFields(fields, ref m_visibleFields);

            UpdateSortDescriptions(sortDescriptions, ref m_sortDescriptions);

            IsDirty = true;

            UpdateFieldPreferences(ref m_fieldPreferences, m_visibleFields);
        }

        /// <summary>
        /// Updates the secondary fields.
        /// </summary>
        /// <param name="fields">The secondary fields.</param>
        /// <param name="sortDescriptions">The secondary sort descriptions.</param>
        public virtual void UpdateSecondaryFields(IEnumerable<string> fields, IEnumerable<SortDescription> sortDescriptions)
        {
            if (!m_isSecondaryInitialized)
            {
                return;
            }

            UpdateVisibleFields(fields, ref m_visibleSecondaryFields);

            UpdateSortDescriptions(sortDescriptions, ref m_sortSecondaryDescriptions);

            IsDirty = true;

            UpdateFieldPreferences(ref m_fieldSecondaryPreferences, m_visibleSecondaryFields);
        }
        #endregion

        #region Layout Persistency

        /// <summary>
        /// Applies the custom page layout.
        /// </summary>
        /// <param name="data">The data.</param>
        protected override void ApplySerializationData(PageLayoutBaseSerializationData data)
        {
            // The base class restores its own part first; the cast then returns null for data that
            // is not a FieldLayoutSerializationData, and in that case both Has flags stay false.
            base.ApplySerializationData(data);

            var fieldLayoutSerializationData = data as FieldLayoutSerializationData;

            if (fieldLayoutSerializationData == null)
            {
                return;
            }

            if (fieldLayoutSerializationData.VisibleFields != null)
            {
                // Items are appended to the existing lists rather than replacing them, and null
                // names are skipped so that a missing XML element does not become a visible
                // column.
                foreach (string fieldName in fieldLayoutSerializationData.VisibleFields)
                {
                    if (fieldName != null)
                    {
                        m_visibleFields.Add(fieldName);
                    }
                }
            }

            if (fieldLayoutSerializationData.VisibleSecondaryFields != null)
            {
                foreach (string fieldName in fieldLayoutSerializationData.VisibleSecondaryFields)
                {
                    if (fieldName != null)
                    {
                        m_visibleSecondaryFields.Add(fieldName);
                    }
                }
            }

            if (fieldLayoutSerializationData.ColumnWidths != null)
            {
                foreach (double columnWidth in fieldLayoutSerializationData.ColumnWidths)
                {
                    m_columnWidths.Add(columnWidth);
                }
            }

            if (fieldLayoutSerializationData.SecondaryColumnWidths != null)
            {
                foreach (double columnWidth in fieldLayoutSerializationData.SecondaryColumnWidths)
                {
                    m_columnSecondaryWidths.Add(columnWidth);
                }
            }

            if (fieldLayoutSerializationData.SortDescriptions != null)
            {
                foreach (SortDescription sortDescription in fieldLayoutSerializationData.SortDescriptions)
                {
                    m_sortDescriptions.Add(sortDescription);
                }
            }

            if (fieldLayoutSerializationData.SortSecondaryDescriptions != null)
            {
                foreach (SortDescription sortDescription in fieldLayoutSerializationData.SortSecondaryDescriptions)
                {
                    m_sortSecondaryDescriptions.Add(sortDescription);
                }
            }

            // Both flags are set whenever field layout data was present, even if every collection
            // in it was null. Because of this, InitializeFields and InitializeSecondaryFields do
            // not reseed the visible lists from the fields afterwards.
            HasFields = true;
            HasSecondaryFields = true;
        }

        /// <summary>
        /// Fill the custom page layout with the data model.
        /// </summary>
        /// <param name="data">The data.</param>
        protected override void FillSerializationData(PageLayoutBaseSerializationData data)
        {
            base.FillSerializationData(data);

            var fieldLayoutSerializationData = data as FieldLayoutSerializationData;

            if (fieldLayoutSerializationData == null)
            {
                return;
            }

            // For data types whose surrogate targets an IAlarmPage, the primary slots are filled
            // from the secondary lists, so the secondary grid's layout is written to both slot
            // pairs.
            if (IsAlarmPage(fieldLayoutSerializationData.GetType()))
            {
                // New collections are built from the lists, so later edits to the live lists do
                // not change data that has already been filled.
                fieldLayoutSerializationData.VisibleFields = new VisibleFieldCollection(m_visibleSecondaryFields);
                fieldLayoutSerializationData.ColumnWidths = new ColumnWidthsCollection(m_columnSecondaryWidths);
            }
            else
            {
                fieldLayoutSerializationData.VisibleFields = new VisibleFieldCollection(m_visibleFields);
                fieldLayoutSerializationData.ColumnWidths = new ColumnWidthsCollection(m_columnWidths);
            }

            fieldLayoutSerializationData.VisibleSecondaryFields = new VisibleFieldCollection(m_visibleSecondaryFields);
            fieldLayoutSerializationData.SecondaryColumnWidths = new ColumnWidthsCollection(m_columnSecondaryWidths);

            // Sort descriptions are copied item by item into fresh collections for the same
            // reason: the contract never shares a collection instance with the layout.
            fieldLayoutSerializationData.SortDescriptions = new SortDescriptionCollection();
            foreach (SortDescription sortDescription in m_sortDescriptions)
            {
                fieldLayoutSerializationData.SortDescriptions.Add(sortDescription);
            }

            fieldLayoutSerializationData.SortSecondaryDescriptions = new SortDescriptionCollection();
            foreach (SortDescription sortDescription in m_sortSecondaryDescriptions)
            {
                fieldLayoutSerializationData.SortSecondaryDescriptions.Add(sortDescription);
            }
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// A null field sequence or an empty name list leaves every field's IsVisible unchanged.
        /// Otherwise a field is visible exactly when its Name is in the list, using a
        /// case-sensitive ordinal string match.
        /// </summary>
        private void ChangeFieldsVisibility(IEnumerable<IField> fields, IList<string> visibleFields)
        {
            if (fields == null)
            {
                return;
            }

            if (visibleFields.Count > 0)
            {
                foreach (IField field in fields)
                {
                    field.IsVisible = visibleFields.Contains(field.Name);
                }
            }
        }

        /// <summary>
        /// With names present, the result follows the name order and contains only matching fields;
        /// a name that appears twice, or two fields with the same name, produce repeated entries.
        /// For example, names ["B","A"] and fields [A,B,C] give [B,A]. With no names, the result is
        /// a copy of all fields in their given order.
        /// </summary>
        private IEnumerable<IField> GetFieldsOrder(IEnumerable<IField> fieldsToOrder, IList<string> visibleFields)
        {
            List<IField> orderedFields;
            if (visibleFields.Count > 0)
            {
                orderedFields = new List<IField>();
                foreach (string fieldName in visibleFields)
                {
                    foreach (IField field in fieldsToOrder)
                    {
                        if (field.Name == fieldName)
                        {
                            orderedFields.Add(field);
                        }
                    }
                }
            }
            else
            {
                orderedFields = new List<IField>(fieldsToOrder);
            }

            return orderedFields;
        }

        #region Fields Preferences
        /// <summary>
        /// Applies only to pages that implement IUserTaskPage and are not disposed. The current
        /// user's XML is deserialized, and any entry whose Task GUID matches this page's task type
        /// replaces fieldPreferences. If several entries match, the last one wins.
        /// </summary>
        private void LoadFieldPreferences(IEnumerable<IField> fields, ref IList<FieldPreference> fieldPreferences)
        {
            var task = this as IUserTaskPage;
            if (task != null && !IsDisposed)
            {
                IBOUser user = Workspace.Proxy.EntityManager.CurrentUser;
                if (user != null)
                {
                    var currentUser = User.Deserialize(user.XmlData);
                    var taskFieldsPreference = new List<TaskFieldsPreference>(currentUser.TasksFieldsPreference);
                    foreach (TaskFieldsPreference taskPreference in taskFieldsPreference)
                    {
                        if (taskPreference.Task == TaskProvider.GetTaskGuid(task.TaskType))
                        {
                            // Stored entries are copied as they are, and then every field that no
                            // stored entry names is appended with its current IsVisible. For
                            // example, stored [A,C] and fields [A,B,C] give [A,C,B]. The variable
                            // found stays true while no entry matches the field's name.
                            fieldPreferences = new List<FieldPreference>(taskPreference.FieldsPreference);

                            var toAdd = new List<IField>();

                            foreach (IField field in fields)
                            {
                                bool found = true;
                                foreach (FieldPreference fieldPreference in taskPreference.FieldsPreference)
                                {
                                    if (field.Name == fieldPreference.FieldName)
                                    {
                                        found = false;
                                        break;
                                    }
                                }

                                if (found)
                                {
                                    toAdd.Add(field);
                                }
                            }

                            foreach (IField field in toAdd)
                            {
                                fieldPreferences.Add(new FieldPreference { FieldName = field.Name, IsVisible = field.IsVisible });
                            }
                        }
                    }
                }
            }

            // This fallback runs only when nothing was assigned, either here or earlier through
            // the ref parameter. It builds one preference per field, in field order, from
            // IsVisible.
            if (fieldPreferences == null)
            {
                fieldPreferences = new List<FieldPreference>();
                foreach (IField field in fields)
                {
                    fieldPreferences.Add(new FieldPreference { FieldName = field.Name, IsVisible = field.IsVisible });
                }
            }
        }

        /// <summary>
        /// Replaces this task's entry in the current user's XML with preference. Its
        /// FieldsPreference is set to a copy of fieldPreferences, and that copy is also handed back
        /// through xmlFieldPreferences.
        /// </summary>
        private void SaveFieldPreferences(ref IList<FieldPreference> fieldPreferences,
            ref List<FieldPreference> xmlFieldPreferences, ref TaskFieldsPreference preference)
        {
            var task = this as IUserTaskPage;
            if (task != null)
            {
                IBOUser user = Workspace.Proxy.EntityManager.CurrentUser;

                if (user != null)
                {
                    var currentUser = User.Deserialize(user.XmlData);
                    var taskFieldsPreference = new List<TaskFieldsPreference>(currentUser.TasksFieldsPreference);

                    foreach (TaskFieldsPreference taskPreference in taskFieldsPreference)
                    {
                        if (taskPreference.Task == TaskProvider.GetTaskGuid(task.TaskType))
                        {
                            // The break is required: removing from the list being enumerated would
                            // make the next iteration throw InvalidOperationException. Only the
                            // first matching entry is removed.
                            taskFieldsPreference.Remove(taskPreference);
                            break;
                        }
                    }

                    xmlFieldPreferences = new List<FieldPreference>(fieldPreferences);
                    preference.FieldsPreference = xmlFieldPreferences;
                    taskFieldsPreference.Add(preference);

                    currentUser.TasksFieldsPreference = taskFieldsPreference;

                    // The user's XML is updated in memory first and then written to the datastore
                    // asynchronously; OnUpdateDSCompleted finishes the call.
                    user.XmlData = currentUser.Serialize();
                    Workspace.Proxy.EntityManager.BeginUpdateDS(OnUpdateDSCompleted, null);
                }
            }
        }

        /// <summary>
        /// Clears the list and keeps one width per visible field, in enumeration order. A field
        /// hidden in the view therefore gets no slot, and the widths of the columns after it move
        /// up by one position.
        /// </summary>
        private void UpdateColumnWidths(IEnumerable<IField> fields, ref IList<double> columnsWidth)
        {
            columnsWidth.Clear();

            foreach (Field field in fields)
            {
                if (field.IsVisible)
                {
                    columnsWidth.Add(field.Width);
                }
            }
        }

        /// <summary>
        /// A change is detected by position: the first visibleFields.Count preferences must match
        /// the visible names in order and be visible, and every later one must be hidden. For
        /// example, preferences [A(v),B(v),C(h)] with visible [A,B] are unchanged, while visible
        /// [B,A] is a change.
        /// </summary>
        private void UpdateFieldPreferences(ref IList<FieldPreference> fieldPreferences, IList<string> visibleFields)
        {
            bool hasChanged = false;

            if (fieldPreferences == null)
            {
                hasChanged = true;
            }
            else
            {
                for (int i = 0; i < fieldPreferences.Count; i++)
                {
                    if (i < visibleFields.Count)
                    {
                        if (fieldPreferences[i].FieldName != visibleFields[i] || fieldPreferences[i].IsVisible == false)
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                    else
                    {
                        if (fieldPreferences[i].IsVisible)
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                }
            }

            if (hasChanged)
            {
                // The rebuild puts the preferences named in visibleFields first, in that order,
                // and marks them visible. All remaining entries follow in their old order, marked
                // hidden. A visible name with no preference entry is not added. The
                // FieldPreference objects are changed in place, so the old list sees the new
                // IsVisible values.
                IList<FieldPreference> tempFieldPreferences = new List<FieldPreference>();

                foreach (string fieldName in visibleFields)
                {
                    foreach (FieldPreference fieldPreference in fieldPreferences)
                    {
                        if (fieldPreference.FieldName == fieldName)
                        {
                            fieldPreference.IsVisible = true;
                            tempFieldPreferences.Add(fieldPreference);
                        }
                    }
                }

                foreach (FieldPreference fieldPreference in fieldPreferences)
                {
                    if (!tempFieldPreferences.Contains(fieldPreference))
                    {
                        fieldPreference.IsVisible = false;
                        tempFieldPreferences.Add(fieldPreference);
                    }
                }

                fieldPreferences = new List<FieldPreference>(tempFieldPreferences);

                // Pages that are not user task pages keep the reordered list in memory only;
                // nothing is written to the user's XML.
                var task = this as IUserTaskPage;
                if (task == null)
                {
                    return;
                }

                var preference = new TaskFieldsPreference {Task = TaskProvider.GetTaskGuid(task.TaskType)};
                // The ref local starts as the new preference's SecondaryFieldsPreference, and
                // SaveFieldPreferences then overwrites it with the copied list.
                var xmlFieldPreferences = preference.SecondaryFieldsPreference;
                SaveFieldPreferences(ref fieldPreferences, ref xmlFieldPreferences, ref preference);
            }
        }

        /// <summary>
        /// Clears the target collection and refills it in the given order. The target always ends
        /// up equal to the input, and an empty input removes all sorting.
        /// </summary>
        private void UpdateSortDescriptions(
            IEnumerable<SortDescription> sortDescriptions,
            ref SortDescriptionCollection sortDescriptionCollection)
        {
            sortDescriptionCollection.Clear();
            foreach (SortDescription sortDescription in sortDescriptions)
            {
                sortDescriptionCollection.Add(sortDescription);
            }
        }

        /// <summary>
        /// Rebuilds the list from the fields currently shown, keeping view order. A view where no
        /// field is visible leaves the list empty, and GetFields treats an empty list as "show all
        /// fields in their given order".
        /// </summary>
        private void UpdateVisibleFields(IEnumerable<IField> fields, ref IList<string> visibleFields)
        {
            visibleFields.Clear();

            foreach (IField field in fields)
            {
                if (field.IsVisible)
                {
                    visibleFields.Add(field.Name);
                }
            }
        }

        /// <summary>
        /// Copies the names as given, including duplicates and nulls.
        /// </summary>
        private void UpdateVisibleFields(IEnumerable<string> fields, ref IList<string> visibleFields)
        {
            visibleFields.Clear();

            foreach (string field in fields)
            {
                visibleFields.Add(field);
            }
        }

        /// <summary>
        /// Takes the serialization data type and reads its SerializationServiceSurrogateAttribute.
        /// The result is true only when that attribute exists and its Type implements IAlarmPage,
        /// so a data type without the attribute is treated as a normal page.
        /// </summary>
        private static bool IsAlarmPage(MemberInfo memberInfo)
        {
            var attribute = Attribute.GetCustomAttribute(memberInfo, typeof(SerializationServiceSurrogateAttribute))
                as SerializationServiceSurrogateAttribute;
            return attribute != null && attribute.Type.GetInterfaces().Contains(typeof(IAlarmPage));
        }
        #endregion
        #endregion

        #region SerializationServiceSurrogate

        /// <summary>
        /// ItemName fixes the XML element name used for each stored field name, so stored layouts
        /// depend on it and renaming it breaks reading them back.
        /// </summary>
        [CollectionDataContract(ItemName = "VisibleField")]
        protected class VisibleFieldCollection : List<string>
        {
            public VisibleFieldCollection()
            {
            }

            public VisibleFieldCollection(IEnumerable<string> visibleFields) : base(visibleFields)
            {
            }
        }

        /// <summary>
        /// Each width is written as a "ColumnWidths" element. Like the visible-field list, this
        /// collection copies its input when built from an existing list.
        /// </summary>
        [CollectionDataContract(ItemName = "ColumnWidths")]
        protected class ColumnWidthsCollection : List<double>
        {
            public ColumnWidthsCollection()
            {
            }

            public ColumnWidthsCollection(IEnumerable<double> columnWidths) : base(columnWidths)
            {
            }
        }

        /// <summary>
        /// The contract name and namespace identify stored field layouts, and the DataMember names
        /// below fix the element names. Properties can be renamed in code without affecting data
        /// already saved, as long as these names stay the same.
        /// </summary>
        [DataContract(Name = "FieldsLayout",
            Namespace = "Lantedor.Synergis.Tiles.Layouts")]
        protected class FieldLayoutSerializationData : PageLayoutBaseSerializationData
        {
            [DataMember(Name = "ColumnWidths")]
            public ColumnWidthsCollection ColumnWidths { get; set; }

            [DataMember(Name = "SecondaryColumnWidths")]
            public ColumnWidthsCollection SecondaryColumnWidths { get; set; }

            [DataMember(Name = "SortDescriptions")]
            public SortDescriptionCollection SortDescriptions { get; set; }

            [DataMember(Name = "SortSecondaryDescriptions")]
            public SortDescriptionCollection SortSecondaryDescriptions { get; set; }

            [DataMember(Name = "VisibleFields")]
            public VisibleFieldCollection VisibleFields { get; set; }

            [DataMember(Name = "VisibleSecondaryFields")]
            public VisibleFieldCollection VisibleSecondaryFields { get; set; }
        }
        #endregion
        #region Members
        /// <summary>
        /// Each width list lines up by position with the visible-name list of the same grid, not
        /// with the full field set.
        /// </summary>
        IList<double> m_columnWidths;
        IList<string> m_visibleFields;
        SortDescriptionCollection m_sortDescriptions;
        IList<string> m_visibleSecondaryFields;
        IList<double> m_columnSecondaryWidths;
        SortDescriptionCollection m_sortSecondaryDescriptions;
        /// <summary>
        /// Both preference lists stay null until the matching Initialize method runs; the Update
        /// methods are gated by the initialization flags, so they never see them null through the
        /// public path.
        /// </summary>
        IList<FieldPreference> m_fieldPreferences;
        IList<FieldPreference> m_fieldSecondaryPreferences;
        bool m_isInitialized;
        bool m_isSecondaryInitialized;
        #endregion
    }
}
