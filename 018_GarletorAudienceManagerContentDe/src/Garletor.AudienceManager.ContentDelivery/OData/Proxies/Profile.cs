/*
 * Declares the enums carried by the profile proxies for data-contract serialization. EnumMember
 * without a Value makes the serializer write each member by name, so the numbers matter only for
 * the casts in the profile converters. Each enum matches the public Profile enum of the same name
 * value for value, so those casts keep the member.
 */
namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile
{
    /// <summary>
    /// No member is 0, so default(BounceStatus) is an unnamed value.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum BounceStatus : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SoftBounce = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HardBounce = 3,
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum EmailType : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Html = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MultiPart = 3,
    }

    /// <summary>
    /// This enum uses 1, 2, 4 and 8 rather than 1 to 4, matching the public ExtendedDetailType.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum ExtendedDetailType : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        String = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Integer = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Decimal = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Date = 8,
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum SubscribeStatus : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unsubscribed = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Subscribed = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OptedIn = 3,
    }
}
