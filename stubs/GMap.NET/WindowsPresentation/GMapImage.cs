// Stand-in for GMap.NET's presentation layer (not served by a registry): a tile image kept as its encoded bytes.
namespace GMap.NET.WindowsPresentation
{
    public class GMapImage : PureImage
    {
        public override void Dispose()
        {
            if (Data != null)
            {
                Data.Dispose();
                Data = null;
            }
        }
    }
}
