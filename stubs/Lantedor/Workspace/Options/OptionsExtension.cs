// Stand-in for the workspace host's options extension base (the host framework is not here): a group of options,
// each a public read-write property, found by its name. The options a persistence attribute marks are saved as XML in
// the folder of that persistence (see OptionsCollection.GetPersistenceAttributeFolder), one file per extension. A change
// made through the indexer calls the callbacks registered for that option.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;
using Lantedor.Windows.Data.Options;

namespace Lantedor.Workspace.Options
{
    public abstract class OptionsExtension : IOptionsExtension
    {
        static readonly Type[] s_folderPersistences = { typeof(LocalPersistenceAttribute), typeof(MachinePersistenceAttribute) };

        readonly Dictionary<string, PropertyChangedCallback> m_callbacks = new Dictionary<string, PropertyChangedCallback>(StringComparer.OrdinalIgnoreCase);
        bool m_isImporting;

        public virtual string Name => InternalName;

        /// <summary>
        /// The name of the extension in saved and exported options.
        /// </summary>
        public virtual string InternalName => GetType().Name;

        public object this[string key]
        {
            get { return FindOption(key)?.GetValue(this, null); }
            set
            {
                PropertyInfo property = FindOption(key) ?? throw new ArgumentException("No option " + key + " in " + InternalName, nameof(key));
                object oldValue = property.GetValue(this, null);
                property.SetValue(this, value, null);
                if (m_callbacks.TryGetValue(key, out PropertyChangedCallback callback) && callback != null && !Equals(oldValue, value))
                {
                    callback(null, default(DependencyPropertyChangedEventArgs));
                }
            }
        }

        public void RegisterPropertyChangedCallback(string name, PropertyChangedCallback callback)
        {
            m_callbacks.TryGetValue(name, out PropertyChangedCallback callbacks);
            m_callbacks[name] = callbacks + callback;
        }

        public void UnregisterPropertyChangedCallback(string name, PropertyChangedCallback callback)
        {
            if (m_callbacks.TryGetValue(name, out PropertyChangedCallback callbacks))
            {
                m_callbacks[name] = callbacks - callback;
            }
        }

        public System.Windows.DependencyProperty GetDependencyProperty(string name)
        {
            return System.ComponentModel.DependencyPropertyDescriptor.FromName(name, GetType(), GetType())?.DependencyProperty;
        }

        public virtual void BeginImport()
        {
            m_isImporting = true;
        }

        public virtual void EndImport()
        {
            m_isImporting = false;
        }

        /// <summary>
        /// Saves the options now, in the folder of each persistence.
        /// </summary>
        public void ForceSaveOptions()
        {
            foreach (Type persistence in s_folderPersistences)
            {
                string folder = OptionsCollection.GetPersistenceAttributeFolder(persistence);
                XmlSerializer serializer = CreateSerializer(persistence, out bool isEmpty);
                if (isEmpty || string.IsNullOrEmpty(folder))
                {
                    continue;
                }
                Directory.CreateDirectory(folder);
                using (var writer = new StreamWriter(Path.Combine(folder, InternalName + ".xml")))
                {
                    serializer.Serialize(writer, this);
                }
            }
        }

        /// <summary>
        /// Reads the options saved in the folder of each persistence.
        /// </summary>
        public void LoadOptions()
        {
            foreach (Type persistence in s_folderPersistences)
            {
                string folder = OptionsCollection.GetPersistenceAttributeFolder(persistence);
                string path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, InternalName + ".xml");
                XmlSerializer serializer = CreateSerializer(persistence, out bool isEmpty);
                if (isEmpty || path == null || !File.Exists(path))
                {
                    continue;
                }
                object saved;
                using (var reader = new StreamReader(path))
                {
                    saved = serializer.Deserialize(reader);
                }
                foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanWrite && PersistenceHelper.IsPersisted(property, new[] { persistence }))
                    {
                        property.SetValue(this, property.GetValue(saved, null), null);
                    }
                }
            }
        }

        XmlSerializer CreateSerializer(Type persistence, out bool isEmpty)
        {
            return new XmlSerializer(GetType(), PersistenceHelper.CreateOverridesAttribute(GetType(), new List<Type> { persistence }, out isEmpty));
        }

        PropertyInfo FindOption(string key)
        {
            PropertyInfo property = GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property != null && property.CanWrite && property.GetIndexParameters().Length == 0 ? property : null;
        }
    }
}
