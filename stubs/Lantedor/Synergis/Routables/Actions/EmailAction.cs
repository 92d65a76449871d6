// Stand-in for the SDK's actions (the framework assembly is not here): sends an e-mail, whose subject and message may
// hold fields ({Name}) that the event that triggers it fills, with images of the event attached.
using System.Collections.Generic;
using System.Net.Mail;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class EmailAction : RoutableAction
    {
        public EmailAction()
            : base(ActionType.SendEmail)
        {
        }

        public string Subject { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Whether <see cref="Message"/> is HTML rather than plain text.
        /// </summary>
        public bool IsMessageHtml { get; set; }

        public MailPriority Priority { get; set; } = MailPriority.Normal;

        /// <summary>
        /// The names of the image fields of the event attached to the e-mail.
        /// </summary>
        public List<string> ImageAttachments { get; set; } = new List<string>();
    }
}
