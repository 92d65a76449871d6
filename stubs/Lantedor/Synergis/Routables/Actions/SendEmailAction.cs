// Stand-in for the SDK's actions (the framework assembly is not here): sends an e-mail to the users and groups named as
// its recipients.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Routables.Actions
{
    public class SendEmailAction : EmailAction
    {
        /// <summary>
        /// The users, user groups, cardholders and cardholder groups the e-mail goes to.
        /// </summary>
        public List<Guid> EmailRecipients { get; } = new List<Guid>();
    }
}
