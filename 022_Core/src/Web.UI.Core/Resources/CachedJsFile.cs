/*
 * Serves a cached script file, passing its text through each script filter marked as always
 * enabled, in the order FilterManager returns them, and in debug mode prefixing a line comment
 * that names the file path.
 */
using System.Collections.Generic;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;

namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// A cached script file: runs the always-on script filters and serves it as text/javascript.
	/// </summary>
	class CachedJsFile : CachedFile
	{
		internal CachedJsFile(string path) : base(path)
		{ }

		internal CachedJsFile(string path, CachedResourceType resourceType) : base(path, resourceType)
		{ }

		protected override string makeFileComment(string text)
		{
			return string.Format("// {0} \r\n", text);
		}

		protected override string PreprocessContents(string contents, bool debug)
		{
			List<TextFilter> filters = FilterManager.GetFilters(ResourceType.Script);
			foreach (TextFilter filter in filters)
			{
				// Filters enabled only under other conditions are skipped here whatever the debug
				// flag is.
				if (filter.Enabled == TextFilterEnabled.Always)
				{
					contents = filter.Process(contents, _path);
				}
			}
			if (debug)
			{
				contents = makeFileComment(string.Format("FILE : {0}", _path)) + contents;
			}
			return contents;
		}

		public override string ContentType
		{
			get { return "text/javascript"; }
		}
	}
}
