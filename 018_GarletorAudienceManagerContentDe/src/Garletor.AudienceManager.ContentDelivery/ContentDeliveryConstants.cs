namespace Garletor.AudienceManager.ContentDelivery
{
    /// <summary>
    /// The type of items
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// No type
        /// </summary>
        None = 0,

        /// <summary>
        /// The items are publications
        /// </summary>
        Publication = 1,

        /// <summary>
        /// The items are component items in GARLETOR WCM and also contacts/mailings in GARLETOR DXA
        /// </summary>
        Component = 16,

        /// <summary>
        /// The items are pages
        /// </summary>
        Page = 64,

        /// <summary>
        /// The items are keywords
        /// </summary>
        Keyword = 1024,

        /// <summary>
        /// The items are CT Mailing items
        /// </summary>
        Mailing = 196609,

        /// <summary>
        /// The items are CT Contact items
        /// </summary>
        Contact = 196616,

        /// <summary>
        /// The items are CT Addressbooks items
        /// </summary>
        StaticAddressBook = 196736,

        /// <summary>
        /// The items are CT Segment items
        /// </summary>
        Segment = 198656
    }
}

namespace Garletor.AudienceManager.ContentDelivery.Logging.TraceListeners
{
    /// <summary>
    /// Defines what will happen if the file rolling exists in defined interval
    /// </summary>
    public enum RollFileExistsBehavior
    {
        /// <summary>
        /// Specifies that if a target file already exists when the log file is to be rolled, the existing file will be overwritten
        /// </summary>
        Overwrite = 0,

        /// <summary>
        /// Specifies that if a target file already exists when the log file is to be rolled, a 3-character incrementing index be appended to the file name until a non-existent file name is found
        /// </summary>
        Increment = 1
    }

    /// <summary>
    /// Specifies the interval in which a rolling log file is rolled ove
    /// </summary>
    public enum RollInterval
    {
        /// <summary>
        /// No rolling over
        /// </summary>
        None = 0,
        /// <summary>
        /// Minutely
        /// </summary>
        Minute = 1,
        /// <summary>
        /// Hourly
        /// </summary>
        Hour = 2,
        /// <summary>
        /// Daily
        /// </summary>
        Day = 3,
        /// <summary>
        /// Weekly
        /// </summary>
        Week = 4,
        /// <summary>
        /// Monthly
        /// </summary>
        Month = 5,
        /// <summary>
        /// Yearly
        /// </summary>
        Year = 6,
        /// <summary>
        /// Daily, but at the transition from one day to the next (instead of at an arbitrary time after that transition)
        /// </summary>
        Midnight = 7
    }
}
