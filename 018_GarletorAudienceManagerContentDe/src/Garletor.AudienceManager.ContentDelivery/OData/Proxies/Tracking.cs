/*
 * Declares the tracking action enum used by the proxies. Its values 0 to 2 equal those of the
 * public TrackingAction, so a cast by number keeps the member.
 */
namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Tracking
{
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum TrackingAction : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Open = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Link = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Binary = 2,
    }
}
