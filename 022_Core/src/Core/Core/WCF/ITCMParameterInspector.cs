namespace Tridion.Web.UI.Core.Extensibility
{
	/// <summary>
	/// returnValue is passed by ref, so an implementation can replace the value the caller
	/// receives. correlationState is whatever BeforeCall returned for that call, or null when
	/// unused.
	/// </summary>
	internal interface ITCMParameterInspector
	{
		/// <summary>
		/// Called before call to TCM service layer is made
		/// </summary>
		/// <param name="operationName">Name of the operation.</param>
		/// <param name="inputs">Serialized request parameters</param>
		/// <returns>An object that represents the request correlation state. Returns null if state is not used. </returns>
		object BeforeCall(string operationName, object[] inputs);

		/// <summary>
		/// Called after call to TCM service layer has executed.
		/// </summary>
		/// <param name="operationName">Name of the operation.</param>
		/// <param name="outputs">The output paramters after the call has been made</param>
		/// <param name="returnValue">Serialized return value from TCM service layer</param>
		/// <param name="correlationState">The correlation state object returned from the BeforeCall method or null if correlation state is not used.</param>
		void AfterCall(string operationName, object[] outputs, ref object returnValue, object correlationState);
	}
}
