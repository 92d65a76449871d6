// Stand-in for the platform's e-mail templates (the framework assembly is not here): a field that an e-mail template
// names as {Name} and that the event which triggers the e-mail fills.
namespace Lantedor.Platform.Common.Core.Email
{
    public class EmailField
    {
        public EmailField(string name, string title, string groupTitle, bool isImage)
        {
            Name = name;
            Title = title;
            GroupTitle = groupTitle;
            IsImage = isImage;
        }

        /// <summary>
        /// The name written between braces in the template.
        /// </summary>
        public string Name { get; }

        public string Title { get; }

        /// <summary>
        /// The group the field is listed under (the entity it describes); empty for the event's own fields.
        /// </summary>
        public string GroupTitle { get; }

        /// <summary>
        /// Whether the field is an image, which the e-mail attaches rather than writes.
        /// </summary>
        public bool IsImage { get; }
    }
}
