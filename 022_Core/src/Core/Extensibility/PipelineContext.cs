using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;

namespace Tridion.Web.UI.Core.Extensibility
{
	/// <summary>
	/// A class that stores additional parameters required for pipeline data extender.
	/// </summary>
    public sealed class PipelineContext : IPipelineContext
	{
		/// <summary>
		/// Held by reference. The dictionary passed to the second constructor is used directly, not
		/// copied.
		/// </summary>
		private Dictionary<string, object> _parameters;

		/// <summary>
		/// Initializes a new instance of a <see cref="PipelineContext">PipelineContext</see> class. 
		/// </summary>
		public PipelineContext()
		{
			_parameters = new Dictionary<string, object>();
		}
		/// <summary>
		/// Initializes a new instance of a <see cref="PipelineContext">PipelineContext</see> class with the specified parameters. 
		/// </summary>
		public PipelineContext(Dictionary<string, object> Parameters)
		{
			// A null argument here leaves Parameters null and makes SetParameters throw.
			_parameters = Parameters;
		}

	    /// <summary>
        /// Provides info on extender's execution context. 
        /// </summary>
        public Dictionary<string, object> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Sets the dictionary of parameters.
        /// </summary>
        /// <param name="parameters">The dictionary of parameters.</param>
        public void SetParameters(Dictionary<string, object> parameters)
        {
            // Adds or overwrites each given key; keys not in parameters keep their values. A null
            // dictionary throws.
            foreach (string key in parameters.Keys)
            {
                if (_parameters.ContainsKey(key))
                {
                    _parameters[key] = parameters[key];
                }
                else
                {
                    _parameters.Add(key, parameters[key]);
                }
            }
        }
    }
}
