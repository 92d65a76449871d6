/*
 * Wraps an entity type for display in lists, with a name and small icon that raise change
 * notifications when set. Update fills both from the datastore proxy, so they stay null until it
 * is called. The static constructor merges the item's XAML template into the application resources
 * before the type is first used.
 */
using System;
using Lantedor.ComponentModel;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Windows.Data;

namespace Lantedor.Platform.Windows.Controls;

public class EntityTypeDataItem : NotifyPropertyObject, IComparable<EntityTypeDataItem>
{
	private string m_name;

	private System.Windows.Media.ImageSource m_icon;

	public EntityTypeData EntityType { get; }

	public EntityTypeDataItem(EntityTypeData entityType)
	{
		EntityType = entityType;
	}

	public void Update(IDatastoreProxy proxy)
	{
		Icon = EntityTypeDataExtensions.GetSmallImageSource(EntityType, proxy);
		Name = EntityTypeDataExtensions.GetName(EntityType, proxy);
	}

	static EntityTypeDataItem()
	{
		ResourceHelper.TryMergeResourceDictionary(System.Windows.Application.Current, typeof(EntityTypeDataItem).Assembly, "EntityItem/EntityTypeDataItemTemplate.xaml");
	}

	public System.Windows.Media.ImageSource Icon
	{
		get
		{
			return m_icon;
		}
		set
		{
			SetValue(ref m_icon, value, "Icon");
		}
	}

	public string Name
	{
		get
		{
			return m_name;
		}
		set
		{
			SetValue(ref m_name, value, "Name");
		}
	}

	/// <summary>
	/// Same reference gives 0 and a null other gives 1; otherwise names are compared ordinally, so
	/// case matters and a null name sorts before any non-null name.
	/// </summary>
	public int CompareTo(EntityTypeDataItem other)
	{
		if (this == other)
		{
			return 0;
		}
		if (other == null)
		{
			return 1;
		}
		return string.Compare(m_name, other.m_name, StringComparison.Ordinal);
	}
}
