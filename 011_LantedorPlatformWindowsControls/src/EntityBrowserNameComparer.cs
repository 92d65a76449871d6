/*
 * Orders browser items by name, with diacritics removed and case ignored, and then by the base64
 * form of their Guid. It builds the same "name guid\" key shape that BrowserItem uses for its
 * UniqueIdentifier when not sorting by type.
 */
using System;
using System.Collections;

using Lantedor.Utils;

namespace Lantedor.Platform.Windows.Controls {
    /// <summary>
    ///  This sorts the in the entity browser.
    /// </summary>
    public class EntityBrowserNameComparer : IComparer {
        #region IComparer Members

        /// <summary>
        /// Compares the specified x.
        /// </summary>
        public int Compare(object x, object y) {
            if (x is BrowserItem && y is BrowserItem) {
                var sx = (BrowserItem)x;
                var sy = (BrowserItem)y;

                string encodedx = Convert.ToBase64String(sx.Guid.ToByteArray());
                string encodedy = Convert.ToBase64String(sy.Guid.ToByteArray());

                string strTmpX = Utilities.RemoveDiacritics(sx.Name ?? string.Empty);
                string strTmpY = Utilities.RemoveDiacritics(sy.Name ?? string.Empty);

                string strTmpName1 = String.Format("{0} {1}\\", strTmpX, encodedx);
                string strTmpName2 = String.Format("{0} {1}\\", strTmpY, encodedy);

                // Items named "Door" and "door" tie on the name part and are ordered by their
                // encoded Guids. A null name counts as empty, and a pair that is not two
                // BrowserItems compares as 0.
                return String.Compare(strTmpName1, strTmpName2, StringComparison.OrdinalIgnoreCase);
            }

            return 0;
        }

        #endregion IComparer Members
    }
}
