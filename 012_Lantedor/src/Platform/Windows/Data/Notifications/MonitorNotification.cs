/*
 * Notification record with an id, a severity, a message and two callbacks, one for the
 * notification's action and one for dismissing it, all set only by the constructor.
 */
using System;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Platform.Windows.Data.Notifications
{
    public class MonitorNotification
    {
        public Action ActionCallback { get; private set; }

        public Action DismissCallback { get; private set; }

        public Guid Id { get; private set; }

        public string Message { get; private set; }

        public Severity Severity { get; private set; }

        /// <summary>
        /// The constructor does not check its arguments for null.
        /// </summary>
        public MonitorNotification(Guid id, Severity severity, string message, Action actionCallback,
            Action dismissCallback)
        {
            this.Id = id;
            this.Severity = severity;
            this.Message = message;
            this.ActionCallback = actionCallback;
            this.DismissCallback = dismissCallback;
        }
    }
}
