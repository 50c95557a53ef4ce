using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Garletor.AudienceManager.ContentDelivery.Profile
{
	/// <summary>
	/// Represents a collection of keywords.
	/// </summary>
	public class Keywords : List<TcmUri>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Keywords" /> class.
		/// </summary>
		/// <param name="keywords">Keywords which will belong to this instance.</param>
		public Keywords(IEnumerable<TcmUri> keywords) : base(keywords)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Keywords" /> class.
		/// </summary>
		public Keywords()
			: base(new List<TcmUri>())
		{
		}
	}
}
