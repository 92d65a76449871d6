using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// A column of a report or of search results: its data name and type, its title, and how its values are shown and
    /// printed.
    /// </summary>
    public class Field : IField, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class whose title is its name.
        /// </summary>
        public Field(string name, Type type, bool isDisplayable)
        {
            Name = name;
            Title = name;
            Type = type;
            PrintedType = type;
            IsDisplayable = isDisplayable;
            IsVisible = isDisplayable;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class whose title is a string resource.
        /// </summary>
        public Field(string name, Type type, bool isDisplayable, int titleResourceId)
            : this(name, type, isDisplayable)
        {
            Title = TLanguage.GetString(titleResourceId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class shown through a data template.
        /// </summary>
        public Field(string name, Type type, bool isDisplayable, int titleResourceId, DataTemplate dataTemplate)
            : this(name, type, isDisplayable, titleResourceId)
        {
            DataTemplate = dataTemplate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class whose title is given.
        /// </summary>
        public Field(string name, Type type, bool isDisplayable, string title)
            : this(name, type, isDisplayable)
        {
            Title = title;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class shown through the data template of the application's
        /// resources with this key.
        /// </summary>
        public Field(string name, Type type, bool isDisplayable, int titleResourceId, string dataTemplateKey)
            : this(name, type, isDisplayable, titleResourceId)
        {
            DataTemplate = System.Windows.Application.Current?.TryFindResource(dataTemplateKey) as DataTemplate;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the data column.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the title shown to the user.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets the type of the values.
        /// </summary>
        public Type Type { get; protected set; }

        /// <summary>
        /// Gets or sets the type of the printed values.
        /// </summary>
        public Type PrintedType { get; set; }

        /// <summary>
        /// Gets whether the field can be shown.
        /// </summary>
        public bool IsDisplayable { get; protected set; }

        /// <summary>
        /// Gets or sets whether the field is shown.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the width of the field's column (NaN: sized to its content).
        /// </summary>
        public double Width { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets whether the values are images.
        /// </summary>
        public bool IsImage { get; set; }

        /// <summary>
        /// Gets or sets the template of the field's cells.
        /// </summary>
        public DataTemplate DataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the converter of the values shown.
        /// </summary>
        public IValueConverter DisplayValueConverter { get; set; }

        /// <summary>
        /// Gets or sets the converter of the values printed or exported.
        /// </summary>
        public IValueConverter PrintValueConverter { get; set; }

        /// <summary>
        /// Gets or sets the width the column starts with.
        /// </summary>
        public double InitialWidth { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets whether the rows can be sorted on the field.
        /// </summary>
        public bool IsSortable { get; set; } = true;

        /// <summary>
        /// Gets or sets who may see the field.
        /// </summary>
        public FieldSecurity Security { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns whether the user logged on through the proxy may see the field: any field without security, a
        /// private one once logged on, one of report management security as an administrator.
        /// </summary>
        public bool VerifyPrivileges(IDatastoreProxy proxy)
        {
            switch (Security)
            {
                case FieldSecurity.None:
                    return true;
                case FieldSecurity.Private:
                    return proxy != null && proxy.IsLoggedOn;
                default:
                    return proxy != null && proxy.IsLoggedOn && proxy.IsAdministrator;
            }
        }

        /// <summary>
        /// Returns a copy of the field.
        /// </summary>
        public virtual object Clone()
        {
            var field = new Field(Name, Type, IsDisplayable);
            field.CloneCore(this);
            return field;
        }

        /// <summary>
        /// Copies the settings of <paramref name="source"/> into this field.
        /// </summary>
        protected virtual void CloneCore(Field source)
        {
            Name = source.Name;
            Title = source.Title;
            Type = source.Type;
            PrintedType = source.PrintedType;
            IsDisplayable = source.IsDisplayable;
            IsVisible = source.IsVisible;
            IsImage = source.IsImage;
            Width = source.Width;
            DataTemplate = source.DataTemplate;
            DisplayValueConverter = source.DisplayValueConverter;
            PrintValueConverter = source.PrintValueConverter;
            InitialWidth = source.InitialWidth;
            IsSortable = source.IsSortable;
            Security = source.Security;
        }

        /// <summary>
        /// Turns a text into a name a data column can carry: letters, digits and underscores, not starting with a digit.
        /// </summary>
        public static string ConvertToCLSCompliant(string name)
        {
            var result = new StringBuilder();
            foreach (char c in name ?? string.Empty)
            {
                result.Append(char.IsLetterOrDigit(c) && c < 128 ? c : '_');
            }
            if (result.Length == 0 || char.IsDigit(result[0]))
            {
                result.Insert(0, '_');
            }
            return result.ToString();
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
