namespace Garletor.Connectors.Common.Contract.Authorization
{
    /// <summary>
    /// Token type enum
    /// </summary>
    public enum TokenType
    {
        /// <summary>
        /// basic
        /// </summary>
        Basic,

        /// <summary>
        /// bearer
        /// </summary>
        Bearer,

        /// <summary>
        /// custom
        /// </summary>
        Custom,

        /// <summary>
        /// none
        /// </summary>
        None
    }
}
