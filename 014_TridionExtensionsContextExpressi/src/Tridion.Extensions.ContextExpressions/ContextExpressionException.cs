using System;
using System.Diagnostics;
using Tridion.Localization;

namespace Tridion.Extensions.ContextExpressions
{
	/// <summary>
	/// Error codes of the Context Expressions extension.
	/// </summary>
	public enum ErrorCode
	{
		CECannotHaveBothCETargetGroupAndNonCETargetGroupOnComponentPresentationError,
		CEUnknownTargetGroupConditionTypeError
	}

	/// <summary>
	/// Log categories of the Context Expressions extension.
	/// </summary>
	public enum LogCategory
	{
		TemplateModule
	}

	/// <summary>
	/// An error of the Context Expressions extension.
	/// </summary>
	public class ContextExpressionException : Exception
	{
		public ContextExpressionException(LocalizableMessage message, ErrorCode errorCode, LogCategory category, TraceEventType severity, Exception innerException)
			: base(message.ToString(), innerException)
		{
			ErrorCode = errorCode;
		}

		public ErrorCode ErrorCode { get; private set; }
	}
}
