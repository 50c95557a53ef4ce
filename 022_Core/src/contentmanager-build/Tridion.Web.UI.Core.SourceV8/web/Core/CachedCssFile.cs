/*
 * Serves a CSS file as a cached resource: when its contents are preprocessed, relative paths are
 * first corrected for the file's own location, then run through each style filter marked to always
 * apply, and in debug mode get a leading comment that names the file.
 */
using System.Collections.Generic;
using Tridion.Web.UI.Core.Analytics;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;
using Tridion.Web.UI.Core.Extensibility;

namespace Tridion.Web.UI.Core
{
	class CachedCssFile : CachedFile
	{
		internal CachedCssFile(string path) : base(path)
		{ }

		protected override string makeFileComment(string text)
		{
			return string.Format("/** {0} **/\r\n", text);
		}

		protected override string PreprocessContents(string contents, bool debug)
		{
			// preprocess paths in css for the correct paths
			contents = CssPathCorrector.Process(contents, _path);

			// Process always-on filters
			List<TextFilter> filters = FilterManager.GetFilters(ResourceType.Style);
			if (filters != null && filters.Count > 0)
			{
				foreach (TextFilter filter in filters)
				{
					// Filters with any other Enabled setting are skipped here, so they never
					// change the cached text.
					if (filter.Enabled == TextFilterEnabled.Always)
					{
						contents = filter.Process(contents, _path);
					}
				}
			}

			// and return the final content
			if (debug)
			{
				// The file banner uses CSS comment syntax, so the output stays valid CSS.
				contents = makeFileComment(string.Format("FILE : {0}", _path)) + contents;
			}
			return contents;
		}

		public override string ContentType
		{
			get { return "text/css"; }
		}
	}

}
