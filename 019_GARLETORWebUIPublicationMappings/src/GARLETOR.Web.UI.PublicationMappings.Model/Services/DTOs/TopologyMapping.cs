/*
 * Value copy of a topology manager mapping's fields, filled by TopologyMappings.GetMappings for
 * callers needing objects rather than XML.
 */
namespace GARLETOR.Web.UI.PublicationMappings.Model.Services.DTOs
{
    public struct TopologyMapping
    {
        public string Id;
        public string EnvironmentPurpose;
        public string WebApplicationId;
        public string CmEnvironmentId;
        public string PrimaryMappedUrl;
        public string RelativeUrl;
        public string PublicationId;
        public bool? IsOffline;
    }
}
