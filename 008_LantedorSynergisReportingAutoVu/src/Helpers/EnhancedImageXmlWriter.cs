using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Lantedor.Platform.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.RDL;

namespace Lantedor.Synergis.Reporting.AutoVu.Helpers
{
    /// <summary>
    /// Class that generates the RDL content for the enhanced image report
    /// </summary>
    internal class EnhancedImageXmlWriter
    {
        /// <summary>
        /// The name of the column of the source that represents how many identical item should
        /// be treated together in the same list row
        /// </summary>
        internal static readonly string s_compositeRowCountFieldName = "CompositeGroupedRowsCountInGroup" +
                                                                       Guid.NewGuid().ToString("N");

        /// <summary>
        /// The max width of a text column
        /// </summary>
        internal static readonly double s_maxTextColumnWidth = 455;

        /// <summary>
        /// The minimal width of a text column
        /// </summary>
        internal static readonly double s_minTextColumnWidth = 0;

        /// <summary>
        /// Name of the column that will bear the list of string
        /// </summary>
        private static readonly string s_imageListColumnName = "imageList" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Name of the column that will bear the index of the row in the data table
        /// </summary>
        private static readonly string s_rowIndexColumnName = "rowidx" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// List that contains header name and value on the top lof each list/ column displayed
        /// </summary>
        private readonly IList<KeyValuePair<string, string>> m_dataHeaders;

        /// <summary>
        /// Represent the source that contains the image data df
        /// </summary>
        private readonly RdlSource m_mainDataSource;

        /// <summary>
        /// The list of data source
        /// </summary>
        private readonly RdlSourceList m_sources;

        /// <summary>
        /// The resource that represents a skeleton with only an X under it
        /// </summary>
        private byte[] NoImageByteArray { get; } = RdlHelper.GetNoImageData();

        /// <summary>
        /// The rendering options for this report
        /// </summary>
        private ReportRenderingOptions m_renderingOptions;

        /// <summary>
        /// The xml writer use to output the xml client
        /// </summary>
        private XmlWriter m_xmlWriter;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnhancedImageXmlWriter" /> class.
        /// </summary>
        public EnhancedImageXmlWriter(RdlSourceList sources,
            RdlSource mainDataSource,
            IList<KeyValuePair<string, string>> dataHeaders)
        {
            m_sources = sources;
            m_mainDataSource = mainDataSource;
            m_dataHeaders = dataHeaders;
        }

        /// <summary>
        /// Writes a text box in a table
        /// It is common to system header and value both
        /// </summary>
        /// <param name="textToPut">The text to put</param>
        /// <param name="isHeader">Indicates that the text is header and thus style to be applied</param>
        /// <param name="tableName">Name of the table</param>
        /// <param name="columnWidth">Width of the column</param>
        /// <param name="height">Height of the line</param>
        /// <param name="horizontalOffset">Horizontal offset</param>
        /// <param name="verticalOffset">Vertical Offset</param>
        public void WriteTableTextBox(string textToPut,
            bool isHeader,
            string tableName,
            double columnWidth,
            double height,
            double horizontalOffset,
            double verticalOffset)
        {
            m_xmlWriter.WriteStartElement("Textbox");
            m_xmlWriter.WriteAttributeString("Name", $"{tableName}{"Field"}{Guid.NewGuid():N}");
            m_xmlWriter.WriteElementString("CanGrow", "false");
            m_xmlWriter.WriteElementString("Width", $"{columnWidth.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Left", $"{horizontalOffset.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Height", $"{height.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Top", $"{verticalOffset.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Value", textToPut);
            m_xmlWriter.WriteStartElement("Style");
            m_xmlWriter.WriteElementString("TextAlign", "Center");
            m_xmlWriter.WriteElementString("VerticalAlign", "Middle");
            if (isHeader)
            {
                m_xmlWriter.WriteElementString("TextDecoration", "Underline");
                m_xmlWriter.WriteElementString("FontWeight", "Bold");
                m_xmlWriter.WriteElementString("FontSize",
                    $"{EnhancedImageRdlGenerator.HeaderFont.SizeInPoints}{"pt"}");
            }
            else
            {
                m_xmlWriter.WriteElementString("FontSize",
                    $"{EnhancedImageRdlGenerator.DefaultFont.SizeInPoints}{"pt"}");
                m_xmlWriter.WriteStartElement("BorderStyle");
                m_xmlWriter.WriteElementString("Default", "Solid");
                m_xmlWriter.WriteEndElement();
            }
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Generate the client RDL content
        /// </summary>
        internal string CreateReportDefinition(ReportRenderingOptions renderingBag)
        {
            Lantedor.Guard.ArgumentNotNull(renderingBag, nameof(renderingBag));
            ValidateRenderingOptions(renderingBag);
            m_renderingOptions = renderingBag;
            using (var output = new StringWriter())
            using (m_xmlWriter = new XmlTextWriter(output) { Formatting = Formatting.Indented })
            {
                GenerateReportInformation();

                m_xmlWriter.WriteStartElement("DataSources");
                foreach (var source in m_sources)
                {
                    GenerateDataSource(source);
                }
                m_xmlWriter.WriteEndElement();

                m_xmlWriter.WriteStartElement("DataSets");
                foreach (var source in m_sources)
                {
                    GenerateDataSet(source);
                }
                m_xmlWriter.WriteEndElement();

                var topDisplayedImageFieldNames = m_renderingOptions.UserDisplayOptions.Keys.ToList();

                var mainRdlImageFields = m_mainDataSource.Fields
                    .Where(f => topDisplayedImageFieldNames.Contains(f.Name))
                    .ToList();
                var mainRdlTableFields = m_mainDataSource.Fields
                    .Except(mainRdlImageFields)
                    .ToList();
                var imageDictionary = new Dictionary<string, ImageInformation>();

                if (!m_renderingOptions.UseListRdlControl)
                {
                    m_xmlWriter.WriteStartElement("EmbeddedImages");

                    m_xmlWriter.WriteStartElement("EmbeddedImage");
                    m_xmlWriter.WriteAttributeString("Name", "NoImageEmbedded");
                    m_xmlWriter.WriteElementString("MIMEType",
                        $"{RdlHelper.RdlImageType[EnhancedImageRdlGenerator.s_defaultImageType]}");
                    m_xmlWriter.WriteElementString("ImageData", Convert.ToBase64String(NoImageByteArray));
                    m_xmlWriter.WriteEndElement();

                    m_mainDataSource.Data.Columns.Add(s_rowIndexColumnName, typeof(int));
                    m_mainDataSource.Data.Columns.Add(s_imageListColumnName, typeof(List<string>));
                    GenerateEmbeddedImage(imageDictionary);

                    m_xmlWriter.WriteEndElement();
                }

                m_xmlWriter.WriteStartElement("Body");
                m_xmlWriter.WriteElementString("Height", $"{m_renderingOptions.AvailableHeight.ToString(CultureInfo.InvariantCulture)}in");
                m_xmlWriter.WriteStartElement("ReportItems");

                if (m_renderingOptions.UseListRdlControl)
                {
                    GenerateMainSourceAsList(mainRdlImageFields, mainRdlTableFields);
                }
                else
                {
                    double currentHeigthTracker = .5;
                    if (m_dataHeaders != null)
                    {
                        AddHeaders(ref currentHeigthTracker);
                    }
                    GenerateExplicitImageAndTables(mainRdlImageFields, mainRdlTableFields, imageDictionary, ref currentHeigthTracker);
                }

                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();

                if (m_renderingOptions.UseListRdlControl
                    && m_dataHeaders != null)
                {
                    GenerateFooter();
                }

                m_xmlWriter.WriteEndElement();
                m_xmlWriter.Flush();
                return output.ToString();
            }
        }

        /// <summary>
        /// Write header with the value into a report definition
        /// </summary>
        /// <param name="heightTracker">Current reference to the height tracker</param>
        private void AddHeaders(ref double heightTracker)
        {
            foreach (var header in m_dataHeaders)
            {
                AppendTextbox(header.Key, header.Value, heightTracker);
                heightTracker += 0.2;
            }
        }

        /// <summary>
        /// Append a textbox holding a header and its value
        /// </summary>
        /// <param name="header">Textbox header</param>
        /// <param name="value">Value</param>
        /// <param name="height">Top offset in inches</param>
        private void AppendTextbox(string header, string value, double height)
        {
            if (!string.IsNullOrEmpty(value))
            {
                //To be sure that the resulting inch mark number stays in english (format indecipherable otherwise)
                string heightUnits = $"{height.ToString(CultureInfo.InvariantCulture)}in";
                m_xmlWriter.WriteStartElement("Textbox");
                m_xmlWriter.WriteAttributeString("Name", $"textbox{Guid.NewGuid():N}");

                //Set up content
                m_xmlWriter.WriteElementString("Value",
                    string.IsNullOrEmpty(header) ? $"{value}" : $"{header} : {value}");
                m_xmlWriter.WriteElementString("CanGrow", "true");
                m_xmlWriter.WriteElementString("Top", heightUnits);
                m_xmlWriter.WriteElementString("Left", ".5in");
                m_xmlWriter.WriteElementString("Height", ".5in");

                //Set up style
                m_xmlWriter.WriteStartElement("Style");
                m_xmlWriter.WriteElementString("FontFamily", EnhancedImageRdlGenerator.s_defaultFontFamily);
                m_xmlWriter.WriteEndElement();

                m_xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Generate bound table that will display the textual information about each report item
        /// </summary>
        /// <param name="mainRdlTableFields">The list of textual field</param>
        /// <param name="startVerticalOffset">Top offset in relation to the container of that table</param>
        /// <param name="tableName">Name of the table</param>
        /// <param name="itemCounter">
        /// The index of the item in the group; 0 references this data source directly
        /// </param>
        /// <returns>The height of the fake table in inch representation</returns>
        private double CreateDetailFakeTable(IList<RdlField> mainRdlTableFields,
            double startVerticalOffset,
            string tableName,
            int itemCounter)
        {
            //Horizontal offset for table value
            double horizontalOffset = m_renderingOptions.DocumentMargins.Left / 100f;
            double verticalOffset = startVerticalOffset;

            //Create all the textbox header of the table item
            double tableHeaderCellsHeight = .25;
            double tableContentCellsHeight = ClampExtension.Clamp(m_renderingOptions.RowHeights
                    .DefaultIfEmpty(new KeyValuePair<int, double>(0, 150))
                    .Max(x => x.Value),
                0,
                0.5);

            if (itemCounter == 0)
            {
                foreach (var fieldToRev in mainRdlTableFields)
                {
                    //Gee the width if possible,
                    double colWidth;
                    m_renderingOptions.ColumnWidths.TryGetValue(fieldToRev, out colWidth);
                    colWidth = ClampExtension.Clamp(colWidth,
                        s_minTextColumnWidth / 100,
                        s_maxTextColumnWidth / 100);
                    WriteTableTextBox(fieldToRev.Title,
                        true,
                        tableName,
                        colWidth,
                        tableHeaderCellsHeight,
                        horizontalOffset,
                        verticalOffset);
                    horizontalOffset += colWidth;
                }
            }
            horizontalOffset = m_renderingOptions.DocumentMargins.Left / 100f;
            verticalOffset += tableHeaderCellsHeight;
            //Create all the value text box for each textual field
            foreach (var field in mainRdlTableFields)
            {
                //Gee the width if possible,
                double colWidth;
                m_renderingOptions.ColumnWidths.TryGetValue(field, out colWidth);
                colWidth = ClampExtension.Clamp(colWidth, s_minTextColumnWidth / 100, s_maxTextColumnWidth / 100);
                string fieldName = field.Name;
                //If we are in a list, we do not reference the main source but the source of the item that we are loooking at
                if (itemCounter > 0)
                {
                    fieldName += $"_Item{itemCounter}";
                }
                var value = $"=Fields!{fieldName}.Value";
                WriteTableTextBox(value,
                    false,
                    tableName,
                    colWidth,
                    tableContentCellsHeight,
                    horizontalOffset,
                    verticalOffset);
                horizontalOffset += colWidth;
            }
            return verticalOffset + tableContentCellsHeight - startVerticalOffset;
        }

        /// <summary>
        /// Create the images side by side on the same line for the same item of the list
        /// </summary>
        /// <param name="mainRdlImageFields">The list of image</param>
        /// <param name="verticalInchOffset">Top offset in inch in relation to the container elements</param>
        /// <param name="itemCounter">The index of the element of the list</param>
        /// <param name="availableHeight">Height available for the totality of the container</param>
        private void CreateImagesSideBySide(IList<RdlField> mainRdlImageFields,
            double verticalInchOffset,
            int itemCounter,
            double availableHeight)
        {
            //Start adding all the headers (the number of images will always be small, per row so we don't split the header vertically
            var headerSize = EnhancedImageRdlGenerator.MeasureStringSize(mainRdlImageFields.First().Title,
                EnhancedImageRdlGenerator.HeaderFont);
            double headerHeightInInch = ClampExtension.Clamp(headerSize.Height / (double)m_renderingOptions.PixelPerInch, 0,
                0.25);
            double heightAfterHeaderInch = availableHeight - headerHeightInInch;

            //In case the available height is already exhausted by header titles, throw in a minimal offset and carry on
            if (availableHeight - headerHeightInInch <= 0)
            {
                headerHeightInInch = availableHeight * .05;
                heightAfterHeaderInch = availableHeight - headerHeightInInch;
            }

            double imageActualHeightInInch = heightAfterHeaderInch * .95;
            double offsetBetweenHeaderAndImagesInInches = heightAfterHeaderInch * .03;

            double eachImagePossibleWidth = m_renderingOptions.AvailableWidth / mainRdlImageFields.Count;

            int horizontalOffet = 0;
            foreach (var mainRdlField in mainRdlImageFields)
            {
                //Calculate position
                double horizontalOffsetInInch =
                    (m_renderingOptions.DocumentMargins.Left / 100f) + (horizontalOffet * eachImagePossibleWidth);

                //Get the name of the element
                string elementName = mainRdlField.Name;
                if (itemCounter > 0)
                {
                    elementName += $"_Item{itemCounter}";
                }

                WriteTableTextBox(mainRdlField.Title,
                    true,
                    "ImageHeaderTable",
                    eachImagePossibleWidth,
                    headerHeightInInch,
                    horizontalOffsetInInch,
                    verticalInchOffset);

                //Set up the value textbox
                var imageValueExpression = $"=Fields!{elementName}.Value";

                //In case where there is no image, we display a text instead
                WriteConditionalFieldTextBoxForField(elementName,
                    "No Image",
                    eachImagePossibleWidth,
                    headerHeightInInch,
                    horizontalOffsetInInch,
                    verticalInchOffset + headerHeightInInch);

                var strategyForImage = m_renderingOptions.UserDisplayOptions[mainRdlField.Name];

                //Set up the image
                m_xmlWriter.WriteStartElement("Image");
                m_xmlWriter.WriteAttributeString("Name", $"{elementName}{Guid.NewGuid():N}");
                m_xmlWriter.WriteElementString("Value", imageValueExpression);
                m_xmlWriter.WriteElementString("MIMEType",
                    $"{RdlHelper.RdlImageType[EnhancedImageRdlGenerator.s_defaultImageType]}");
                m_xmlWriter.WriteElementString("Source", "Database");
                m_xmlWriter.WriteElementString("Sizing",
                    $"{RdlHelper.RdlImageSizing[strategyForImage.ReportDefinitionLanguageImageSizing]}");
                m_xmlWriter.WriteElementString("Height", $"{imageActualHeightInInch.ToString(CultureInfo.InvariantCulture)}in");
                m_xmlWriter.WriteElementString("Left", $"{horizontalOffsetInInch.ToString(CultureInfo.InvariantCulture)}in");
                m_xmlWriter.WriteElementString("Top",
                    $"{(verticalInchOffset + headerHeightInInch + offsetBetweenHeaderAndImagesInInches).ToString(CultureInfo.InvariantCulture)}in");
                m_xmlWriter.WriteElementString("Width", $"{eachImagePossibleWidth.ToString(CultureInfo.InvariantCulture)}in");
                m_xmlWriter.WriteStartElement("Style");
                m_xmlWriter.WriteElementString("TextAlign", "Center");
                m_xmlWriter.WriteElementString("VerticalAlign", "Middle");
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
                //Go to the next image position
                horizontalOffet++;
            }
        }

        /// <summary>
        /// Create columns for the data table
        /// </summary>
        /// <param name="mainDataSource">The source for all columns</param>
        /// <param name="numberOfRowPerPage">The number of item per row in the list</param>
        private void CreateItemColumns(RdlSource mainDataSource, int numberOfRowPerPage)
        {
            foreach (var elementRdlColumn in mainDataSource.Fields)
            {
                for (int i = 1; i < numberOfRowPerPage; i++)
                {
                    string newRdlColumn = elementRdlColumn.Name + $"_Item{i}";
                    Type typeItem = mainDataSource.Data.Columns[elementRdlColumn.Name].DataType;

                    mainDataSource.Data.Columns.Add(newRdlColumn, typeItem);

                    m_xmlWriter.WriteStartElement("Field");
                    m_xmlWriter.WriteAttributeString("Name", newRdlColumn);
                    m_xmlWriter.WriteElementString("DataField", newRdlColumn);
                    m_xmlWriter.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Divide the data table from the main candidate source in multiple grouped elements
        /// </summary>
        /// <param name="mainDataSource">The source to divide</param>
        /// <param name="numberOfRowPerPage">The number of item per row</param>
        private void DivideDataTableInGroups(RdlSource mainDataSource, int numberOfRowPerPage)
        {
            int numberOfFullGroup = mainDataSource.Data.Rows.Count / numberOfRowPerPage;
            int numberOfGroupToKeep = mainDataSource.Data.Rows.Count % numberOfRowPerPage;

            var rowsToIgnore = new List<int>((numberOfFullGroup + 1) * (numberOfRowPerPage - 1));

            for (int i = 0; i < numberOfFullGroup; i++)
            {
                var startingIndex = i * numberOfRowPerPage;
                var keptRow = mainDataSource.Data.Rows[startingIndex];

                int firstColumnOffset = 1;

                for (var j = startingIndex + 1; j < startingIndex + numberOfRowPerPage; j++)
                {
                    var rowToMergeWith = mainDataSource.Data.Rows[j];

                    foreach (var elementRdlColumn in mainDataSource.Fields)
                    {
                        string newRdlColumn = elementRdlColumn.Name + $"_Item{firstColumnOffset}";

                        keptRow[newRdlColumn] = rowToMergeWith[elementRdlColumn.Name];
                    }

                    rowsToIgnore.Add(j);

                    firstColumnOffset++;
                }

                //We keep track of how many identical element this row represents
                keptRow[s_compositeRowCountFieldName] = numberOfRowPerPage;
            }

            if (numberOfGroupToKeep > 0)
            {
                var startingIndex = numberOfFullGroup * numberOfRowPerPage;
                var keptRow = mainDataSource.Data.Rows[startingIndex];
                for (var j = startingIndex + 1; j < startingIndex + numberOfGroupToKeep; j++)
                {
                    var rowToMergeWith = mainDataSource.Data.Rows[j];

                    foreach (var elementRdlColumn in mainDataSource.Fields)
                    {
                        string newRdlColumn = elementRdlColumn.Name + $"_Item{j - startingIndex}";

                        keptRow[newRdlColumn] = rowToMergeWith[elementRdlColumn.Name];
                    }

                    rowsToIgnore.Add(j);
                }

                //We keep track of how many identical element this row represents
                keptRow[s_compositeRowCountFieldName] = numberOfGroupToKeep;
            }

            foreach (var index in rowsToIgnore.OrderByDescending(i => i))
            {
                mainDataSource.Data.Rows.RemoveAt(index);
            }
        }

        /// <summary>
        /// Append the data sets that will be bound to the datasource
        /// </summary>
        private void GenerateDataSet(RdlSource source)
        {
            m_xmlWriter.WriteStartElement("DataSet");
            m_xmlWriter.WriteAttributeString("Name", source.Data.TableName);
            m_xmlWriter.WriteStartElement("Query");
            m_xmlWriter.WriteElementString("DataSourceName", source.Id.ToString());
            m_xmlWriter.WriteElementString("CommandType", "Text");
            m_xmlWriter.WriteElementString("CommandText", string.Empty);
            m_xmlWriter.WriteElementString("Timeout", "30");
            m_xmlWriter.WriteEndElement();

            m_xmlWriter.WriteStartElement("Fields");
            foreach (var field in source.Fields)
            {
                if (source.Data.Columns.Contains(field.Name))
                {
                    m_xmlWriter.WriteStartElement("Field");
                    m_xmlWriter.WriteAttributeString("Name", field.Name);
                    m_xmlWriter.WriteElementString("DataField", field.Name);
                    m_xmlWriter.WriteEndElement();
                }
            }

            //If we render a text, we need to create column dynamically based on the group nature of this text
            if (source == m_mainDataSource)
            {
                CreateItemColumns(source, m_renderingOptions.NumberOfRowPerPage);
                source.Data.Columns.Add(s_compositeRowCountFieldName, typeof(int));
                m_xmlWriter.WriteStartElement("Field");
                m_xmlWriter.WriteAttributeString("Name", s_compositeRowCountFieldName);
                m_xmlWriter.WriteElementString("DataField", s_compositeRowCountFieldName);
                m_xmlWriter.WriteEndElement();
            }
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Full the xml with the data source
        /// </summary>
        private void GenerateDataSource(RdlSource source)
        {
            m_xmlWriter.WriteStartElement("DataSource");
            m_xmlWriter.WriteAttributeString("Name", source.Id.ToString());
            m_xmlWriter.WriteStartElement("ConnectionProperties");
            m_xmlWriter.WriteElementString("DataProvider", "SQL");
            m_xmlWriter.WriteElementString("ConnectString", string.Empty);
            m_xmlWriter.WriteElementString("IntegratedSecurity", "true");
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Generate embedded image in the current xml writer based on the image dictionary
        /// that has been passed in argument
        /// </summary>
        /// <param name="imageDictionary">The dictionary containing the informations about each images</param>
        private void GenerateEmbeddedImage(IDictionary<string, ImageInformation> imageDictionary)
        {
            if (imageDictionary == null)
            {
                imageDictionary = new Dictionary<string, ImageInformation>(m_mainDataSource.Data.Rows.Count);
            }

            var usersDisplayOptions = m_renderingOptions.UserDisplayOptions;

            int i = 0;
            foreach (DataRow row in m_mainDataSource.Data.Rows)
            {
                row[s_rowIndexColumnName] = i;

                var resultingImageList = new List<string>(4);
                foreach (var pair in usersDisplayOptions)
                {
                    var image = row[pair.Key] as byte[];
                    string keyOfImage = $"{m_mainDataSource.Data.TableName}_{i}_{pair.Key}";

                    var imageInformation = new ImageInformation(image);

                    imageDictionary[keyOfImage] = imageInformation;
                    resultingImageList.Add(keyOfImage);

                    if (imageInformation.IsValid)
                    {
                        m_xmlWriter.WriteStartElement("EmbeddedImage");
                        m_xmlWriter.WriteAttributeString("Name", keyOfImage);
                        m_xmlWriter.WriteElementString("MIMEType",
                            $"{RdlHelper.RdlImageType[EnhancedImageRdlGenerator.s_defaultImageType]}");
                        m_xmlWriter.WriteElementString("ImageData", Convert.ToBase64String(image));
                        m_xmlWriter.WriteEndElement();
                    }
                }

                row[s_imageListColumnName] = resultingImageList;
                i++;
            }
        }

        /// <summary>
        /// Create the images and table records in rectangles with their own offset (non fancy rendering)
        /// </summary>
        /// <param name="mainRdlImageFields">List of image</param>
        /// <param name="mainRdlTableFields">List of texts</param>
        /// <param name="imageDictionary">The dictionary of embedded image</param>
        /// <param name="currentHeigthTracker">Start origin of the first element</param>
        private void GenerateExplicitImageAndTables(IList<RdlField> mainRdlImageFields,
            IList<RdlField> mainRdlTableFields,
            IDictionary<string, ImageInformation> imageDictionary,
            ref double currentHeigthTracker)
        {
            int i = 0;
            var tableName = m_mainDataSource.Data.TableName;
            foreach (DataRow row in m_mainDataSource.Data.Rows)
            {
                WriteExplicitImagesForRowIndex(mainRdlImageFields,
                    imageDictionary,
                    currentHeigthTracker,
                    row,
                    i,
                    tableName);

                //Tick after image table
                currentHeigthTracker += m_renderingOptions.ImageContainerHeight;

                //Look at the table
                WriteExplicitTableForRowIndex(mainRdlTableFields,
                    ref currentHeigthTracker,
                    tableName,
                    i,
                    row);

                i++;
            }
        }

        /// <summary>
        /// Create the footer with the header values
        /// </summary>
        private void GenerateFooter()
        {
            double footerWidth = m_renderingOptions.AvailableWidth;
            double footerHeight = m_renderingOptions.DocumentMargins.Bottom / 100f - 0.25;

            if (footerHeight < 0)
            {
                return;
            }

            double lineHeightOfFooter = footerHeight / m_dataHeaders.Count();

            var stringLenght = new List<Tuple<double, double>>(m_dataHeaders.Count);

            m_xmlWriter.WriteStartElement("PageFooter");
            m_xmlWriter.WriteElementString("PrintOnFirstPage", "1");
            m_xmlWriter.WriteElementString("PrintOnLastPage", "1");
            m_xmlWriter.WriteElementString("Height", $"{footerHeight.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteStartElement("ReportItems");

            m_xmlWriter.WriteStartElement("Rectangle");
            m_xmlWriter.WriteAttributeString("Name", $"{"RectangleFooter"}{Guid.NewGuid():N}");
            m_xmlWriter.WriteElementString("Width", $"{footerWidth.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Height", $"{footerHeight.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteStartElement("ReportItems");

            foreach (var header in m_dataHeaders)
            {
                var lenghtOfText = EnhancedImageRdlGenerator.MeasureStringSize($"{header.Key}: {header.Value}",
                    EnhancedImageRdlGenerator.HeaderFont);
                var tupleRepresentation =
                    new Tuple<double, double>(lenghtOfText.Width / m_renderingOptions.PixelPerInch,
                        lenghtOfText.Height / m_renderingOptions.PixelPerInch);
                stringLenght.Add(tupleRepresentation);
            }

            //If some texts does not fit in the available size, prepare to display two rectangle
            int numberOfHeader = m_dataHeaders.Count;
            bool wordWrap = stringLenght.Sum(tuple => tuple.Item2) > footerHeight;
            double offsetHorizontal = m_renderingOptions.DocumentMargins.Left / 100f;

            //In case when there are more than two element and word wrap is required
            // We want to preserve the order
            if (numberOfHeader > 2 & wordWrap)
            {
                var firstHalf = m_dataHeaders.Take(numberOfHeader / 2).ToList();
                var secondHalf = m_dataHeaders.Except(firstHalf).ToList();
                var newWidth = footerWidth / 2;

                for (int i = 0; i < firstHalf.Count; i++)
                {
                    var firstHalfItem = firstHalf[i];
                    string itemValue = $"{firstHalfItem.Key}: {firstHalfItem.Value}";
                    WriteFooterTextBox(itemValue, newWidth, lineHeightOfFooter, offsetHorizontal, i * lineHeightOfFooter);
                }

                for (int i = 0; i < secondHalf.Count; i++)
                {
                    var elementOfSecondHalf = secondHalf[i];
                    string itemValue = $"{elementOfSecondHalf.Key}: {elementOfSecondHalf.Value}";
                    WriteFooterTextBox(itemValue,
                        newWidth,
                        lineHeightOfFooter,
                        offsetHorizontal + newWidth,
                        i * lineHeightOfFooter);
                }
            }
            else
            {
                for (int i = 0; i < m_dataHeaders.Count; i++)
                {
                    var dataHeader = m_dataHeaders[i];
                    string stringDataHeader = $"{dataHeader.Key}: {dataHeader.Value}";
                    WriteFooterTextBox(stringDataHeader, footerWidth, lineHeightOfFooter, offsetHorizontal,
                        i * lineHeightOfFooter);
                }
            }

            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();

            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Generate the list source of the main data source
        /// </summary>
        private void GenerateMainSourceAsList(IList<RdlField> mainRdlImageFields,
            IList<RdlField> mainRdlTableFields)
        {
            double availableHeightForAnElementOfTheList = m_renderingOptions.AvailableHeight /
                                                          m_renderingOptions.NumberOfRowPerPage;
            DivideDataTableInGroups(m_mainDataSource, m_renderingOptions.NumberOfRowPerPage);

            m_xmlWriter.WriteStartElement("List");
            m_xmlWriter.WriteAttributeString("Name", "MainList");
            m_xmlWriter.WriteElementString("DataSetName", m_mainDataSource.Data.TableName);
            m_xmlWriter.WriteElementString("Width", $"{m_renderingOptions.AvailableWidth.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("KeepTogether", "1");

            m_xmlWriter.WriteStartElement("ReportItems");

            //Create a container rectangle to hold the translation information
            m_xmlWriter.WriteStartElement("Rectangle");
            m_xmlWriter.WriteAttributeString("Name", $"{"RectangleContainerForImageAndTable"}");
            m_xmlWriter.WriteElementString("Width", $"{m_renderingOptions.AvailableWidth.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Height", $"{availableHeightForAnElementOfTheList.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteStartElement("ReportItems");

            double currentHeigthTracker = m_renderingOptions.DocumentMargins.Top / 100f;
            //Loop through each element of the same row
            for (int j = 0; j < m_renderingOptions.NumberOfRowPerPage; j++)
            {
                m_xmlWriter.WriteStartElement("Rectangle");
                m_xmlWriter.WriteAttributeString("Name", $"RectangleContainerForImageAndTable_R{j}");
                m_xmlWriter.WriteElementString("Width", $"{m_renderingOptions.AvailableWidth.ToString(CultureInfo.InvariantCulture)}in");
                m_xmlWriter.WriteElementString("Height", $"{availableHeightForAnElementOfTheList.ToString(CultureInfo.InvariantCulture)}in");
                m_xmlWriter.WriteStartElement("Visibility");
                m_xmlWriter.WriteElementString("Hidden", $"={j} >= Fields!{s_compositeRowCountFieldName}.Value");
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteStartElement("ReportItems");

                //Write the description table for this item of the list
                double reservedHeightByFakeTable = CreateDetailFakeTable(mainRdlTableFields, currentHeigthTracker,
                    m_mainDataSource.Data.TableName, j);

                currentHeigthTracker += reservedHeightByFakeTable;

                double availableHeightForImagesInInch = availableHeightForAnElementOfTheList -
                    reservedHeightByFakeTable;
                //Create all the image boxes
                CreateImagesSideBySide(mainRdlImageFields, currentHeigthTracker, j, availableHeightForImagesInInch);

                //Release occupied height
                currentHeigthTracker += availableHeightForImagesInInch;

                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteEndElement();
            }

            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();

            m_xmlWriter.WriteEndElement();

            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Generate the general information about this report descriptor
        /// </summary>
        private void GenerateReportInformation()
        {
            m_xmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            m_xmlWriter.WriteStartElement("Report");
            m_xmlWriter.WriteAttributeString("xmlns",
                "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");
            //Appends the sheet size
            m_xmlWriter.WriteElementString("Width",
                string.Format(NumberFormatInfo.InvariantInfo, "{0}in", m_renderingOptions.SheetSize.Width / 100f));
            m_xmlWriter.WriteElementString("PageHeight",
                string.Format(NumberFormatInfo.InvariantInfo, "{0}in", m_renderingOptions.SheetSize.Height / 100f));
            m_xmlWriter.WriteElementString("PageWidth",
                string.Format(NumberFormatInfo.InvariantInfo, "{0}in", m_renderingOptions.SheetSize.Width / 100f));
            //Write the language of the report
            m_xmlWriter.WriteElementString("Language", CultureInfo.CurrentCulture.IetfLanguageTag);
            //Add the page margin
            m_xmlWriter.WriteStartElement("PageHeader");
            m_xmlWriter.WriteElementString("Height",
                string.Format(NumberFormatInfo.InvariantInfo, "{0}in",
                    m_renderingOptions.DocumentMargins.Top / 100f));
            m_xmlWriter.WriteElementString("PrintOnLastPage", "1");
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Validate the rendering option for this report
        /// </summary>
        /// <param name="renderingOptions">The options to validate</param>
        private void ValidateRenderingOptions(ReportRenderingOptions renderingOptions)
        {
            if (renderingOptions == null)
            {
                throw new ArgumentNullException(nameof(renderingOptions));
            }

            if (renderingOptions.NumberOfRowPerPage < 1)
            {
                throw new Exception("The number of rows per page cannot be inferior to 1");
            }

            if (renderingOptions.AvailableWidth < 0)
            {
                throw new Exception("There is not enough space to draw the content");
            }

            if (EnhancedImageRdlGenerator.SafestMinimalMargins != null)
            {
                if (renderingOptions.DocumentMargins.Top < EnhancedImageRdlGenerator.SafestMinimalMargins.Top)
                {
                    throw new Exception(string.Format("Top margin does not respect minimal margins requirements of {0} inch",
                        EnhancedImageRdlGenerator.SafestMinimalMargins.Top / 100f));
                }

                if (renderingOptions.DocumentMargins.Bottom < EnhancedImageRdlGenerator.SafestMinimalMargins.Bottom)
                {
                    throw new Exception(string.Format("Bottom margin does not respect minimal margins requirements of {0} inch",
                        EnhancedImageRdlGenerator.SafestMinimalMargins.Bottom / 100f));
                }

                if (renderingOptions.DocumentMargins.Left < EnhancedImageRdlGenerator.SafestMinimalMargins.Left)
                {
                    throw new Exception(string.Format("Left margin does not respect minimal margins requirements of {0} inch",
                        EnhancedImageRdlGenerator.SafestMinimalMargins.Left / 100f));
                }

                if (renderingOptions.DocumentMargins.Right < EnhancedImageRdlGenerator.SafestMinimalMargins.Right)
                {
                    throw new Exception(string.Format("Right margin does not respect minimal margins requirements of {0} inch",
                        EnhancedImageRdlGenerator.SafestMinimalMargins.Right / 100f));
                }
            }
        }

        /// <summary>
        /// Write a condition textbox
        /// that will be visible if the value of the field is NULL or NOTHING
        /// </summary>
        /// <param name="fieldName">The name of the field to check</param>
        /// <param name="textIfEmpty">The text to display instead</param>
        /// <param name="width">The width of the text box</param>
        /// <param name="textHeight">The height of the textbox</param>
        /// <param name="horizontalOffset">The horizontal offset</param>
        /// <param name="verticalOffset">The vertical offset of the text box</param>
        private void WriteConditionalFieldTextBoxForField(string fieldName,
            string textIfEmpty,
            double width,
            double textHeight,
            double horizontalOffset,
            double verticalOffset)
        {
            m_xmlWriter.WriteStartElement("Textbox");
            m_xmlWriter.WriteAttributeString("Name",
                $"{fieldName}{"NoDataWarning"}{Guid.NewGuid():N}");
            m_xmlWriter.WriteElementString("CanGrow", 0.ToString());
            m_xmlWriter.WriteElementString("Width", $"{width.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Left", $"{horizontalOffset.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Height", $"{textHeight.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Top", $"{verticalOffset.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Value", textIfEmpty);
            m_xmlWriter.WriteStartElement("Visibility");
            m_xmlWriter.WriteElementString("Hidden",
                $"=Not IsNothing(Fields!{fieldName}.Value)");
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteStartElement("Style");
            m_xmlWriter.WriteElementString("TextAlign", "Center");
            m_xmlWriter.WriteElementString("VerticalAlign", "Middle");
            m_xmlWriter.WriteElementString("FontStyle", "Italic");
            m_xmlWriter.WriteElementString("FontSize",
                $"{EnhancedImageRdlGenerator.HeaderFont.SizeInPoints}{"pt"}");
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write a cell of a row of a table in explicit rdl form
        /// </summary>
        /// <param name="field">The field of this row cell</param>
        /// <param name="tableName">The name of the table</param>
        /// <param name="idx">The row index</param>
        /// <param name="row">The row used as a source</param>
        private void WriteExplicitDetailsRowTableCell(RdlField field,
            string tableName,
            int idx,
            DataRow row)
        {
            bool isImageType = m_renderingOptions.UserDisplayOptions.ContainsKey(field.Name);
            m_xmlWriter.WriteStartElement("TableCell");
            m_xmlWriter.WriteStartElement("ReportItems");

            if (!isImageType)
            {
                m_xmlWriter.WriteStartElement("Textbox");
                m_xmlWriter.WriteAttributeString("Name", $"{field.Name}{tableName}{idx}");
                m_xmlWriter.WriteElementString("CanGrow", "true");
                if (m_renderingOptions.HideDuplicates)
                {
                    m_xmlWriter.WriteElementString("HideDuplicates", tableName);
                }
            }
            else
            {
                ReportDefinitionLanguageImageSizing imageSizing =
                    m_renderingOptions.UserDisplayOptions[field.Name].ReportDefinitionLanguageImageSizing;

                m_xmlWriter.WriteStartElement("Image");
                m_xmlWriter.WriteAttributeString("Name", $"{field.Name}{tableName}{idx}");
                m_xmlWriter.WriteElementString("MIMEType",
                    $"{RdlHelper.RdlImageType[EnhancedImageRdlGenerator.s_defaultImageType]}");
                m_xmlWriter.WriteElementString("Source", "Database");
                m_xmlWriter.WriteElementString("Sizing", Enum.GetName(typeof(ReportDefinitionLanguageImageSizing), imageSizing));
            }

            m_xmlWriter.WriteStartElement("Style");
            if (m_renderingOptions.DisplayGrid)
            {
                m_xmlWriter.WriteStartElement("BorderStyle");
                m_xmlWriter.WriteElementString("Default", "Solid");
                m_xmlWriter.WriteEndElement();
                m_xmlWriter.WriteElementString("FontFamily", EnhancedImageRdlGenerator.s_defaultFontFamily);
            }
            m_xmlWriter.WriteElementString("TextAlign", "Center");
            m_xmlWriter.WriteElementString("VerticalAlign", "Middle");
            m_xmlWriter.WriteEndElement();
            //Because we want to get the true column name associated without the use of LINQ
            int elementIndex = m_mainDataSource.Data.Columns.IndexOf(field.Name);
            var valueOfField = row.ItemArray[elementIndex].ToString();
            m_xmlWriter.WriteElementString("Value", valueOfField);

            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write a header row of a table in explicit rdl form
        /// </summary>
        /// <param name="field">The field of this row cell</param>
        /// <param name="tableName">The name of the table</param>
        /// <param name="idx">The row index</param>
        private void WriteExplicitHeaderRowTableCell(RdlField field,
            string tableName,
            int idx)
        {
            m_xmlWriter.WriteStartElement("TableCell");
            m_xmlWriter.WriteStartElement("ReportItems");
            m_xmlWriter.WriteStartElement("Textbox");
            m_xmlWriter.WriteAttributeString("Name", $"Header{field.Name}{tableName}{idx}");
            m_xmlWriter.WriteStartElement("Style");
            m_xmlWriter.WriteElementString("FontFamily", EnhancedImageRdlGenerator.s_defaultFontFamily);
            m_xmlWriter.WriteElementString("TextDecoration", "Underline");
            m_xmlWriter.WriteElementString("TextAlign", "Center");
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteElementString("Top", 0.ToString(CultureInfo.InvariantCulture) + "in");
            m_xmlWriter.WriteElementString("Left", "0.1in");
            m_xmlWriter.WriteElementString("Height", ".5in");
            double cellWidth;

            var result = m_renderingOptions.ColumnWidths.TryGetValue(field, out cellWidth);
            if (result && cellWidth < s_maxTextColumnWidth && cellWidth > s_minTextColumnWidth)
            {
                string widthString = cellWidth.ToString(CultureInfo.InvariantCulture);
                m_xmlWriter.WriteElementString("Width", $"{widthString}in");
            }
            else
            {
                m_xmlWriter.WriteElementString("Width", "1.5in");
            }
            m_xmlWriter.WriteElementString("CanGrow", "true");
            m_xmlWriter.WriteElementString("Value", field.Title);
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write images explicitly for a row index to the rdl
        /// </summary>
        /// <param name="mainRdlImageFields">The main list of Image fields</param>
        /// <param name="imageDictionary">Image dictionary containing the information about each image</param>
        /// <param name="currentHeigthTracker">The height offset for the images</param>
        /// <param name="row">The data from the source row</param>
        /// <param name="idx">The current index of the row, 0 based indexed</param>
        /// <param name="tableName">The name of the main table</param>
        private void WriteExplicitImagesForRowIndex(IList<RdlField> mainRdlImageFields,
            IDictionary<string, ImageInformation> imageDictionary,
            double currentHeigthTracker,
            DataRow row,
            int idx,
            string tableName)
        {
            int offset = 0;

            //Write the images
            var imagesFieldNames = row[s_imageListColumnName] as List<string>;

            if (imagesFieldNames == null)
            {
                return;
            }

            var numberOfValidImages = imagesFieldNames.Count(i => imageDictionary[i].IsValid);

            //Adapt the size that we have for image
            double childWidth = m_renderingOptions.AvailableWidth / numberOfValidImages;
            foreach (var field in mainRdlImageFields)
            {
                var imageFieldName = $"{m_mainDataSource.Data.TableName}_{idx}_{field.Name}";

                //In case where the image field has been actually embedded in the dataset
                if (imagesFieldNames.Contains(imageFieldName) && imageDictionary[imageFieldName].IsValid)
                {
                    var strategyForImage = m_renderingOptions.UserDisplayOptions[field.Name];

                    m_xmlWriter.WriteStartElement("Image");
                    m_xmlWriter.WriteAttributeString("Name", $"{field.Name}{tableName}{idx}");
                    m_xmlWriter.WriteElementString("Value", imageFieldName);
                    m_xmlWriter.WriteElementString("MIMEType",
                        $"{RdlHelper.RdlImageType[EnhancedImageRdlGenerator.s_defaultImageType]}");
                    m_xmlWriter.WriteElementString("Source", "Embedded");
                    m_xmlWriter.WriteElementString("Sizing",
                        $"{RdlHelper.RdlImageSizing[strategyForImage.ReportDefinitionLanguageImageSizing]}");
                    m_xmlWriter.WriteElementString("Height", $"{m_renderingOptions.ImageContainerHeight.ToString(CultureInfo.InvariantCulture)}in");
                    m_xmlWriter.WriteElementString("Left",
                        $"{((m_renderingOptions.DocumentMargins.Left / 100f) + (offset * childWidth)).ToString(CultureInfo.InvariantCulture)}in");
                    m_xmlWriter.WriteElementString("Top", $"{currentHeigthTracker.ToString(CultureInfo.InvariantCulture)}in");
                    m_xmlWriter.WriteElementString("Width", $"{childWidth.ToString(CultureInfo.InvariantCulture)}in");
                    m_xmlWriter.WriteStartElement("Style");
                    m_xmlWriter.WriteElementString("TextAlign", "Center");
                    m_xmlWriter.WriteElementString("VerticalAlign", "Middle");
                    m_xmlWriter.WriteEndElement();
                    m_xmlWriter.WriteEndElement();
                    offset++;
                }
            }
        }

        /// <summary>
        /// Write the table for a row index
        /// </summary>
        /// <param name="mainRdlTableFields">The list of fields for the table</param>
        /// <param name="currentHeigthTracker">The height offset for this table</param>
        /// <param name="tableName">The name of the table</param>
        /// <param name="idx">The index of the current row from the source, 0 based</param>
        /// <param name="row">The data from the row of the source</param>
        private void WriteExplicitTableForRowIndex(IList<RdlField> mainRdlTableFields,
            ref double currentHeigthTracker,
            string tableName,
            int idx,
            DataRow row)
        {
            //Header
            m_xmlWriter.WriteStartElement("Table");
            m_xmlWriter.WriteAttributeString("Name", $"Table{tableName}{idx}");
            string currentHeight =
                $"{currentHeigthTracker.ToString(CultureInfo.InvariantCulture)}in";
            currentHeigthTracker += 0.5;
            m_xmlWriter.WriteElementString("Top", currentHeight);
            m_xmlWriter.WriteElementString("Left", ".5in");
            m_xmlWriter.WriteElementString("Height", ".5in");
            m_xmlWriter.WriteElementString("Width",
                string.Format(CultureInfo.InvariantCulture, "{0}in", m_renderingOptions.AvailableWidth));
            m_xmlWriter.WriteElementString("KeepTogether", "1");
            m_xmlWriter.WriteStartElement("TableColumns");
            foreach (var field in mainRdlTableFields)
            {
                m_xmlWriter.WriteStartElement("TableColumn");
                double cellWidth;
                if (m_renderingOptions.ColumnWidths.TryGetValue(field, out cellWidth)
                    && cellWidth < s_maxTextColumnWidth && cellWidth > s_minTextColumnWidth)
                {
                    string widthString = cellWidth.ToString(CultureInfo.InvariantCulture);
                    m_xmlWriter.WriteElementString("Width", $"{widthString}in");
                }
                else
                {
                    m_xmlWriter.WriteElementString("Width", "1.5in");
                }

                m_xmlWriter.WriteEndElement();
            }
            m_xmlWriter.WriteEndElement();

            //HEADER
            m_xmlWriter.WriteStartElement("Header");
            m_xmlWriter.WriteStartElement("TableRows");
            m_xmlWriter.WriteStartElement("TableRow");
            m_xmlWriter.WriteElementString("Height", ".3in");
            currentHeigthTracker += 0.3;
            m_xmlWriter.WriteStartElement("TableCells");

            foreach (var field in mainRdlTableFields)
            {
                WriteExplicitHeaderRowTableCell(field, tableName, idx);
            }

            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
            //END HEADER
            m_xmlWriter.WriteEndElement();
            //Details

            var heigthInPx = m_renderingOptions.RowHeights
                .DefaultIfEmpty(new KeyValuePair<int, double>(0, 150))
                .Max(x => x.Value) / 100;

            m_xmlWriter.WriteStartElement("Details");
            m_xmlWriter.WriteStartElement("TableRows");
            m_xmlWriter.WriteStartElement("TableRow");
            m_xmlWriter.WriteElementString("Height", $"{heigthInPx.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteStartElement("TableCells");

            foreach (var field in mainRdlTableFields)
            {
                WriteExplicitDetailsRowTableCell(field, tableName, idx, row);
            }

            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();

            //End details
            m_xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write a footer text box
        /// It is common to system header and value both
        /// </summary>
        /// <param name="textToPut">The text to put</param>
        /// <param name="columnWidth">Width of the column</param>
        /// <param name="height">Height of the line</param>
        /// <param name="horizontalOffset">Horizontal offset</param>
        /// <param name="verticalOffset">Vertical Offset</param>
        private void WriteFooterTextBox(string textToPut,
            double columnWidth,
            double height,
            double horizontalOffset,
            double verticalOffset)
        {
            m_xmlWriter.WriteStartElement("Textbox");
            m_xmlWriter.WriteAttributeString("Name", $"{"Footer"}{Guid.NewGuid():N}");
            m_xmlWriter.WriteElementString("CanGrow", "false");
            m_xmlWriter.WriteElementString("Width", $"{columnWidth.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Left", $"{horizontalOffset.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Height", $"{height.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Top", $"{verticalOffset.ToString(CultureInfo.InvariantCulture)}in");
            m_xmlWriter.WriteElementString("Value", textToPut);
            m_xmlWriter.WriteStartElement("Style");
            m_xmlWriter.WriteElementString("TextAlign", "Left");
            m_xmlWriter.WriteElementString("VerticalAlign", "Middle");
            m_xmlWriter.WriteElementString("TextDecoration", "Underline");
            m_xmlWriter.WriteElementString("FontWeight", "Bold");
            m_xmlWriter.WriteElementString("FontSize",
                $"{EnhancedImageRdlGenerator.HeaderFont.SizeInPoints}pt");
            m_xmlWriter.WriteEndElement();
            m_xmlWriter.WriteEndElement();
        }
    }
}
