using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Dialogs {
    
    
    /// <summary>
    /// MaintenanceModeDlg
    /// </summary>
    public partial class MaintenanceModeDlg : Lantedor.Platform.Windows.Controls.WorkspaceWindow {
        
        public static readonly DependencyProperty IsInMaintenanceModeProperty = DependencyProperty.Register("IsInMaintenanceMode", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false, OnPropertyIsIsInMaintenanceModeChanged));
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty IsDurationActiveProperty = DependencyProperty.Register("IsDurationActive", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty DurationTimeProperty = DependencyProperty.Register("DurationTime", typeof(int), typeof(MaintenanceModeDlg), new PropertyMetadata(1, OnPropertyDurationTimeChanged));
        public static readonly DependencyProperty DurationEndProperty = DependencyProperty.Register("DurationEnd", typeof(DateTime), typeof(MaintenanceModeDlg), new PropertyMetadata(default(DateTime)));
        public static readonly DependencyProperty IsSpecificTimeActiveProperty = DependencyProperty.Register("IsSpecificTimeActive", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty ToggleTextProperty = DependencyProperty.Register("ToggleText", typeof(string), typeof(MaintenanceModeDlg), new PropertyMetadata(null));
        public static readonly DependencyProperty DurationUnitProperty = DependencyProperty.Register("DurationUnit", typeof(DurationUnit), typeof(MaintenanceModeDlg), new PropertyMetadata(DurationUnit.Days, OnPropertyDurationUnitChanged));
        public static readonly DependencyProperty SpecificEndTimeProperty = DependencyProperty.Register("SpecificEndTime", typeof(DateTime), typeof(MaintenanceModeDlg), new PropertyMetadata(DateTime.Now + TimeSpan.FromDays(7)));
        public static readonly DependencyProperty PresetEndTimeProperty = DependencyProperty.Register("PresetEndTime", typeof(DateTime), typeof(MaintenanceModeDlg), new PropertyMetadata(default(DateTime)));
        public static readonly DependencyProperty HasPresetTimeProperty = DependencyProperty.Register("HasPresetTime", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false, OnPropertyHasPresetTimeChanged));
        public static readonly DependencyProperty IsBodyVisibleProperty = DependencyProperty.Register("IsBodyVisible", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(true));
        public static readonly DependencyProperty CanModifyProperty = DependencyProperty.Register("CanModify", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty IsInfiniteTimeActiveProperty = DependencyProperty.Register("IsInfiniteTimeActive", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty HasInfinitePresetTimeProperty = DependencyProperty.Register("HasInfinitePresetTime", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty HasMultipleEntitiesProperty = DependencyProperty.Register("HasMultipleEntities", typeof(bool), typeof(MaintenanceModeDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty MinimumDateProperty = DependencyProperty.Register("MinimumDate", typeof(DateTime), typeof(MaintenanceModeDlg), new PropertyMetadata(DateTime.MinValue));
        public static readonly DependencyProperty ReasonProperty = DependencyProperty.Register("Reason", typeof(string), typeof(MaintenanceModeDlg), new PropertyMetadata(null));
        
        private Tuple<bool, DateTime?, string> m_initialData;
        private bool m_initialEnabled;
        private DateTime? m_initialPresetTime;
        private DispatcherTimer m_dispatcherTimer;
        private readonly IList<Guid> m_selectedEntities = new List<Guid>();
        
        public bool CanModify {
            get { return (bool)GetValue(CanModifyProperty); }
            set { SetValue(CanModifyProperty, value); }
        }
        
        public DateTime DurationEnd {
            get { return (DateTime)GetValue(DurationEndProperty); }
            set { SetValue(DurationEndProperty, value); }
        }
        
        public int DurationTime {
            get { return (int)GetValue(DurationTimeProperty); }
            set { SetValue(DurationTimeProperty, value); }
        }
        
        public DurationUnit DurationUnit {
            get { return (DurationUnit)GetValue(DurationUnitProperty); }
            set { SetValue(DurationUnitProperty, value); }
        }
        
        public bool HasPresetTime {
            get { return (bool)GetValue(HasPresetTimeProperty); }
            set { SetValue(HasPresetTimeProperty, value); }
        }
        
        public bool IsBodyVisible {
            get { return (bool)GetValue(IsBodyVisibleProperty); }
            set { SetValue(IsBodyVisibleProperty, value); }
        }
        
        public bool IsDurationActive {
            get { return (bool)GetValue(IsDurationActiveProperty); }
            set { SetValue(IsDurationActiveProperty, value); }
        }
        
        public bool IsInMaintenanceMode {
            get { return (bool)GetValue(IsInMaintenanceModeProperty); }
            set { SetValue(IsInMaintenanceModeProperty, value); }
        }
        
        public bool IsSpecificTimeActive {
            get { return (bool)GetValue(IsSpecificTimeActiveProperty); }
            set { SetValue(IsSpecificTimeActiveProperty, value); }
        }
        
        public bool IsInfiniteTimeActive {
            get { return (bool)GetValue(IsInfiniteTimeActiveProperty); }
            set { SetValue(IsInfiniteTimeActiveProperty, value); }
        }
        
        public bool IsValid {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }
        
        public DateTime PresetEndTime {
            get { return (DateTime)GetValue(PresetEndTimeProperty); }
            set { SetValue(PresetEndTimeProperty, value); }
        }
        
        public DateTime SpecificEndTime {
            get { return (DateTime)GetValue(SpecificEndTimeProperty); }
            set { SetValue(SpecificEndTimeProperty, value); }
        }
        
        public string ToggleText {
            get { return (string)GetValue(ToggleTextProperty); }
            set { SetValue(ToggleTextProperty, value); }
        }
        
        public bool HasInfinitePresetTime {
            get { return (bool)GetValue(HasInfinitePresetTimeProperty); }
            set { SetValue(HasInfinitePresetTimeProperty, value); }
        }
        
        public bool HasMultipleEntities {
            get { return (bool)GetValue(HasMultipleEntitiesProperty); }
            set { SetValue(HasMultipleEntitiesProperty, value); }
        }
        
        public DateTime MinimumDate {
            get { return (DateTime)GetValue(MinimumDateProperty); }
            set { SetValue(MinimumDateProperty, value); }
        }
        
        public string Reason {
            get { return (string)GetValue(ReasonProperty); }
            set { SetValue(ReasonProperty, value); }
        }
        
        public MaintenanceModeDlg() {
            InitializeComponent();
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing) {
                UnsubscribeFromProxy();
                StopTimer();
            }
            base.Dispose(disposing);
        }
        
        public void Initialize(IWorkspace workspace, IList<Guid> selectedEntities) {
            base.Initialize(workspace);
            InitializeData(selectedEntities);
            SubscribeFromProxy();
            StartTimer();
        }
        
        public DateTime GetEndTime() {
            if (IsBodyVisible) {
                if (IsDurationActive) {
                    return DurationEnd;
                }
                if (IsSpecificTimeActive) {
                    return SpecificEndTime;
                }
                if (IsInfiniteTimeActive) {
                    return DateTime.MaxValue;
                }
            }
            if (!HasPresetTime) {
                return DateTime.MaxValue;
            }
            return PresetEndTime;
        }
        
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e) {
            if (m_selectedEntities == null || m_selectedEntities.Count == 0) {
                return;
            }
            foreach (EventUpdateData update in e.Updates) {
                if (update.IsFlagSet(ValidFlags.Maintenance) && m_selectedEntities.Contains(update.EntityGuid)) {
                    ReevaluateAfterEntityInvalidated();
                    return;
                }
            }
        }
        
        private static void OnPropertyHasPresetTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MaintenanceModeDlg dlg = d as MaintenanceModeDlg;
            if (dlg != null) {
                dlg.OnHasPresetTimeChanged();
            }
        }
        
        private static void OnPropertyIsIsInMaintenanceModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MaintenanceModeDlg dlg = d as MaintenanceModeDlg;
            if (dlg != null) {
                dlg.OnIsInMaintenanceModeChanged();
            }
        }
        
        private static void OnPropertyDurationTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MaintenanceModeDlg dlg = d as MaintenanceModeDlg;
            if (dlg != null) {
                dlg.OnDurationTimeChanged();
            }
        }
        
        private static void OnPropertyDurationUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MaintenanceModeDlg dlg = d as MaintenanceModeDlg;
            if (dlg != null) {
                dlg.OnDurationUnitChanged();
            }
        }
        
        private void OnButtonSaveClick(object sender, RoutedEventArgs e) {
            if (IsInMaintenanceMode) {
                DateTime now = DateTime.Now;
                if (IsSpecificTimeActive && SpecificEndTime <= now) {
                    EmoMessageBox.Show(TLanguage.GetString(12794), TLanguage.GetString(12795), TLanguage.GetString(25), EmoMessageBoxImage.Warning, null);
                    return;
                }
                if (IsDurationActive) {
                    UpdateDurationEnd();
                }
            }
            if (IsInMaintenanceMode != m_initialData.Item1) {
                DialogResult = true;
            } else {
                DialogResult = IsInMaintenanceMode && (m_initialData.Item2 != GetEndTime() || m_initialData.Item3 != Reason);
            }
            Close();
        }
        
        private void OnButtonModifyClicked(object sender, RoutedEventArgs e) {
            CanModify = false;
            IsBodyVisible = true;
        }
        
        private void OnIsInMaintenanceModeChanged() {
            Update();
        }
        
        private void OnDurationTimeChanged() {
            UpdateDurationEnd();
        }
        
        private void OnDurationUnitChanged() {
            UpdateDurationEnd();
        }
        
        private void OnHasPresetTimeChanged() {
            if (HasPresetTime) {
                CanModify = true;
                IsBodyVisible = false;
            }
        }
        
        private void DispatcherTimer_Tick(object sender, EventArgs e) {
            UpdateDurationEnd();
        }
        
        private void StartTimer() {
            m_dispatcherTimer = new DispatcherTimer();
            m_dispatcherTimer.Tick += DispatcherTimer_Tick;
            m_dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
            m_dispatcherTimer.Start();
        }
        
        private void StopTimer() {
            if (m_dispatcherTimer != null) {
                m_dispatcherTimer.Tick -= DispatcherTimer_Tick;
                m_dispatcherTimer.Stop();
                m_dispatcherTimer = null;
            }
        }
        
        private void SubscribeFromProxy() {
            if (Proxy != null) {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }
        
        private void UnsubscribeFromProxy() {
            if (Proxy != null) {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }
        
        private void InitializeData(IList<Guid> selectedEntities) {
            DateTime now = DateTime.Now;
            bool isInMaintenance;
            DateTime? presetTime;
            string reason;
            foreach (Guid guid in selectedEntities) {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(GetUnderlyingGuid(Proxy, guid));
                if (entity != null) {
                    m_selectedEntities.Add(entity.EntityGuid);
                }
            }
            GetInitialMaintenanceModeData(m_selectedEntities, out isInMaintenance, out presetTime, out reason);
            m_initialPresetTime = presetTime;
            IsInMaintenanceMode = m_initialEnabled = isInMaintenance;
            if (presetTime.HasValue) {
                HasPresetTime = true;
                UpdatePresetTime(presetTime.Value);
            } else {
                HasPresetTime = false;
            }
            m_initialData = new Tuple<bool, DateTime?, string>(IsInMaintenanceMode, PresetEndTime, reason);
            HasMultipleEntities = m_selectedEntities.Count > 1;
            if (HasPresetTime) {
                IsSpecificTimeActive = true;
                SpecificEndTime = PresetEndTime;
            } else {
                IsInfiniteTimeActive = true;
                SpecificEndTime = now + TimeSpan.FromDays(7);
            }
            Update();
            MinimumDate = now;
            Reason = reason;
        }
        
        private void GetInitialMaintenanceModeData(IList<Guid> entities, out bool isInMaintenanceMode, out DateTime? presetTime, out string message) {
            isInMaintenanceMode = false;
            presetTime = null;
            message = string.Empty;
            foreach (Guid guid in entities) {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (entity == null) {
                    continue;
                }
                isInMaintenanceMode |= entity.IsInMaintenance;
                if (!isInMaintenanceMode) {
                    continue;
                }
                message = entity.MaintenanceReason;
                if (entity.MaintenanceEndTime.HasValue && (!presetTime.HasValue || presetTime.Value > entity.MaintenanceEndTime.Value)) {
                    presetTime = entity.MaintenanceEndTime.Value;
                }
            }
        }
        
        private void ReevaluateAfterEntityInvalidated() {
            bool isInMaintenance;
            DateTime? presetTime;
            string reason;
            GetInitialMaintenanceModeData(m_selectedEntities, out isInMaintenance, out presetTime, out reason);
            if (m_initialEnabled == isInMaintenance && m_initialPresetTime == presetTime) {
                return;
            }
            EmoMessageBox.Show(TLanguage.GetString(322), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning, null);
            if (m_selectedEntities.Count > 1 && !IsActionAvailable(Proxy, m_selectedEntities).HasValue) {
                DialogResult = null;
                Close();
                return;
            }
            m_initialEnabled = isInMaintenance;
            IsInMaintenanceMode = isInMaintenance;
            m_initialPresetTime = presetTime;
            Reason = reason;
            if (presetTime.HasValue) {
                HasPresetTime = true;
                UpdatePresetTime(presetTime.Value);
            } else {
                HasPresetTime = false;
            }
            m_initialData = new Tuple<bool, DateTime?, string>(IsInMaintenanceMode, PresetEndTime, reason);
            Update();
        }
        
        private void UpdatePresetTime(DateTime value) {
            PresetEndTime = value.ToLocalTime();
            HasInfinitePresetTime = value.Date == DateTime.MaxValue.Date;
            if (HasInfinitePresetTime) {
                HasPresetTime = false;
            }
        }
        
        private void Update() {
            if (IsInMaintenanceMode) {
                ToggleText = TLanguage.GetString(12564);
            } else {
                ToggleText = TLanguage.GetString(12563);
                if (HasPresetTime || IsInfiniteTimeActive) {
                    HasPresetTime = false;
                    IsBodyVisible = true;
                    CanModify = false;
                    if (IsInfiniteTimeActive) {
                        m_infiniteLabel.SetCurrentValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                    }
                }
            }
            UpdateDurationEnd();
            IsValid = true;
        }
        
        private void UpdateDurationEnd() {
            TimeSpan duration = default(TimeSpan);
            switch (DurationUnit) {
            case DurationUnit.Days:
                duration = new TimeSpan(DurationTime, 0, 0, 0);
                break;
            case DurationUnit.Hours:
                duration = new TimeSpan(0, DurationTime, 0, 0);
                break;
            case DurationUnit.Minutes:
                duration = new TimeSpan(0, 0, DurationTime, 0);
                break;
            }
            DurationEnd = DateTime.Now + duration;
        }
        
        public static void ApplyMaintenance(IWorkspace workspace, IList<Guid> entities) {
            if (!IsActionAvailable(workspace.Proxy, entities).HasValue) {
                return;
            }
            DateTime? endTime = null;
            bool maintenanceMode = false;
            bool accepted = false;
            string reason = string.Empty;
            using (MaintenanceModeDlg dlg = new MaintenanceModeDlg()) {
                dlg.Initialize(workspace, entities);
                maintenanceMode = dlg.IsInMaintenanceMode;
                bool? dialogResult = dlg.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value) {
                    accepted = true;
                    endTime = dlg.GetEndTime();
                    maintenanceMode = dlg.IsInMaintenanceMode;
                    reason = dlg.Reason;
                }
            }
            if (accepted) {
                foreach (Guid guid in entities) {
                    IBOCamera camera = workspace.Proxy.EntityManager.GetEntity<IBOCamera>(GetUnderlyingGuid(workspace.Proxy, guid));
                    if (camera == null) {
                        continue;
                    }
                    IBOVideoUnit unit = workspace.Proxy.EntityManager.GetEntity<IBOVideoUnit>(camera.Unit);
                    if (unit == null) {
                        continue;
                    }
                    EmoMessageBoxResult result = default(EmoMessageBoxResult);
                    if (unit.Cameras != null && unit.Cameras.Any(i => i != guid)) {
                        if (entities.Count > 1) {
                            result.Input = EmoMessageBoxInput.Button3;
                        } else {
                            List<string> names = new List<string> { unit.Name };
                            names.AddRange(unit.Cameras
                                .Where(i => i != guid)
                                .Select(i => workspace.Proxy.EntityManager.GetEntity<IBOEntity>(i))
                                .Where(bo => bo != null)
                                .Where(bo => workspace.Privileges.HasPrivilege(bo.EntityGuid, Privilege.CameraMaintenanceMode))
                                .Select(bo => bo.Name));
                            Paragraph header = new Paragraph();
                            header.Inlines.Add(new Run(TLanguage.GetString(13881)));
                            List list = new List();
                            foreach (string name in names) {
                                list.ListItems.Add(new ListItem(new Paragraph(new Run(name))));
                            }
                            FlowDocument document = new FlowDocument();
                            document.Blocks.Add(header);
                            document.Blocks.Add(list);
                            result = EmoMessageBox.Show(TLanguage.GetString(10797), document, TLanguage.GetString(1739), TLanguage.GetString(1967), TLanguage.GetString(1740), EmoMessageBoxImage.Question, EmoMessageBoxInput.Button1, null);
                        }
                    } else {
                        result.Input = EmoMessageBoxInput.Button1;
                    }
                    if (result.Input == EmoMessageBoxInput.Button1) {
                        SetMaintenanceOnUnit(workspace, unit, maintenanceMode, endTime, reason);
                    } else {
                        if (result.Input != EmoMessageBoxInput.Button3) {
                            break;
                        }
                        SetMaintenanceOnEntity(workspace, guid, maintenanceMode, endTime, reason);
                    }
                }
            }
            SystemError error;
            if (!workspace.Proxy.EntityManager.SafeUpdateDS(out error) && error != null) {
                IBOEntity entity = null;
                if (error.GuidParam != Guid.Empty) {
                    entity = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(error.GuidParam);
                }
                if (entity == null) {
                    EmoMessageBox.Show(error.GetResourceMessage(), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error, null);
                    return;
                }
                string message = string.Format("{0} ({1})", error.GetResourceMessage(), entity.Name);
                EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error, null);
            }
        }
        
        private static void SetMaintenanceOnUnit(IWorkspace workspace, IBOVideoUnit unit, bool maintenanceMode, DateTime? endTime, string reason) {
            SetMaintenanceOnEntity(workspace, unit.EntityGuid, maintenanceMode, endTime, reason);
            foreach (Guid cameraGuid in unit.Cameras) {
                SetMaintenanceOnEntity(workspace, cameraGuid, maintenanceMode, endTime, reason);
            }
        }
        
        private static void SetMaintenanceOnEntity(IWorkspace workspace, Guid entityId, bool maintenanceMode, DateTime? endTime, string reason) {
            IBOEntity entity = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity == null || !entity.CanModifyMaintenanceState || !workspace.Privileges.HasPrivilege(entityId, Privilege.CameraMaintenanceMode)) {
                return;
            }
            bool wasBeingEdited = entity.IsBeingEdited;
            if (wasBeingEdited) {
                entity.EndEdit();
            }
            if (maintenanceMode) {
                if (endTime.HasValue) {
                    entity.EnableMaintenance(endTime.Value.ToUniversalTime(), reason);
                } else {
                    entity.EnableMaintenance(reason);
                }
            } else {
                entity.DisableMaintenance();
            }
            if (wasBeingEdited) {
                entity.BeginEdit();
            }
        }
        
        public static bool? IsServiceModeAvailable(IBOEntity entity) {
            if (!entity.SupportsMaintenanceMode) {
                return null;
            }
            return entity.IsInMaintenance;
        }
        
        public static bool? IsActionAvailable(IDatastoreProxy proxy, IList<Guid> selectedEntities) {
            bool? result = null;
            foreach (Guid guid in selectedEntities) {
                IBOEntity entity = proxy.EntityManager.GetEntity<IBOEntity>(GetUnderlyingGuid(proxy, guid));
                if (entity == null) {
                    return null;
                }
                if (!result.HasValue) {
                    result = IsServiceModeAvailable(entity);
                    if (!result.HasValue) {
                        return null;
                    }
                    continue;
                }
                bool? available = IsServiceModeAvailable(entity);
                if (!available.HasValue || available.Value != result.Value) {
                    return null;
                }
            }
            return result;
        }
        
        public static Guid GetUnderlyingGuid(IDatastoreProxy proxy, Guid guid) {
            if (proxy != null && proxy.IsAdministrator) {
                IBOArea area = proxy.EntityManager.GetEntity<IBOArea>(guid);
                if (area != null && area.IsFederatedDirectory) {
                    foreach (Guid parentGuid in area.HierarchicalParents) {
                        IBOArea parent = proxy.EntityManager.GetEntity<IBOArea>(parentGuid);
                        if (parent != null && parent.IsFederatedDirectory) {
                            return Guid.Empty;
                        }
                    }
                    return area.Owners.MasterRole;
                }
            }
            return guid;
        }
    }
}
