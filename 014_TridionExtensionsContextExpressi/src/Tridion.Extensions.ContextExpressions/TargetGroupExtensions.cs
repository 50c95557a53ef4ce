using Tridion.ContentManager;
using Tridion.ContentManager.AudienceManagement;

namespace Tridion.Extensions.ContextExpressions
{
	/// <summary>
	/// Reads the Context Expressions extension's data stored on a Target Group.
	/// </summary>
	public static class TargetGroupExtensions
	{
		/// <summary>
		/// Application id under which the extension stores a Target Group's context expression data.
		/// </summary>
		public const string TargetGroupExtensionApplicationId = "ce:TargetGroupExtension";

		/// <summary>
		/// The extension's application data of the Target Group, or null when it is not a context expression Target Group.
		/// </summary>
		public static ApplicationData GetTargetGroupExtensionAppData(this TargetGroup targetGroup)
		{
			return targetGroup.LoadApplicationData(TargetGroupExtensionApplicationId);
		}
	}
}
