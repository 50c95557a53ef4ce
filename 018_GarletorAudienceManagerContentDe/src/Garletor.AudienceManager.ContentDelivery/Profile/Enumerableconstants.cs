namespace Garletor.AudienceManager.ContentDelivery.Profile
{
    /// <summary>
    /// Determines the bounce status of a contact
    /// </summary>
    public enum BounceStatus : int
    {
        /// <summary>
        /// This contact has not bounced
        /// </summary>
        None = 1,

        /// <summary>
        /// This contact has soft bounced (b.e. an 'out of office reply')
        /// </summary>
        SoftBounce =2,
        
        /// <summary>
        /// This contact has hard bounced (b.e. an 'is not a valid e-mail address')
        /// </summary>
        HardBounce =3
    }
    
    /// <summary>
    /// Determines the subscribe status of a contact
    /// </summary>
    public enum SubscribeStatus : int
    {
        /// <summary>
        /// This contact has unsubscribed from the newsletter
        /// </summary>
        Unsubscribed = 1,

        /// <summary>
        /// This contact is subscribed to newlsetters
        /// </summary>
        Subscribed =2,

        /// <summary>
        /// This contact has opted in
        /// </summary>
        OptedIn =3
    }

    /// <summary>
    /// The delivery mail type for the Contact
    /// </summary>
    public enum EmailType : int
    {
        /// <summary>
        /// HTML Type
        /// </summary>
        Html = 1,
        /// <summary>
        /// Text Type
        /// </summary>
        Text = 2,
        /// <summary>
        /// Multipart: includes both the HTML part and the Text part of a Newsletter (for those mail clients that do not support HTML emails).
        /// </summary>
        MultiPart = 3
    }

    /// <summary>
    /// Determines the type of an extended detail
    /// </summary>
    public enum ExtendedDetailType : int
    {
        /// <summary>
        /// The extended detail is of type string
        /// </summary>
        String = 1,

        /// <summary>
        /// The extended detail is of type integer
        /// </summary>
        Integer =2,

        /// <summary>
        /// The extended detail is of type decimal
        /// </summary>
        Decimal = 4,

        /// <summary>
        /// The extended detail is of type date
        /// </summary>
        Date =8
    }
}
