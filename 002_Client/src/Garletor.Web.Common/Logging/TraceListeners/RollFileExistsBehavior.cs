namespace Garletor.Web.Experience.Logging.TraceListeners {
    /// <summary>
    /// Specifies what action to take when the log file specified already exists
    /// </summary>
    public enum RollFileExistsBehavior {
        /// <summary>
        /// Roll to the specified file name, overwriting any existing file
        /// </summary>
        Overwrite,
        /// <summary>
        /// Roll to the specified file name, incrementing a number onto the filename (e.g. Roll.txt becomes Roll.1.txt) if file already
        /// exists
        /// </summary>
        Increment
    }
}
