using System.Xml;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// The base class for data extenders. It can be used to extend the UI functionality.
    /// </summary>
    public abstract class DataExtender
    {
        /// <summary>
        /// Prepare incoming data as required by the code that executes server-side logic.
        /// </summary>
        /// <param name="reader">An instance of <see cref="XmlTextReader"/> to be used for processing.</param>
        /// <param name="context">An instance of <see cref="PipelineContext"/> providing required data parameters.</param>
        /// <returns>An instance of <see cref="XmlTextReader"/> to be returned by the extender</returns>
        public abstract XmlTextReader ProcessRequest(XmlTextReader reader, PipelineContext context);

        /// <summary>
        /// Prepare the outgoing data from the execution context for data extenders.
        /// </summary>
        /// <param name="reader">An instance of <see cref="XmlTextReader"/> to be used for processing.</param>
        /// <param name="context">An instance of <see cref="PipelineContext"/> providing required data parameters.</param>
        /// <returns>An instance of <see cref="XmlTextReader"/> to be returned by the extender</returns>
        public abstract XmlTextReader ProcessResponse(XmlTextReader reader, PipelineContext context);

        /// <summary>
        /// Provides a human-readable description for the extender.
        /// </summary>
        public abstract string Name { get; }
    }
}
