// Stand-in for the directory's user record (the framework assembly is not here): whether a user shows a field of a task.
namespace Lantedor.Sentinel.Common.XmlBusinessObjects.User.Dto
{
    public class FieldPreference
    {
        public string FieldName { get; set; }

        public bool IsVisible { get; set; }
    }
}
