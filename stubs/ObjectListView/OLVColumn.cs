// Stand-in for the ObjectListView library (not available here): a column that shows the member AspectName names of each row's object.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }

        /// <summary>
        /// Gives the image (an index or a key of the list's SmallImageList) of a row's object.
        /// </summary>
        public Func<object, object> ImageGetter { get; set; }

        internal string GetText(object rowObject)
        {
            if (string.IsNullOrEmpty(AspectName) || rowObject == null)
            {
                return string.Empty;
            }
            Type type = rowObject.GetType();
            PropertyInfo property = type.GetProperty(AspectName);
            object value = property != null ? property.GetValue(rowObject, null) : type.GetField(AspectName)?.GetValue(rowObject);
            return Convert.ToString(value);
        }
    }
}
