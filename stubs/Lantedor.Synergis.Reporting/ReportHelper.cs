// Stand-in for the reporting framework (the framework assembly is not here): helpers of the reports: fields shown as
// flags, as entity names or as metadata, images from their bytes, and the columns of a result table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Reporting
{
    public static class ReportHelper
    {
        /// <summary>
        /// A field of flags, shown and printed as text.
        /// </summary>
        public static Field BuildBooleanField(string fieldName, bool isDisplayable, int titleResourceId)
        {
            var field = new Field(fieldName, typeof(bool), isDisplayable, titleResourceId);
            field.DisplayValueConverter = field.PrintValueConverter = new BooleanToTextConverter(fieldName);
            return field;
        }

        /// <summary>
        /// The template that shows the name of the entity whose id is in the column <paramref name="guidFieldName"/>.
        /// </summary>
        public static DataTemplate BuildEntityDataTemplate(IWorkspace workspace, string guidFieldName)
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("[" + guidFieldName + "]") { Converter = new EntityNameConverter(workspace) });
            return new DataTemplate { VisualTree = text };
        }

        /// <summary>
        /// The field of a metadata of the LPR settings that a custom field holds.
        /// </summary>
        public static IField BuildMetadataField(IWorkspace workspace, ICustomField customField, Metadata metadata)
        {
            var field = new MetadataField(metadata);
            if (!string.IsNullOrEmpty(customField?.FieldName))
            {
                field.Title = customField.FieldName;
            }
            return field;
        }

        /// <summary>
        /// The image (an image source) of image file bytes, or null when they are no image.
        /// </summary>
        public static object ExtractImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        public static DataColumn InsertColumn(DataTable dataTable, string columnName, Type type)
        {
            return Lantedor.Synergis.Windows.Data.Report.ReportMergingMethods.InsertColumn(dataTable, columnName, type);
        }

        /// <summary>
        /// The columns of a table as they are now (columns added while going through them are left out).
        /// </summary>
        public static IEnumerable<DataColumn> GetColumnsEnumerator(DataTable dataTable)
        {
            return dataTable.Columns.Cast<DataColumn>().ToList();
        }

        sealed class EntityNameConverter : IValueConverter
        {
            readonly IWorkspace m_workspace;

            public EntityNameConverter(IWorkspace workspace)
            {
                m_workspace = workspace;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is Guid guid ? m_workspace?.Proxy?.EntityManager.GetEntity<IBOEntity>(guid)?.Name ?? string.Empty : string.Empty;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
