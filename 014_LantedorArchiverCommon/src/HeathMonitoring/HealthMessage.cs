/*
 * Serializable health report holding a context, a message, optional details, a severity and an
 * optional agent id, built mainly through static factories. The Error and Warning factories that
 * take an exception store its full ToString() text in Details, or an empty string when no
 * exception is given. An implicit conversion maps severity onto a diagnostic Result and keeps only
 * Message and Details.
 */
using System;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace Lantedor.Archiver.Common.HeathMonitoring
{
    using System.Runtime.Serialization;
    using Synergis.Common.Enumerations;
    using Synergis.Routables.Actions.Diagnostic;

    /// <summary>
    /// Only members marked DataMember are serialized; DataContractSerializer does not run
    /// constructors, so a deserialized instance gets its Context and Message only from the data.
    /// </summary>
    [DataContract]
    public class HealthMessage
    {
        #region Constructors

        public HealthMessage([NotNull] string context, [NotNull] string message)
        {
            Context = context;
            Message = message;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Stays Guid.Empty unless a factory overload with agentId is used.
        /// </summary>
        [DataMember]
        public Guid AgentId { get; set; }

        [DataMember]
        [NotNull]
        public string Context { get; set; }

        /// <summary>
        /// Null unless set; the exception factories set it to the exception text or to an empty
        /// string.
        /// </summary>
        [DataMember]
        public string Details { get; set; }

        [DataMember]
        [NotNull]
        public string Message { get; set; }

        [DataMember]
        public DisplayStatus Severity { get; set; }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Example: Error("Disk", "Write failed", null) gives Severity Error with Details set to an
        /// empty string, not null.
        /// </summary>
        public static HealthMessage Error([NotNull] string context, [NotNull] string message, Exception exception)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Error,
                Details = exception != null ? exception.ToString() : string.Empty
            };
        }

        public static HealthMessage Error([NotNull] string context, [NotNull] string message, Exception exception, Guid agentId)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Error,
                Details = exception != null ? exception.ToString() : string.Empty,
                AgentId = agentId
            };
        }

        /// <summary>
        /// NotVisible still turns into a Neutral result when converted to a DiagnosticLogItem.
        /// </summary>
        public static HealthMessage NotVisible([NotNull] string context, [NotNull] string message)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.NotVisible
            };
        }

        public static HealthMessage Success([NotNull] string context, [NotNull] string message)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Success
            };
        }

        public static HealthMessage Success([NotNull] string context, [NotNull] string message, Guid agentId)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Success,
                AgentId = agentId
            };
        }

        public static HealthMessage Warning([NotNull] string context, [NotNull] string message)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Warning
            };
        }

        public static HealthMessage Warning([NotNull] string context, [NotNull] string message, Guid agentId)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Warning,
                AgentId = agentId
            };
        }

        public static HealthMessage Warning([NotNull] string context, [NotNull] string message, Exception exception)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Warning,
                Details = exception != null ? exception.ToString() : string.Empty
            };
        }

        public static HealthMessage Warning([NotNull] string context, [NotNull] string message, Exception exception, Guid agentId)
        {
            return new HealthMessage(context, message)
            {
                Severity = DisplayStatus.Warning,
                Details = exception != null ? exception.ToString() : string.Empty,
                AgentId = agentId
            };
        }

        /// <summary>
        /// Writes "&lt;null&gt;" for missing text, which can happen after deserialization despite
        /// the NotNull markings.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Context: {0}, Message: {1}, Severity: {2}", Context ?? "<null>", Message ?? "<null>", Severity);
        }

        #endregion Public methods

        #region Operators

        /// <summary>
        /// The source must not be null, because its members are read directly. Context and AgentId
        /// are dropped in the conversion.
        /// </summary>
        public static implicit operator DiagnosticLogItem(HealthMessage healthMessage)
        {
            var message = healthMessage.Message;
            var details = healthMessage.Details;
            // Neutral is also the result for any severity not listed below.
            var result = Result.Neutral;
            switch (healthMessage.Severity)
            {
                case DisplayStatus.Error:
                    result = Result.Failure;
                    break;
                case DisplayStatus.Warning:
                    result = Result.Warning;
                    break;
                case DisplayStatus.Success:
                case DisplayStatus.NotVisible:
                    result = Result.Neutral;
                    break;
            }

            return new DiagnosticLogItem(message, result, details);
        }

        #endregion Operators
    }
}
