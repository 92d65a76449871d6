/*
 * Wizard page that collects a new entity's name and description and decides where the entity goes:
 * an area combo for hierarchical entity types, and a partition selector for all types. The
 * constructor requires an AddEntityWizardStateMachine, reads the Modify privilege for the entity
 * type and configures the partition selector before deciding whether the area combo is needed.
 * BeforeShowing preselects the area and partition only once, guarded by m_isOwnerInitialized.
 * After that, area changes push new desired partitions to the state machine. IsStateValid and the
 * IDataErrorInfo indexer check the name, and AddToPartition attaches a created entity to the
 * chosen partitions.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.Wizards;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Markup;

using SystemControls = System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
	/// <summary>
	/// Interaction logic for BasicInfoPage.xaml
	/// </summary>
	public partial class BasicInfoPage : WizardPageBase, IDataErrorInfo, IComponentConnector
	{
		#region Dependency Properties

		/// <summary>
		/// Defaults to Visible; the constructor collapses it only when the entity type is
		/// AudioArchiverRole.
		/// </summary>
		public static readonly DependencyProperty DescriptionVisibilityProperty =
			DependencyProperty.Register("DescriptionVisibility", typeof(Visibility), typeof(BasicInfoPage), new UIPropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty EntityDescriptionProperty =
			DependencyProperty.Register("EntityDescription", typeof(string), typeof(BasicInfoPage), new UIPropertyMetadata(string.Empty));

		public static readonly DependencyProperty EntityNameProperty =
			DependencyProperty.Register("EntityName", typeof(string), typeof(BasicInfoPage), new UIPropertyMetadata(string.Empty));

		public static readonly DependencyProperty IsHierarchicalProperty =
			DependencyProperty.Register("IsHierarchical", typeof(bool), typeof(BasicInfoPage), new UIPropertyMetadata(false));

		public static readonly DependencyProperty ShowOwnerPartitionProperty =
			DependencyProperty.Register("ShowOwnerPartition", typeof(bool), typeof(BasicInfoPage), new UIPropertyMetadata(false));

		/// <summary>
		/// A read-only key, so only this page can set EnableIME; the public getter reads through
		/// the key's DependencyProperty. The constructor copies the value from the state machine.
		/// </summary>
		private static readonly DependencyPropertyKey EnableIMEPropertyKey =
			DependencyProperty.RegisterReadOnly("EnableIME", typeof(bool), typeof(BasicInfoPage), new UIPropertyMetadata(true));

		#endregion

		#region Members

		/// <summary>
		/// The state machine cast to AddEntityWizardStateMachine; the constructor throws
		/// ArgumentException when the cast fails, so this is non-null on every constructed page.
		/// </summary>
		private readonly AddEntityWizardStateMachine m_oWSM;

		/// <summary>
		/// The Modify privilege for the entity type, filled through an out argument in the
		/// constructor; it is handed to the partition selector and used to filter the selectable
		/// areas.
		/// </summary>
		private readonly Privilege m_requiredPrivilege;

		/// <summary>
		/// Set at the end of the first BeforeShowing; later BeforeShowing calls then return early,
		/// and only from then on do area changes update the desired partitions.
		/// </summary>
		private bool m_isOwnerInitialized;

		#endregion Members

		#region Properties

		/// <summary>
		/// When the partition selector is hidden and not in use in a search context,
		/// then the user should always be allowed to add the new entity to a new partition.
		/// </summary>
		public bool CanAddPartition
		{
			get
			{
				return m_partitionControl.IsCreationAllowed;
			}
			set
			{
				m_partitionControl.IsCreationAllowed = value;
			}
		}

		public Visibility DescriptionVisibility
		{
			get
			{
				return (Visibility)GetValue(DescriptionVisibilityProperty);
			}
			set
			{
				SetValue(DescriptionVisibilityProperty, value);
			}
		}

		public bool EnableIME
		{
			get
			{
				return (bool)GetValue(EnableIMEPropertyKey.DependencyProperty);
			}
			private set
			{
				SetValue(EnableIMEPropertyKey, value);
			}
		}

		public string EntityDescription
		{
			get
			{
				return (string)GetValue(EntityDescriptionProperty);
			}
			set
			{
				SetValue(EntityDescriptionProperty, value);
			}
		}

		public string EntityName
		{
			get
			{
				return (string)GetValue(EntityNameProperty);
			}
			set
			{
				SetValue(EntityNameProperty, value);
			}
		}

		/// <summary>
		/// Always null: there is no object-level error, only the per-property errors the indexer
		/// returns.
		/// </summary>
		public string Error
		{
			get
			{
				return null;
			}
		}

		public bool IsHierarchical
		{
			get
			{
				return (bool)GetValue(IsHierarchicalProperty);
			}
			set
			{
				SetValue(IsHierarchicalProperty, value);
			}
		}

		public override bool IsStateValid
		{
			get
			{
				if (m_partitionControl == null)
				{
					return false;  // precaution in case this property is called between construction and initialization.
				}

				var validEntityName = true;
				var isNameEmpty = EntityName.Trim().Length == 0;
				var isPartitionSelected = m_partitionControl.PartitionIsSelected;
				// True whenever the owner partition is hidden. The partition clause of the result
				// can fail only when PartitionVisible is true, nothing is selected, the owner
				// partition is shown and the control is invalid; e.g. visible, unselected,
				// ShowOwnerPartition false gives true because this term is true.
				var isOwnerPartitionValid = !ShowOwnerPartition || m_partitionControl.IsStateValid;

				// Only cardholder names are checked for invalid characters; other types need only
				// a non-blank name.
				if (m_entityType.Type == EntityType.Cardholder)
				{
					validEntityName = EntityName.IndexOfAny(GlobalDefinitions.InvalidUserNameCharacters) == -1;
				}

				// When the partition combo is hidden and not in use in a search context,
				// then the user should always be allowed to add the new entity to a new partition.
				return !isNameEmpty & validEntityName & (!PartitionVisible | isPartitionSelected | isOwnerPartitionValid);
			}
		}

		public bool PartitionEnabled
		{
			get
			{
				return m_partitionControl.IsEnabled;
			}
			set
			{
				m_partitionControl.IsEnabled = value;
			}
		}

		public string PartitionName
		{
			get
			{
				return m_partitionControl.PartitionName;
			}
		}

		public bool PartitionVisible
		{
			get
			{
				return m_partitionControl.Visibility == Visibility.Visible;
			}
			set
			{
				m_partitionControl.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public bool ShowOwnerPartition
		{
			get
			{
				return (bool)GetValue(ShowOwnerPartitionProperty);
			}
			set
			{
				SetValue(ShowOwnerPartitionProperty, value);
			}
		}

		public override string StepTitle
		{
			get
			{
				return TLanguage.GetString(506);
			}
		}

		/// <summary>
		/// IDataErrorInfo indexer: only EntityName can produce an error, and only for a cardholder
		/// name containing an invalid character. The localized template then receives every invalid
		/// character, each followed by a space. Every other property, or an empty name, yields
		/// null.
		/// </summary>
		public string this[string propertyName]
		{
			get
			{
				if (propertyName == EntityNameProperty.Name)
				{
					if (!string.IsNullOrEmpty(EntityName))
					{
						if (m_entityType.Type == EntityType.Cardholder && EntityName.IndexOfAny(GlobalDefinitions.InvalidUserNameCharacters) != -1)
						{
							StringBuilder oCharacters = new StringBuilder();

							foreach (char character in GlobalDefinitions.InvalidUserNameCharacters)
							{
								oCharacters.Append(character);
								oCharacters.Append(" ");
							}

							return string.Format(TLanguage.GetString(7670), oCharacters);
						}
					}
				}

				return null;
			}
		}

		#endregion Properties

		/// <summary>
		/// Passes a null state machine, which can never pass the cast check in the main
		/// constructor, so this overload ends in an exception.
		/// </summary>
		public BasicInfoPage() : this(null, EntityType.Unknown, null, null)
		{
		}

		public BasicInfoPage(WizardStateMachine wizardStateMachine, EntityType entityType, GetPageDelegate oBackPage, GetPageDelegate oNextPage)
			: this(wizardStateMachine, new EntityTypeData(entityType), oBackPage, oNextPage)
		{
		}

		/// <summary>
		/// Overwritten first thing in the main constructor; None only applies before that
		/// assignment.
		/// </summary>
		private readonly EntityTypeData m_entityType = EntityTypeData.None;

		public BasicInfoPage(WizardStateMachine wizardStateMachine, EntityTypeData entityType, GetPageDelegate oBackPage, GetPageDelegate oNextPage)
			: base(wizardStateMachine, oBackPage, oNextPage)
		{
			m_entityType = entityType;
			// Must come before every use of m_partitionControl and m_cbArea, which the XAML markup
			// creates.
			this.InitializeComponent();

			m_oWSM = wizardStateMachine as AddEntityWizardStateMachine;

			if (m_oWSM == null)
			{
				throw new ArgumentException();
			}

			EnableIME = m_oWSM.EnableIME;
			DescriptionVisibility = m_entityType.Type == EntityType.AudioArchiverRole ? Visibility.Collapsed : Visibility.Visible;
			// The privilege must be read before InitializePartitionSelector and
			// InitializeAreaCombo, which both use m_requiredPrivilege.
			m_oWSM.Workspace.Privileges.GetAccessLevelOnEntityType(EntityAccessLevel.Modify, entityType, out m_requiredPrivilege);

			InitializePartitionSelector(entityType);

			// Hierarchical types set up the area combo; their partition visibility is then
			// computed in OnLogicalParentSelectionChanged rather than here.
			IsHierarchical = Lantedor.Sentinel.Common.Config.Define.GlobalTypes.HierarchichalEntityTypes.Contains(entityType.Type);

			if (IsHierarchical)
			{
				InitializeAreaCombo();
			}
			else
			{
				UpdatePartitionVisibility();
			}
		}

		/// <summary>
		/// Unhooks Modified before disposing the selector; base.Dispose runs in the finally even if
		/// either step throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!disposing)
				{
					return;
				}

				m_partitionControl.Modified -= OnPartitionSelectionCtlModified;
				m_partitionControl.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The area selection BeforeShowing makes runs before m_isOwnerInitialized is set, so it
		/// refreshes visibility and state without overwriting the state machine's desired
		/// partitions.
		/// </summary>
		private void OnLogicalParentSelectionChanged(object sender, EventArgs e)
		{
			// We don't want to update partitions at initial selection.
			if (m_isOwnerInitialized)
			{
				m_oWSM.UpdateDesiredPartitions(m_cbArea.SelectedItem);
			}

			UpdatePartitionVisibility();
			RaiseStateChanged();
		}

		private void OnPartitionSelectionCtlModified(object sender, EventArgs e)
		{
			RaiseStateChanged();
		}

		private void OnTextBoxTextChanged(object sender, SystemControls.TextChangedEventArgs e)
		{
			// Tells the state machine this page's state may have changed after any edit in a text
			// box.
			m_oWSM.StateChanged(Identifier);
		}

		/// <summary>
		/// Add the specified entity to the partition selected in the basic info page (if applicable).
		/// </summary>
		/// <param name="oOutcome">The outcome object where created entity info goes.</param>
		/// <param name="boEntity">The entity to add.</param>
		/// <param name="isPartitionAdded"></param>
		/// <returns>True if the entity was added, or if no partition was selected.</returns>
		public bool AddToPartition(AddEntityOutcome oOutcome, IBOEntity boEntity, out bool isPartitionAdded)
		{
			bool bSucceeded = true;
			isPartitionAdded = false;

			// Add to hierarchical partitions
			if (IsHierarchical)
			{
				// The area chosen in the combo becomes the state machine's parent entity before
				// any partition is touched.
				var oSM = StateMachine as AddEntityWizardStateMachine;

				if (oSM != null)
				{
					oSM.ParentEntity = m_cbArea.SelectedEntity;
				}

				// With the owner partition hidden, the entity is added to every desired partition
				// where the current user holds the entity's Modify privilege. Missing or
				// unprivileged partitions are skipped silently, and a failed AddChild makes the
				// result false without stopping the loop. E.g. three partitions, one unprivileged
				// and one failing, give false, with isPartitionAdded true from the third.
				if (!ShowOwnerPartition)
				{
					var privilege = Lantedor.Directory.Proxy.Privileges.SecurityManager.GetPrivilegeId(boEntity, EntityAccessLevel.Modify);
					foreach (Guid partition in m_oWSM.DesiredPartitions)
					{
						var boPartition = Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPartition>(partition);
						if (boPartition != null)
						{
							if (boPartition.UserHasEntityPrivilege(Proxy.CurrentUserGuid, privilege).IsGranted)
							{
								if (!boPartition.AddChild(boEntity.EntityGuid))
								{
									bSucceeded = false;
								}
								else
								{
									isPartitionAdded = true;
								}
							}
						}
					}

					return bSucceeded;
				}
			}

			// Non-hierarchical types, or a shown owner partition, use the selector's partition. A
			// partition the selector had to create is recorded in the outcome's CreatedEntities,
			// and a null partition makes the result false.
			var boPartition1 = GetPartition(out bool bCreated);

			if (boPartition1 != null)
			{
				if (bCreated)
				{
					oOutcome.CreatedEntities.Add(
						new AddEntityWizardStateMachineOutput.EntityCreationInfo(boPartition1.EntityGuid, EntityType.Partition));
				}

				if (!boPartition1.AddChild(boEntity.EntityGuid))
				{
					bSucceeded = false;
				}
				else
				{
					isPartitionAdded = true;
				}
			}
			else
			{
				bSucceeded = false;
			}

			return bSucceeded;
		}

		/// <summary>
		/// Sets the dialog titles and, for hierarchical types, first selects the system
		/// configuration area. Preselection from ParentPartition happens only when it is set and is
		/// not the system partition.
		/// </summary>
		public override void BeforeShowing()
		{
			// If we were already initialized, don't do it twice, or else it would cancel user modification.
			if (m_isOwnerInitialized)
			{
				return;
			}

			m_oWSM.WizardDialog.StepTitle = StepTitle;
			m_oWSM.WizardDialog.StepSubtitle = TLanguage.GetString(505);

			// First select the root of areas
			if (IsHierarchical)
			{
				SelectArea(Lantedor.Synergis.Common.Guids.SystemConfiguration);
			}

			if (m_oWSM.ParentPartition != Guid.Empty &&
				m_oWSM.ParentPartition != Lantedor.Synergis.Common.Guids.SystemPartition)
			{
				var boEntity = m_oWSM.Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(m_oWSM.ParentPartition);

				// Preselection is skipped only when creating a partition whose parent is shared or
				// cannot be loaded. Otherwise the first desired partition the selector accepts
				// wins, in list order, with the root partition as fallback.
				if ((boEntity != null && !boEntity.Shared) ||
					m_oWSM.EntityTypeToCreate != EntityType.Partition)
				{
					if (IsHierarchical)
					{
						SelectArea(m_oWSM.ParentPartition);
					}

					bool foundPartition = false;

					if (m_oWSM.DesiredPartitions != null)
					{
						foreach (Guid partition in m_oWSM.DesiredPartitions)
						{
							if (m_partitionControl.SetPartition(partition))
							{
								foundPartition = true;
								break;
							}
						}
					}

					if (!foundPartition)
					{
						m_partitionControl.SetPartition(Lantedor.Synergis.Common.Guids.RootPartition);
					}
				}
			}

			m_isOwnerInitialized = true;
		}

		public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPartition GetPartition(out bool bCreated)
		{
			return m_partitionControl.GetPartition(out bCreated);
		}

		#region Private Functions

		/// <summary>
		/// Only AreaConfig and Area entities are selectable and synchronized entities are not
		/// allowed. Refresh runs before the provider is read, and the privilege filter applies only
		/// when the provider is an EntityBrowserLogicalView.
		/// </summary>
		private void InitializeAreaCombo()
		{
			m_cbArea.Initialize(Workspace);
			m_cbArea.ViewType = typeof(EntityBrowserLogicalView);

			// Exlude ISM partitions, which are halfway implemented by design
			m_cbArea.SelectableEntityTypes.Clear();
			m_cbArea.SelectableEntityTypes.Add(EntityType.AreaConfig);
			m_cbArea.SelectableEntityTypes.Add(EntityType.Area);

			m_cbArea.AllowSynchronizedEntities = false;

			m_cbArea.Refresh();

			var provider = m_cbArea.Provider as EntityBrowserLogicalView;

			if (provider != null)
			{
				provider.ApplyPrivilegeOnSelectableItems(m_requiredPrivilege);
			}
		}

		/// <summary>
		/// The system partition is added to ExcludedEntities for every type, while
		/// ShowSystemPartition is set only when the entity being created is a partition. The
		/// Modified subscription made here is removed in Dispose.
		/// </summary>
		private void InitializePartitionSelector(EntityTypeData entityType)
		{
			m_partitionControl.Initialize(m_oWSM.Workspace, m_requiredPrivilege, entityType.Type);
			m_partitionControl.ShowSystemPartition = m_entityType.Type == EntityType.Partition;
			m_partitionControl.Modified += OnPartitionSelectionCtlModified;
			m_partitionControl.ExcludedEntities = new List<Guid> { Lantedor.Synergis.Common.Guids.SystemPartition };
		}

		private void SelectArea(Guid area)
		{
			m_cbArea.SelectEntity(area);
		}

		/// <summary>
		/// ShowOwnerPartition is true only when the selector reports multiple partitions and either
		/// the type is not hierarchical or the state machine reports CanAddToPartition false. E.g.
		/// a hierarchical type with CanAddToPartition true never shows it.
		/// </summary>
		private void UpdatePartitionVisibility()
		{
			if (m_partitionControl != null)
			{
				ShowOwnerPartition = m_partitionControl.HasMultiplePartitions &&
									 (!IsHierarchical || !m_oWSM.CanAddToPartition);
			}
		}

		#endregion Private Functions
	}
}
