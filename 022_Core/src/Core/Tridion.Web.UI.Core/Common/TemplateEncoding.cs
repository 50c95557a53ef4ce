namespace Tridion.Web.UI.Core.Common
{
	/// <summary>
	/// Encoding of an uploaded template file, as ConvertHelper receives it.
	/// </summary>
	public enum TemplateEncoding
	{
		TemplateEncodingAutoDetect = 0,
		TemplateEncodingUCS2 = 1,
		TemplateEncodingUSASCII = 2,
		TemplateEncodingUTF8 = 3
	}
}
