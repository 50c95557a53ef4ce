using GarletorUri = Garletor.AudienceManager.ContentDelivery.TcmUri;
using TridionUri = Tridion.OutboundEmail.ContentDelivery.Utilities.TcmUri;
namespace Tridion.OutboundEmail.ContentDelivery.Converters
{
    /// <summary>
    /// This class converters <see cref="GarletorUri" /> instances to <see cref="TridionUri" /> instances and vice versa.
    /// </summary>
    internal static class TcmUriConverters
    {
        /// <summary>
        /// Convert an instance of the tridion uri class to the OE uri class.
        /// </summary>
        /// <param name="tridionUri">An instance of the Tridion uri class.</param>
        /// <returns>An instance of the OE Tcm uri class.</returns>
        public static GarletorUri TridionToGarletor(this TridionUri tridionUri)
        {
            // This is an extension method, so a null receiver still reaches this body and throws
            // on the property access. ItemType crosses as its integer value, so both sides must
            // use the same item type numbers.
            return new GarletorUri(tridionUri.PublicationId, tridionUri.ItemId, (int)tridionUri.ItemType);
        }

        /// <summary>
        /// Convert an instance of the OE uri class to the Tridion uri class.
        /// </summary>
        /// <param name="garletorUri">An instance of the OE Tcm uri class.</param>
        /// <returns>An instance of the Tridion uri class.</returns>
        public static TridionUri GarletorToTridion(this GarletorUri garletorUri)
        {
            // Null is not handled here either. Callers check for null first, as Contact.MailingUri
            // does.
            return new TridionUri(garletorUri.PublicationId, garletorUri.ItemId, (int)garletorUri.ItemType);
        }
    }
}
