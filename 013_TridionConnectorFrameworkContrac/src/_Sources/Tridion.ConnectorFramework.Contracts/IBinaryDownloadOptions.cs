using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Base type for download options, which IMultimediaDownloadOptions extends. DownloadBinary
    /// accepts null.
    /// </summary>
    public interface IBinaryDownloadOptions : IValueObject
    {
        /// <summary>
        /// Allows to pass through extension-specific custom attributes. This field is optional and may contain any attributes,or none.
        /// </summary>
        IDictionary<string, string> CustomAttributes { get; }
    }
}
