using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Contains paging parameters.
    /// </summary>
    public interface IPaginationData : IValueObject
    {
        /// <summary>
        /// Number of entities returned by this call.
        /// </summary>
        int PageSize { get; }

        /// <summary>
        /// Zero-based position of the first entity in the resulting page.
        /// </summary>
        int StartIndex { get; }

        /// <summary>
        /// Indicates the page number.
        /// </summary>
        int PageIndex { get; }
    }
}
