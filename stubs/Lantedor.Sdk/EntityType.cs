// Stand-in for the directory server's client API (not available here): the entity types, named as in the directory data file's "type" attribute.
namespace Lantedor.Sdk
{
    public enum EntityType
    {
        None = 0,
        Camera = 1,
        CameraSequence = 2,
        Monitor = 3,
        Zone = 4,
        Area = 5,
        Map = 6,
        Alarm = 7,
        Macro = 8,
        Door = 9,
        Device = 10,
        Anchor = 11,
    }
}
