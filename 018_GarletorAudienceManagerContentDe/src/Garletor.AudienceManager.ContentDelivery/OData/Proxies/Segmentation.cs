/*
 * Declares the enums of the segmentation proxies, which are serialized by member name through the
 * data-contract attributes. Each one matches the public Segmentation enum of the same name value
 * for value, so the converters cast between them by number. BounceStatus, EmailType and
 * SubscribeStatus add an Any member at 0, and ContactEnabled adds one at -1; the public enums
 * document Any as matching all contacts.
 */
namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation
{
    /// <summary>
    /// Keeps the profile values 1 to 3 and adds Any at 0, a value the profile enums have no member
    /// for.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum BounceStatus : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Any = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SoftBounce = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HardBounce = 3,
    }
    
    /// <summary>
    /// Any is -1, which leaves 0 for No and 1 for Yes. As a result, default(ContactEnabled) is No,
    /// not Any.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum ContactEnabled : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Any = -1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        No = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Yes = 1,
    }
    
    /// <summary>
    /// Html, Text and MultiPart keep the profile numbers 1 to 3, and Any takes 0, so
    /// default(EmailType) is Any.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum EmailType : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Any = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Html = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Text = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MultiPart = 3,
    }

    /// <summary>
    /// Or is 0, so it is the default value of this enum.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum KeywordsOperator : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Or = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        And = 1,
    }
    
    /// <summary>
    /// Numbering starts at 1, so default(OperatorType) is 0 and names no member.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum OperatorType : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Equals = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LessThan = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LessThanOrEquals = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GreaterThan = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GreaterThanOrEquals = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotEquals = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartsWith = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IsNull = 8,
    }
    
    /// <summary>
    /// Any takes 0 and the profile values 1 to 3 follow, so default(SubscribeStatus) is Any.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    internal enum SubscribeStatus : int
    {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Any = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unsubscribed = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Subscribed = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OptedIn = 3,
    }
}
