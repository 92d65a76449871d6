// Stand-in for SharpKml (not served by a registry): resolves the style of a feature in one state from its style link (a '#id' in the same file, a
// style or a style map) and its inline styles; later parts override earlier ones.
using System;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public static class StyleResolver
    {
        public static Style CreateResolvedStyle(Feature feature, KmlFile file, StyleState state)
        {
            var result = new Style();
            MergeUrl(result, feature.StyleUrl, file, state);
            foreach (StyleSelector selector in feature.Styles)
            {
                Merge(result, selector, file, state);
            }
            return result;
        }

        static void MergeUrl(Style result, Uri url, KmlFile file, StyleState state)
        {
            if (url == null || file == null)
            {
                return;
            }
            string text = url.OriginalString;
            int hash = text.IndexOf('#');
            // Only links into the same file are followed.
            if (hash == 0)
            {
                Merge(result, file.FindObject(text.Substring(1)) as StyleSelector, file, state);
            }
        }

        static void Merge(Style result, StyleSelector selector, KmlFile file, StyleState state)
        {
            var style = selector as Style;
            if (style != null)
            {
                result.Icon = style.Icon ?? result.Icon;
                result.Line = style.Line ?? result.Line;
                result.Polygon = style.Polygon ?? result.Polygon;
                return;
            }
            var map = selector as StyleMapCollection;
            if (map != null)
            {
                foreach (Pair pair in map.Pairs)
                {
                    if (pair.State == state)
                    {
                        MergeUrl(result, pair.StyleUrl, file, state);
                        Merge(result, pair.Selector, file, state);
                    }
                }
            }
        }
    }
}
