// Stand-in for the framework's enumeration (the framework assembly is not here): the file format of an image.
namespace Lantedor.Drawing
{
    public enum ImageType
    {
        Unknown,
        BMP,
        GIF,
        JPG,
        PNG
    }
}
