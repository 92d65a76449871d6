// Stand-in for the platform's vector icon catalogue (the framework assembly is not here): the shapes that stand for
// commands and actions, members as the code names them.
namespace Lantedor.Sentinel.Common.Enumerations.Images
{
    public enum Shape
    {
        Null
    }
}
