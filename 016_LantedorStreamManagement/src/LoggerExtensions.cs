/*
 * Adds extension methods that build a TraceEntry from a context object, a message format with its
 * arguments, and optionally an exception or detailed text, then pass it to the logger at a fixed
 * severity. The ILogger overloads return first when the logger is null or the matching level is
 * disabled, so no entry is built for a silent level. The EnabledLogger overloads skip that check
 * and call Trace directly. The RTSP helpers all go through TraceRtspEntry, which takes the context
 * and detail text from the RTSP message.
 */
using Lantedor.Diagnostics.Logging;
using System;
using System.Text;
using Lantedor.Net;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Diagnostics.Logging.Core;

namespace Lantedor.StreamManagement
{
	/// <summary>
	/// Extension class for ILogger interface which means that it supports the syntax "log.TraceContextInformation" in addition to "log.TraceInformation".
	/// </summary>
	public static class LoggerExtensions
    {
		/// <summary>
		/// Passes a null exception to the overload below; no level check or null check of the
		/// logger is made on this path.
		/// </summary>
		public static void TraceContext(this EnabledLogger self, object context, string format, params object[] args)
		{
			self.TraceContext(context, null, format, args);
		}

		public static void TraceContext(this EnabledLogger self, object context, Exception exception, string format, params object[] args)
		{
			// The format and its arguments are stored separately and not formatted here; a null
			// context leaves Context null through the ?. operator.
			TraceEntry entry = new TraceEntry
			{
				Exception = exception,
				Context = context?.ToString(),
				Message = format,
				MessageArguments = args
			};
			self.Trace(entry);
		}

		/// <summary>
		/// Changes the caller's entry object and overwrites any Context it already had, setting it
		/// to null when context is null.
		/// </summary>
		public static void TraceContext(this EnabledLogger self, object context, TraceEntry entry)
		{
			entry.Context = context?.ToString();
			self.Trace(entry);
		}

		public static void TraceContextDebug(this ILogger self, object context, string format, params object[] args)
		{
			// The level is checked before the entry is allocated, so a disabled level costs only
			// this property read; the overloads below all follow the same pattern with their own
			// level.
			if (self == null || !self.IsDebugEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			self.Trace(LogSeverity.Debug, entry);
		}

		public static void TraceContextDebug(this ILogger self, object context, Exception exception, string format, params object[] args)
		{
			if (self == null || !self.IsDebugEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			entry.Exception = exception;
			self.Trace(LogSeverity.Debug, entry);
		}

		public static void TraceContextError(this ILogger self, object context, string format, params object[] args)
		{
			if (self == null || !self.IsErrorEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			self.Trace(LogSeverity.Error, entry);
		}

		public static void TraceContextError(this ILogger self, object context, Exception exception, string format, params object[] args)
		{
			if (self == null || !self.IsErrorEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			entry.Exception = exception;
			self.Trace(LogSeverity.Error, entry);
		}

		public static void TraceContextInformation(this ILogger self, object context, Exception exception, string format, params object[] args)
		{
			if (self == null || !self.IsInformationEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			entry.Exception = exception;
			self.Trace(LogSeverity.Info, entry);
		}

		public static void TraceContextInformation(this ILogger self, object context, Exception exception)
		{
			if (self == null || !self.IsInformationEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Exception = exception;
			self.Trace(LogSeverity.Info, entry);
		}

		public static void TraceContextInformation(this ILogger self, object context, string format, params object[] args)
		{
			if (self == null || !self.IsInformationEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			self.Trace(LogSeverity.Info, entry);
		}

		/// <summary>
		/// detailedMessage must not be null once the level check passes, because ToString is called
		/// on it.
		/// </summary>
		public static void TraceContextInformation(this ILogger self, object context, StringBuilder detailedMessage, string message, params object[] args)
		{
			if (self == null || !self.IsInformationEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = message;
			entry.MessageArguments = args;
			entry.DetailedMessage = detailedMessage.ToString();
			self.Trace(LogSeverity.Info, entry);
		}

		public static void TraceContextPerformance(this ILogger self, object context, string format, params object[] args)
		{
			if (self == null || !self.IsPerformanceEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			self.Trace(LogSeverity.Performance, entry);
		}

		public static void TraceContextWarning(this ILogger self, object context, string format, params object[] args)
		{
			if (self == null || !self.IsWarningEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			self.Trace(LogSeverity.Warn, entry);
		}

		public static void TraceContextWarning(this ILogger self, object context, Exception exception, string format, params object[] args)
		{
			if (self == null || !self.IsWarningEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			entry.Exception = exception;
			self.Trace(LogSeverity.Warn, entry);
		}

		/// <summary>
		/// As above, both the exception and the StringBuilder go into the entry; the StringBuilder
		/// must be non-null when warnings are enabled.
		/// </summary>
		public static void TraceContextWarning(this ILogger self, object context, Exception exception, StringBuilder detailedMessage, string format, params object[] args)
		{
			if (self == null || !self.IsWarningEnabled) return;
			TraceEntry entry = new TraceEntry();
			if (context != null) entry.Context = context.ToString();
			entry.Message = format;
			entry.MessageArguments = args;
			entry.Exception = exception;
			entry.DetailedMessage = detailedMessage.ToString();
			self.Trace(LogSeverity.Warn, entry);
		}

		/// <summary>
		/// Each RTSP variant checks its own level, but TraceRtspEntry may still raise the severity;
		/// e.g. TraceRtspDebug with a null message is checked against IsDebugEnabled yet logged at
		/// Warn.
		/// </summary>
		public static void TraceRtspInformation(this ILogger self, RtspMessage rtspMessage, string message, params object[] args)
		{
			if (self == null || !self.IsInformationEnabled) return;
			TraceRtspEntry(self, LogSeverity.Info, rtspMessage, message, args);
		}

		public static void TraceRtspWarning(this ILogger self, RtspMessage rtspMessage, string message, params object[] args)
		{
			if (self == null || !self.IsWarningEnabled) return;
			TraceRtspEntry(self, LogSeverity.Warn, rtspMessage, message, args);
		}

		public static void TraceRtspError(this ILogger self, RtspMessage rtspMessage, string message, params object[] args)
		{
			if (self == null || !self.IsErrorEnabled) return;
			TraceRtspEntry(self, LogSeverity.Error, rtspMessage, message, args);
		}

		public static void TraceRtspDebug(this ILogger self, RtspMessage rtspMessage, string message, params object[] args)
		{
			if (self == null || !self.IsDebugEnabled) return;
			TraceRtspEntry(self, LogSeverity.Debug, rtspMessage, message, args);
		}

		public static void TraceRtspPerformance(this ILogger self, RtspMessage rtspMessage, string message, params object[] args)
		{
			if (self == null || !self.IsPerformanceEnabled) return;
			TraceRtspEntry(self, LogSeverity.Performance, rtspMessage, message, args);
		}

		private static void TraceRtspEntry(ILogger self, LogSeverity severity, RtspMessage rtspMessage, string message, params object[] args)
		{
			try
			{
				TraceEntry entry = new TraceEntry();
				entry.Message = message;
				entry.MessageArguments = args;
				// Context prefers the message's own debug context; when that is null or empty it
				// falls back to the sender's IP address, and otherwise stays unset.
				// DetailedMessage gets the full message text.
				if (rtspMessage != null)
				{
					string debugContext = rtspMessage.GetDebugContext();
					if (!string.IsNullOrEmpty(debugContext))
						entry.Context = debugContext;
					else if (rtspMessage.ReceivedFrom != null && rtspMessage.ReceivedFrom.Address != null)
						entry.Context = rtspMessage.ReceivedFrom.Address.ToString();

					entry.DetailedMessage = rtspMessage.ToString();
				}
				else
				{
					entry.DetailedMessage = "No RTSP Message provided.";
					// Reraise the log entry severity.
					severity = LogSeverity.Warn;
				}

				self.Trace(severity, entry);
			}
			catch (Exception ex)
			{
				// Failures while building or writing the entry are caught here and reported as one
				// warning carrying only the exception message.
				self?.TraceWarning("Error logging RTSP message. Details: " + ex.Message);
			}
		}
    }
}
