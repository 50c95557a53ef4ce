using System.Collections.Generic;
using System.IO;
using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Represents options that may be passed to the <see cref="IContentCapability.GetBinary"/> method.
    /// </summary>
    /// <remarks>
    /// This class is included as a convenience to allow connector configuration custom attributes, such as position in file, to be passed to the <see cref="IBinary"/> object handled by Content Manager.
    /// </remarks>
    /// <example>
    /// The following example illustrates how this object can be filled in the name of a File connector.
    /// <code>
    ///     var options = new BinaryDownloadOptions();
    ///     options.CustomAttributes["file-name"] = selectedEntitiesIdentity.Slice();
    /// 
    ///     return _binaryHelper.GetBinary(selectedEntitiesIdentity, File.OpenRead, connectorContext, options);
    /// </code>
    /// 
    /// This values, set in the options object, are then accessed in the implementation of the <see cref="IContentCapability.GetBinary"/> method.
    /// <code>
    ///  string fileName = binaryDownloadOptions?.CustomAttributes?["file-name"];
    /// </code>
    /// </example>
    public class BinaryDownloadOptions : IBinaryDownloadOptions
    {
        /// <summary>
        /// Gets the custom set of key/value pairs that can be used by a connector to implement custom download behavior. This contains connector configured attributes so modules can access, for example, position in file, for
        /// connectors that return file streams.
        /// </summary>
        public IDictionary<string, string> CustomAttributes { get; set; } = new Dictionary<string, string>();
    }
}
