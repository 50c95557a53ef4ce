namespace Garletor.Connectors.Core.Content
{
    /// <summary>
    /// MIME type lookup, as the connectors call it; the served MimeTypes package holds the table.
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// Connectors call this rather than Backend.MimeTypes directly.
        /// </summary>
        public static string GetMimeType(string fileName) => Backend.MimeTypes.GetMimeType(fileName);
    }
}
