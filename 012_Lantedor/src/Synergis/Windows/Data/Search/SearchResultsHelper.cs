/*
 * Prepares search result grids. It makes sure a DataTable has a given column, takes a snapshot of
 * a table's columns, and turns a custom field into a CustomFieldField whose cell template and
 * converters depend on the field's value type. BuildCustomFieldField picks a template builder by
 * type. Boolean fields get a single-binding image, entity-guid fields get a horizontal icon and
 * name panel, image fields get a size-capped image, and all other types get a default converter.
 * The multi-binding templates pass each converter three values in a fixed order: the target
 * element, the data context, and the context's Row.ItemArray. Nothing is shared between calls;
 * every template and converter is created anew.
 */
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Synergis.Windows.Data.Search
{
    /// <summary>
    /// Helper class for ISR
    /// </summary>
    public static class SearchResultsHelper
    {
        /// <summary>
        /// Inserts a column in the table if it doesn't already exist.
        /// </summary>
        /// <param name="dt">The data table.</param>
        /// <param name="fieldName">The column name.</param>
        /// <param name="type">The column type.</param>
        /// <returns>The existing column or the new one that was inserted.</returns>
        public static DataColumn InsertColumn(DataTable dt, string fieldName, Type type)
        {
            DataColumn column;
            // When the name is already present, the existing column is returned as it is, so the
            // type argument is ignored and no type check is made.
            if (dt.Columns.Contains(fieldName))
            {
                column = dt.Columns[fieldName];
            }
            else
            {
                column = dt.Columns.Add(fieldName, type);
            }
            return column;
        }

        /// <summary>
        /// Copies the columns into a separate list, so callers can iterate the result while adding
        /// columns to the table, for example through InsertColumn, without enumerating the live
        /// collection.
        /// </summary>
        public static IEnumerable<DataColumn> GetColumnsEnumerator(DataTable dt)
        {
            List<DataColumn> dataColumns = new List<DataColumn>();
            foreach (DataColumn column in dt.Columns)
            {
                dataColumns.Add(column);
            }
            return dataColumns;
        }

        /// <summary>
        /// Builds a custom field field.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        /// <param name="customField">The custom field.</param>
        /// <param name="fieldName">The field name.</param>
        /// <returns>The built custom field field.</returns>
        public static CustomFieldField BuildCustomFieldField(IWorkspace workspace, ICustomField customField, string fieldName)
        {
            // Both checks are needed because the entity and image converters below are initialized
            // with the workspace. fieldName is not checked and is passed to those converters
            // unchanged.
            if (workspace == null)
                throw new ArgumentNullException(nameof(workspace));

            if (customField == null)
                throw new ArgumentNullException(nameof(customField));

            var result = new CustomFieldField(customField, true);

            // Only Bool, EntityGuid and Image get special templates. Every other value type falls
            // through to the default converter.
            switch (customField.ValueType)
            {
                case CustomFieldType.Bool:
                    {
                        // Sets the cell template and the print converter. No DisplayValueConverter
                        // is assigned in this branch.
                        ApplyBooleanDataTemplate(result);
                        break;
                    }

                case CustomFieldType.EntityGuid:
                    {
                        // Two separate converters are created for the same field, one producing
                        // the icon and one producing the name. Each must be initialized with the
                        // workspace before the template uses it.
                        var imageConverter = new CustomFieldEntityConverter(fieldName, CustomFieldEntityConverter.ConversionType.Image);
                        imageConverter.Initialize(workspace);
                        var nameConverter = new CustomFieldEntityConverter(fieldName, CustomFieldEntityConverter.ConversionType.Name);
                        nameConverter.Initialize(workspace);
                        var entityTemplate = BuildEntityDataTemplateWithMultiValue(imageConverter, nameConverter);
                        result.DataTemplate = entityTemplate;
                        // Printing shows the entity's name, so the name converter is reused here
                        // rather than the image converter.
                        result.PrintValueConverter = nameConverter;
                        break;
                    }

                case CustomFieldType.Image:
                    {
                        result.IsImage = true;
                        // One converter instance handles display, printing and the template
                        // binding, so all three show the same conversion.
                        var imageCustomConverter = new CustomFieldImageConverter(workspace, fieldName);
                        result.DisplayValueConverter = imageCustomConverter;
                        result.PrintValueConverter = imageCustomConverter;
                        // Caps the rendered image at 60 by 60; smaller images are not scaled up by
                        // these limits.
                        var imageTemplate = BuildImageDataTemplateWithMultiBinding(imageCustomConverter, maxHeight: 60, maxWidth: 60);
                        result.DataTemplate = imageTemplate;
                        break;
                    }

                default:
                    {
                        // The same instance serves both display and print.
                        CustomFieldDefaultConverter converter = new CustomFieldDefaultConverter();
                        result.DisplayValueConverter = converter;
                        result.PrintValueConverter = converter;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Builds a horizontal panel: a 16 by 16 icon with a margin of 4 on every side, followed by
        /// a text block 16 high and vertically centered. Both multi-bindings supply the same three
        /// values in the same order, so each converter can read its inputs by position.
        /// </summary>
        public static DataTemplate BuildEntityDataTemplateWithMultiValue(IMultiValueConverter imageConverter, IMultiValueConverter nameConverter)
        {
            DataTemplate cellTemplate = new DataTemplate();

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            //Create the image
            var newFactory1 = new FrameworkElementFactory(typeof(Image));
            newFactory1.SetValue(Image.HeightProperty, 16.0);
            newFactory1.SetValue(Image.WidthProperty, 16.0);
            newFactory1.SetValue(Image.MarginProperty, new Thickness(4));
            MultiBinding imageBinding = new MultiBinding { Converter = imageConverter };
            Binding binding1 = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
            Binding binding2 = new Binding { Path = new PropertyPath("Row.ItemArray") };
            imageBinding.Bindings.Add(binding1);
            // A Binding with no path or source binds to the element's DataContext itself, which is
            // the second value the converter receives.
            imageBinding.Bindings.Add(new Binding());
            imageBinding.Bindings.Add(binding2);
            newFactory1.SetBinding(Image.SourceProperty, imageBinding);
            panel.AppendChild(newFactory1);

            //Create the text
            var textTemplate = new FrameworkElementFactory(typeof(TextBlock));
            // The text block is built the same way as the image above, except that its converter
            // output goes to TextBlock.Text.
            MultiBinding multiBinding = new MultiBinding { Converter = nameConverter };
            Binding textBinding1 = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
            Binding textBinding2 = new Binding { Path = new PropertyPath("Row.ItemArray") };
            multiBinding.Bindings.Add(textBinding1);
            multiBinding.Bindings.Add(new Binding());
            multiBinding.Bindings.Add(textBinding2);
            textTemplate.SetBinding(TextBlock.TextProperty, multiBinding);
            textTemplate.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            textTemplate.SetValue(TextBlock.HeightProperty, 16.0);
            panel.AppendChild(textTemplate);

            cellTemplate.VisualTree = panel;
            return cellTemplate;
        }

        /// <summary>
        /// Uses the same three-value layout as the entity template. A size limit is set only when
        /// its argument is non-null, so passing null leaves that dimension unconstrained.
        /// </summary>
        private static DataTemplate BuildImageDataTemplateWithMultiBinding(IMultiValueConverter fieldConverter, double? maxHeight, double? maxWidth)
        {
            DataTemplate cellTemplate = new DataTemplate();

            //Create the image
            var newFactory = new FrameworkElementFactory(typeof(Image));
            MultiBinding imageBinding = new MultiBinding { Converter = fieldConverter };
            Binding imageBinding1 = new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
            Binding imageBinding2 = new Binding { Path = new PropertyPath("Row.ItemArray") };
            imageBinding.Bindings.Add(imageBinding1);
            imageBinding.Bindings.Add(new Binding());
            imageBinding.Bindings.Add(imageBinding2);

            newFactory.SetBinding(Image.SourceProperty, imageBinding);

            if (maxHeight != null)
            {
                newFactory.SetValue(Image.MaxHeightProperty, maxHeight.Value);
            }
            if (maxWidth != null)
            {
                newFactory.SetValue(Image.MaxWidthProperty, maxWidth.Value);
            }

            cellTemplate.VisualTree = newFactory;
            return cellTemplate;
        }

        /// <summary>
        /// The converters are keyed by field.Name, not by the fieldName argument that
        /// BuildCustomFieldField received.
        /// </summary>
        private static void ApplyBooleanDataTemplate(Field field)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));

            field.PrintValueConverter = new BooleanToTextConverter(field.Name);
            var converter = new BooleanToImageConverter(field.Name);
            // 16 is passed for both limits, so boolean icons render at no more than 16 by 16.
            var template = BuildImageDataTemplate(converter, 16, 16);
            field.DataTemplate = template;
        }

        /// <summary>
        /// Unlike the multi-binding builder, this one binds the image source to the data context
        /// through a single value converter.
        /// </summary>
        private static DataTemplate BuildImageDataTemplate(IValueConverter fieldConverter, double? maxHeight, double? maxWidth)
        {
            DataTemplate cellTemplate = new DataTemplate();

            //Create the image
            var newFactory = new FrameworkElementFactory(typeof(Image));
            Binding imageBinding = new Binding();
            imageBinding.Converter = fieldConverter;
            newFactory.SetBinding(Image.SourceProperty, imageBinding);

            if (maxHeight != null)
            {
                newFactory.SetValue(Image.MaxHeightProperty, maxHeight.Value);
            }
            if (maxWidth != null)
            {
                newFactory.SetValue(Image.MaxWidthProperty, maxWidth.Value);
            }

            cellTemplate.VisualTree = newFactory;
            return cellTemplate;
        }
    }
}
