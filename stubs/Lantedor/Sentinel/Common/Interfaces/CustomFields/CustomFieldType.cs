// Stand-in for the SDK's enumeration (the framework assembly is not here): the value type of a custom field, members as
// the code names them.
namespace Lantedor.Sentinel.Common.Interfaces.CustomFields
{
    public enum CustomFieldType
    {
        Text = 0,
        String = Text,
        Int32 = 1,
        Decimal = 2,
        DateTime = 3,
        TimeAndDate = DateTime,
        Time = 4,
        Bool = 5,
        Entity = 6,
        EntityGuid = Entity,
        Image = 7,
        Picture = Image,
        MenuCombo = 8
    }
}
