using System.Collections.Generic;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// Processors read Parameters during execution; a whole new set is swapped in only through
    /// SetParameters.
    /// </summary>
    public interface IPipelineContext
    {
        /// <summary>
        /// Parameters passed from and modified by the pipeline, during execution they should not be modified by the processor.
        /// </summary>
        Dictionary<string, object> Parameters { get; }

        /// <summary>
        /// Sets the parameters to the set supplied.
        /// </summary>
        /// <param name="parameters">The collection of parameters.</param>
        void SetParameters(Dictionary<string, object> parameters);
    }
}
