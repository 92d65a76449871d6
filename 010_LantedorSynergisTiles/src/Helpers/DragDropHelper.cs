/*
 * Packs tile content into a WPF DataObject for dragging and unpacks it on drop into a single tile
 * content group. BuildDataObject writes several formats: the content itself, its serialized text,
 * the active page and the drag source. ExtractContent, ExtractSourceLayout and ExtractDragSource
 * each read one of these back. ExtractContent finds its format through GetDraggableFormat, which
 * asks TypeStore to resolve each format name to a type. Anything that is not already a content
 * group goes to the workspace's ITileContentBuilderService, including a single dropped shell file.
 * IsValidDragSource stops a control from accepting a drag that started inside itself.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Communications.Data;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Workspace.Pages;
using Lantedor.Workspace;
using Lantedor.Windows.Controls;

namespace Lantedor.Synergis.Tiles.Helpers
{
    public static class DragDropHelper
    {


        /// <summary>
        /// BuildDataObject stores the drag source under this format name and ExtractDragSource
        /// reads it back. TypeStore maps the name to no type, so GetDraggableFormat never picks it
        /// as content.
        /// </summary>
        internal const string DragSourceFormat = "DragSource";

        /// <summary>
        /// Builds the data that will be dragged.
        /// </summary>
        /// <param name="workspace">The workspace hosting the tiles plugin.</param>
        /// <param name="content">The content being dragged.</param>
        /// <returns>A .Net data object containing the info on what is being dragged.</returns>
        public static DataObject BuildDataObject(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ITileContentGroup content, DependencyObject dragSource)
        {
            DataObject result = new DataObject();

            // Stays empty when there is no workspace or no serialization service, and the text
            // formats below then carry an empty string.
            string xmlData = string.Empty;
            if (workspace != null)
            {
                ISerializationDragDropService service = workspace.Services.Get<ISerializationDragDropService>();
                if (service != null)
                {
                    xmlData = service.Serialize(content);
                }

                // The page goes in under the ITileLayout type's format name. ExtractSourceLayout
                // only gets a layout back if the page also implements ITileLayoutHost.
                IPage page = workspace.ActiveMonitor.ActivePage;
                if (page != null)
                {
                    result.SetData(typeof(ITileLayout), page);
                }
            }

            // By default the content object goes in under a format named after its runtime type.
            // With /xmldrag on the command line (matched case-insensitively), the serialized
            // string is stored in its place.
            if (!Environment.CommandLine.ToLower().Contains("/xmldrag")) result.SetData(content);
            else result.SetData(xmlData);
            // The same serialized text is also offered as plain, Unicode and OEM text for targets
            // that read only text formats.
            result.SetText(xmlData, TextDataFormat.Text);
            result.SetText(xmlData, TextDataFormat.UnicodeText);
            result.SetData(DataFormats.OemText, xmlData);
            result.SetData(DragSourceFormat, dragSource);
            return result;
        }
        /// <summary>
        /// Extracts the managed drag source object from the given data object.
        /// </summary>
        /// <param name="data">The data object from which to extract the drag source.</param>
        /// <returns>The DependencyObject that is the source of the drag operation; null on error.</returns>
        public static DependencyObject ExtractDragSource(IDataObject data)
        {
            DependencyObject result = null;
            if (data != null)
            {
                try
                {
                    // A COMException while reading the format is swallowed and leaves the result
                    // null.
                    result = data.GetData(DragSourceFormat) as DependencyObject;
                }
                catch (System.Runtime.InteropServices.COMException) { }
            }
            return result;
        }
        /// <summary>
        /// Extracts the content being dragged.
        /// </summary>
        /// <param name="workspace">The workspace hosting the tiles plugin.</param>
        /// <param name="data">The data being dragged.</param>
        /// <returns>The content being dragged.</returns>
        public static ITileContentGroup ExtractContent(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IDataObject data)
        {
            if (workspace == null || data == null) return null;

            ITileContentGroup content = null;

            try
            {
                // Content is tried in up to three stages, stopping at the first that yields a
                // result. First comes the format GetDraggableFormat accepts, then a shell file
                // drop, then the builder service given the whole DataObject.
                string format = GetDraggableFormat(data);
                if (!string.IsNullOrEmpty(format))
                {
                    object rawData = data.GetData(format);

                    // A content group stored by BuildDataObject is used as is. Any other value
                    // found under an accepted format, such as a Guid or string, goes to the
                    // builder service, and the result stays null when no service is registered.
                    content = rawData as ITileContentGroup;
                    if (content == null)
                    {
                        ITileContentBuilderService service = workspace.Services.Get<ITileContentBuilderService>();
                        if (service != null)
                        {
                            content = service.Build(rawData);
                        }
                    }
                }

                //We might have explorer files dragged
                if (content == null)
                {
                    // Only DataObject instances reach the file-drop and fallback stages. Any other
                    // IDataObject ends with whatever the first stage produced.
                    DataObject dobj = data as DataObject;
                    if (dobj != null)
                    {
                        if (dobj.ContainsFileDropList())
                        {
                            StringCollection fileList = null; fileList = dobj.GetFileDropList();
                            // Exactly one file is accepted. Two files or an empty list return null
                            // at once, without giving the whole object to the builder.
                            if (fileList.Count == 1)
                            {
                                ShellDraggedFile file = new ShellDraggedFile(fileList[0]);
                                ITileContentBuilderService service = workspace.Services.Get<ITileContentBuilderService>();
                                if (service != null)
                                {
                                    content = service.Build(file);
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            ITileContentBuilderService service = workspace.Services.Get<ITileContentBuilderService>();
                            if (service != null)
                            {
                                content = service.Build(dobj);
                            }
                        }
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException) { }

            // The result is checked even after a successful build. Multi-content holding more than
            // one item, or any layout content, gives null; a multi-content with three contents,
            // for example, returns null.
            if (content is IMultiTileContent)
            {
                IMultiTileContent multiLayoutContent = content as IMultiTileContent;
                if (multiLayoutContent.Contents.Count > 1 || multiLayoutContent is ITileLayoutContent)
                    return null;
            }
            return content;
        }

        /// <summary>
        /// Extracts the source layout from the the provided drag data object.
        /// </summary>
        /// <param name="data">The data object from which to extract the layout.</param>
        /// <returns>The source layout of the drag operation; may be null.</returns>
        public static ITileLayout ExtractSourceLayout(IDataObject data)
        {
            ITileLayout result = null;
            if (data != null)
            {
                try
                {
                    // Reads back the page stored by BuildDataObject. Both a failed cast to
                    // ITileLayoutHost and a COMException leave the result null.
                    ITileLayoutHost pageHost = data.GetData(typeof(ITileLayout)) as ITileLayoutHost;
                    if (pageHost != null)
                    {
                        result = pageHost.DisplayedLayout;
                    }
                }
                catch (System.Runtime.InteropServices.COMException) { }
            }
            return result;
        }

        /// <summary>
        /// Gets the format to use for extraction in the executed dragged data.
        /// </summary>
        /// <param name="data">The data to inspect.</param>
        /// <returns>The string format.</returns>
        public static string GetDraggableFormat(IDataObject data)
        {
            // Unlike the other helpers here, a null argument throws instead of returning null.
            if (data == null) throw new ArgumentNullException("data");
            var formats = data.GetFormats();
            foreach (string strFormat in formats)
            {
                try
                {
                    // Names resolve through the TypeStore cache, and any name held there with a
                    // null type is skipped. The first format whose type passes the
                    // IsImplementationOf check against ITileContentGroup, or is exactly Guid or
                    // string, wins.
                    Type format = TypeStore.Instance.Get(strFormat);
                    if (format == null) continue;
                    if (format.IsImplementationOf(typeof(ITileContentGroup)))
                        return strFormat;

                    if (format == typeof(Guid))
                        return strFormat;

                    if(format == typeof(string))
                        return strFormat;
                }
                catch (Exception e)
                {
                    // An exception for one format is shown in a message box, and the loop then
                    // moves on to the next format.
                    EmoMessageBox.ShowException(e);
                }
            }
            return null;
        }

        /// <summary>
        /// Walks parents up from the drag source until GetParent yields null. It returns false if
        /// ctl is the source itself or one of its ancestors, and a null source always counts as
        /// valid. Dropping a tile back onto the panel that holds it gives false.
        /// </summary>
        public static bool IsValidDragSource(DependencyObject ctl, DependencyObject dragSource)
        {
            DependencyObject source = dragSource as DependencyObject;
            if (source != null)
            {
                for (DependencyObject visualTree = source; visualTree != null; visualTree = VisualTreeHelper.GetParent(visualTree))
                {
                    if (visualTree == ctl)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
