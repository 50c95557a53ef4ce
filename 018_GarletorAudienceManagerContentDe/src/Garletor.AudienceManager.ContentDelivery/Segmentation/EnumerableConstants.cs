namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
    /// <summary>
    /// The type of the bounced status of a the contact
    /// </summary>
    public enum BounceStatus : int
    {
        /// <summary>
        /// Returns all conctact independent of their bounced status
        /// </summary>
        Any = 0,

        /// <summary>
        /// Returns contacts that are not bounced
        /// </summary>
        None = 1,

        /// <summary>
        /// Returns contacts that has a softbounced status
        /// </summary>
        SoftBounce = 2,

        /// <summary>
        /// Returns contacts that has a hardbounced status
        /// </summary>
        HardBounce = 3
    }

    /// <summary>
    /// The type of the SubscribeStatus of a contact
    /// </summary>
    public enum SubscribeStatus : int
    {
        /// <summary>
        /// Returns all contacts
        /// </summary>
        Any = 0,

        /// <summary>
        /// Returns contacts that has an unsubscribed status
        /// </summary>
        Unsubscribed = 1,

        /// <summary>
        /// Return contacts that has a subscribed status
        /// </summary>
        Subscribed = 2,

        /// <summary>
        /// Returns contacts that has an opted in status
        /// </summary>
        OptedIn = 3
    }

    /// <summary>
    /// The delivery mail type of the contact
    /// </summary>
    public enum EmailType : int
    {
        /// <summary>
        /// Returns contacts with all mailtype
        /// </summary>
        Any = 0,

        /// <summary>
        /// Returns contacts that has a HTML mailtype
        /// </summary>
        Html = 1,

        /// <summary>
        /// Returns contacts that has a text mailtype
        /// </summary>
        Text = 2,

        /// <summary>
        /// Returns contacts that has a multipart mailtype
        /// </summary>
        MultiPart = 3
    }

    /// <summary>
    /// The type of enabled of the contact
    /// </summary>
    public enum ContactEnabled
    {
        /// <summary>
        /// Returns all contacts independent of their enabled status
        /// </summary>
        Any = -1,

        /// <summary>
        /// Returns contacts that are disabled for sending newsletters
        /// </summary>
        No = 0,

        /// <summary>
        /// Returns contacts that are enabled for sending newsletters
        /// </summary>
        Yes = 1
    }

    /// <summary>
    /// The delivery operator type
    /// </summary>
    public enum OperatorType : int
    {
        /// <summary>
        /// Returns the contacts that had field values with equals to compare value
        /// </summary>
        Equals = 1,

        /// <summary>
        /// Returns the contacts that had field values with less than to compare value
        /// </summary>
        LessThan = 2,

        /// <summary>
        /// Returns the contacts that had field values with less than or equals to compare value
        /// </summary>
        LessThanOrEquals = 3,

        /// <summary>
        /// Returns the contacts that had field values with greater than to compare value
        /// </summary>
        GreaterThan = 4,

        /// <summary>
        /// Return contacts that has a field values with greater than or equal to compare value
        /// </summary>
        GreaterThanOrEquals = 5,

        /// <summary>
        /// Returns the contacts that has a values with not equal to compare value
        /// </summary>
        NotEquals = 6,

        /// <summary>
        /// Returns the contacts that has a string values starts with the compare string value
        /// </summary>
        StartsWith = 7,

        /// <summary>
        /// Returns the determined fields with null values
        /// </summary>
        IsNull = 8
    }

    /// <summary>
    /// The delevery keywords operator
    /// </summary>
    public enum KeywordsOperator : int
    {
        /// <summary>
        /// Returns contacts that has one of the keywords in its keywords field 
        /// </summary>
        Or = 0,

        /// <summary>
        /// Returns the contact that has all the keywords in its keywords field
        /// </summary>
        And = 1
    }
}
