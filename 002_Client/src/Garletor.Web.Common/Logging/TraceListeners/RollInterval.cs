namespace Garletor.Web.Experience.Logging.TraceListeners {
    /// <summary>
    /// Specifies the interval between creating new logs based on the current date/time
    /// </summary>
    public enum RollInterval {
        /// <summary>
        /// Do not roll files by interval - the default
        /// </summary>
        None,
        /// <summary>
        /// Roll the file if minute has changed
        /// </summary>
        Minute,
        /// <summary>
        /// Roll the file if hour has changed
        /// </summary>
        Hour,
        /// <summary>
        /// Roll the file if day has changed
        /// </summary>
        Day,
        /// <summary>
        /// Roll the file if week has changed
        /// </summary>
        Week,
        /// <summary>
        /// Roll the file if month has changed
        /// </summary>
        Month,
        /// <summary>
        /// Roll the file if year has changed
        /// </summary>
        Year,
        /// <summary>
        /// Roll the file at midnight (current date changes)
        /// </summary>
        Midnight
    }
}
