namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Selects which structure types are included when listing entities.
    /// </summary>
    public enum StructureTypeSelector
    {
        /// <summary>
        /// Includes containers and leaves.
        /// </summary>
        All,

        /// <summary>
        /// Includes only container entities.
        /// </summary>
        ContainersOnly,

        /// <summary>
        /// Includes only leaf entities.
        /// </summary>
        LeafsOnly,

        /// <summary>
        /// The same as <see cref="All"/>.
        /// </summary>
        Any = All
    }
}
