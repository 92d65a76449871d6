/*
 * Copy-configuration provider for archiver and access manager roles. Setting the source or
 * destination types rebuilds RoleTypes from them, and GetChildren flattens a list of entities into
 * role ids, expanding role groups recursively into their children. A set of groups currently being
 * expanded, shared across the recursion, keeps a group from being expanded again inside its own
 * expansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.CopyConfig.Providers;

namespace Lantedor.Platform.Windows.Data.CopyConfig.Providers
{
	[CopyConfigProvider(EntityType.ArchiverRole, EntityType.AccessManagerRole)]
	public class CopyConfigUnitProvider : CopyConfigMultipleDestinationProvider
		{
		#region Properties
		public override IEntityTypeCollection DestinationTypes
			{
			get
				{
				return new EntityTypeCollection(m_destinationTypes); 
				}
			set
				{
				m_destinationTypes = value;
				// Adds RoleGroup to the assigned collection itself, so the caller's object changes
				// too, then rebuilds RoleTypes from a copy read through the getter.
				m_destinationTypes.Add(EntityType.RoleGroup, new byte[0]);
				GetRoleTypes(DestinationTypes);
				}
			}

		public override IEntityTypeCollection SourceType
			{
			get
				{
				if (m_sourceTypes != null)
				{
					return new EntityTypeCollection(m_sourceTypes);
				}

				// Before any source type has been set, an empty collection is returned.
				return new EntityTypeCollection();
				}
			set
				{
				m_sourceTypes = value;
				GetRoleTypes(SourceType);
				}
			}

		#endregion

		#region Methods
		private readonly HashSet<Guid> m_expandingGroups = new HashSet<Guid>();

		private void GetRoleTypes(IEntityTypeCollection entityType)
			{
			RoleTypes = new List<Guid>();
			// Archiver wins when both types are present: the early return leaves RoleTypes holding
			// only the archiver role guid.
			if(entityType.Contains(EntityType.ArchiverRole))
				{
				RoleTypes.Add(RoleGuids.Archiver);
				return;
				}

			if(entityType.Contains(EntityType.AccessManagerRole))
				{
				RoleTypes.Add(RoleGuids.AccessManager);
				}

			}

		protected override IList<Guid> GetChildren(IDatastoreProxy proxy, IList<Guid> entities)
			{
			//First group all entities in the objects list by type
			Dictionary<Synergis.Common.Enumerations.EntityType, List<Guid>> itemsGroupedByType = GroupByEntityType(proxy, entities);

			List<Guid> result = new List<Guid>();
			foreach (var itemsPerType in itemsGroupedByType)
				{
				switch (itemsPerType.Key)
					{
					case EntityType.RoleGroup:
						{
						// Where with HashSet.Add keeps only groups not already being expanded and
						// marks them in one step; ToList forces that now, before the recursion
						// below.
						List<Guid> expanding = itemsPerType.Value.Where(m_expandingGroups.Add).ToList();
						List<Guid> childrenRoles = new List<Guid>();
						foreach (Guid id in expanding)
							{
							IBORole child = proxy.EntityManager.GetEntity<IBORole>(id);
							if (child != null)
								{
								foreach (var childId in child.Children)
									{
									// A child id shared by several groups is kept once.
									if (!childrenRoles.Contains(childId))
										{
										childrenRoles.Add(childId);
										}
									}
								}
							}

						//The children of some entity types, such as units, includes themselves and some cycling issue is created when
						//executing this part of the source code.Groups already being expanded are skipped to support this case. This case should be fixed if we support move and hook up
						//mode of bulk copy configuration.
						IList<Guid> children = null;
						try
							{
							children = GetChildren(proxy, childrenRoles);
							}
						catch (StackOverflowException error)
							{
							var logger = GlobalLogManager.CreateInstanceLogger(this);
							logger?.TraceError(error);
							}
						finally
							{
							// Runs even when the recursion fails, removing this level's marks so
							// the same group reached later through another branch is expanded
							// again.
							m_expandingGroups.ExceptWith(expanding);
							if (children != null)
								{
								result.AddRange(children);
								}
							}

						break;
						}
					// Roles of the two handled types are returned as they are; entities of any
					// other type are dropped.
					case Synergis.Common.Enumerations.EntityType.ArchiverRole:
						{
						result.AddRange(itemsPerType.Value);
						break;
						}
					case Synergis.Common.Enumerations.EntityType.AccessManagerRole:
						{
						result.AddRange(itemsPerType.Value);
						break;
						}
					}
				}
			return result;
			}

		#endregion

		#region Constructor
		public CopyConfigUnitProvider() : base(new EntityTypeCollection()
			{
				{ EntityType.ArchiverRole, new byte[0] },
				{ EntityType.AccessManagerRole, new byte[0] }
			})
			{
			DestinationExcludeEntities = new List<Guid>();
			}
		#endregion
		}
}
