using System.Diagnostics.CodeAnalysis;
using Garletor.AudienceManager.ContentDelivery.OData.Client;

namespace Garletor.AudienceManager.ContentDelivery.Profile
{
	/// <summary>
	/// Contains a collection of validation methods for digested password values.
	/// </summary>
	public class Digests
	{
		/// <summary>
		/// Digests the provided unencrypted password.
		/// </summary>
		/// <remarks>
		/// The password is digested using secret value stored within Audience Manager.
		/// Password hashes produced in Audience Manager are not compatible with those produced by ADF, or Platform.
		/// So using this will not allow you to insert a password into Audience Manager that a CMS user can use to log in with.
		/// </remarks>
		/// <param name="passwordToDigest">The password to digest.</param>
		/// <returns>The digested value of the provided password.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Method", Justification = "Both parameter and operation have the most appropriate name for this context.")]
		public static string DigestPassword(string passwordToDigest)
		{
			// The publication context cache is cleared before CurrentPublicationId is read. Every
			// service call in these files follows this same order.
			PublicationContext.ClearCache();

			// The digest is produced by the service, so each call makes a remote round trip.
			return AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).DigestPassword(passwordToDigest);
		}

		/// <summary>
		/// Checks whether the provided password is hashed from the provided password string.
		/// </summary>
		/// <param name="password">The non-encoded password string to validate.</param>
		/// <param name="digest">The digested password that needs to be validated against.</param>
		/// <returns><c>True</c> when the provided non-encoded password hashes to the provided password, otherwise <c>False</c>.</returns>
		public static bool CheckPassword(string password, string digest)
		{
			// Same clear-then-read order as DigestPassword.
			PublicationContext.ClearCache();

			// Comparison happens in the service, so an unreachable service fails the call rather
			// than returning false.
			return AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).CheckPassword(password, digest);
		}
	}
}
