using System.Collections.Generic;

namespace Tridion.Web.UI.Core.Extensibility.Interfaces
{
    /// <summary>
    /// The interface that defines a method for evaluating extendability context.
    /// </summary>
    public interface IEvaluate
    {
        /// <summary>
        /// Evaluates the extendability context.
        /// </summary>
        /// <param name="contextInfo">Dictionary containing the standard context as passed by contributions.</param>
        /// <returns>
        /// True if the item should be added, false if not.
        /// </returns>
        bool isApplicable(Dictionary<string, string> contextInfo);
    }
}
