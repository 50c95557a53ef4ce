/*
 * Wraps a DateTime as a culture-invariant ISO-style string for data-contract serialization,
 * dropping fractional seconds and any time-zone information; getDateTime parses it back.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Core
{
	[DataContract]
	public class InvariantDateTime 
	{
		[DataMember]
		public string isoString;

		public InvariantDateTime(DateTime dateTime)
		{
			this.isoString = dateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
		}

		public DateTime getDateTime()
		{
			return DateTime.Parse(this.isoString, CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return isoString;
		}
	}
}
