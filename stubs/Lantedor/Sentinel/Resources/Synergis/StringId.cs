// Stand-in for the product's string ids (the framework assembly is not here): the names of the strings the code takes by
// name; the string table is not here, so TLanguage shows a string by its number.
namespace Lantedor.Sentinel.Resources.Synergis
{
    public enum StringId
    {
        Cardholder = 1,
        Visitor,
        CardReader,
        Input,
        Output,
        Assigned,
        Unassigned
    }
}
