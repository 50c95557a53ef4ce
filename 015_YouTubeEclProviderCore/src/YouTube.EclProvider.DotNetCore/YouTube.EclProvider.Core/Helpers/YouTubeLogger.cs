/*
 * Extension methods on IConnectorLogger that prepend an optional prefix naming this logger, the
 * connector's namespace id and the logger's current level, then write the message. Log picks the
 * write method from Logger.Level, while each Log...Message method uses its own fixed severity.
 */
using System;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace YouTubeEclProvider
{
	public static class YouTubeLogger
	{
		public static void Log(this IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = GetMessage(Logger, logMessageToAppend, useMessagePrefix);

			// Each level maps to its own write call; a level outside these six writes nothing.
			switch (Logger.Level)
			{
				case ConnectorLogLevel.Trace:
					Logger.LogTrace(logMessage);
					break;
				case ConnectorLogLevel.Debug:
					Logger.LogDebug(logMessage);
					break;
				case ConnectorLogLevel.Info:
					Logger.LogInfo(logMessage);
					break;
				case ConnectorLogLevel.Warning:
					Logger.LogWarning(logMessage);
					break;
				case ConnectorLogLevel.Error:
					Logger.LogError(logMessage);
					break;
				case ConnectorLogLevel.Critical:
					Logger.LogCritical(logMessage);
					break;
			}
		}

		/// <summary>
		/// The prefix format is YouTubeLogger (&lt;namespace id&gt;)-&lt;level&gt;-. With level
		/// Info, the text "done" becomes YouTubeLogger (&lt;namespace id&gt;)-Info-done; without
		/// the prefix, the text is returned unchanged.
		/// </summary>
		private static string GetMessage(IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = string.Empty;

			if (useMessagePrefix)
			{
				logMessage = nameof(YouTubeLogger)
						   + " ("
						   + YouTube.NameSpaceId
						   + ")-"
						   + Enum.GetName(typeof(ConnectorLogLevel), Logger.Level)
						   + "-";
			}

			logMessage += logMessageToAppend;

			return logMessage;
		}

		/// <summary>
		/// The prefix names Logger.Level, not the trace severity used here; the same holds for the
		/// other Log...Message methods.
		/// </summary>
		public static void LogTraceMessage(this IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = GetMessage(Logger, logMessageToAppend, useMessagePrefix);

			Logger.LogTrace(logMessage);
		}

		public static void LogDebugMessage(this IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = GetMessage(Logger, logMessageToAppend, useMessagePrefix);

			Logger.LogDebug(logMessage);
		}

		public static void LogInfoMessage(this IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = GetMessage(Logger, logMessageToAppend, useMessagePrefix);

			Logger.LogInfo(logMessage);
		}

		public static void LogErrorMessage(this IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = GetMessage(Logger, logMessageToAppend, useMessagePrefix);

			Logger.LogError(logMessage);
		}

		public static void LogWarningMessage(this IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = GetMessage(Logger, logMessageToAppend, useMessagePrefix);

			Logger.LogWarning(logMessage);
		}

		public static void LogCriticalMessage(this IConnectorLogger Logger, string logMessageToAppend, bool useMessagePrefix = true)
		{
			var logMessage = GetMessage(Logger, logMessageToAppend, useMessagePrefix);

			Logger.LogCritical(logMessage);
		}
	}
}
