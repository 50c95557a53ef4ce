/*
 * Tests the configuration rules inside the running web app. The theory edits one file in a changed
 * copy of the application, adding an element its schema does not allow. It then expects a 500
 * error page that names the file and the element. The pipeline test runs PipelineProbe inside the
 * application and compares the data extenders' result with a fixed string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Tridion.Web.UI.Core.Extensibility;
using Xunit;

namespace Backend.Tests.Web
{
    // Configuration rules: the configuration is validated against the schemas, per merged file; the extensibility pipeline that
    // the configuration's data extenders run through.
    public class ConfigurationTests
    {
        [Theory]
        [InlineData("<vdir>Sample</vdir>", "<vdir>Sample</vdir><unknown />", "System.config", "unknown")]
        [InlineData("<theme>", "<theme><colour>red</colour>", "Sample.config", "colour")]
        public void InvalidConfigurationFileIsReported(string find, string replace, string file, string element)
        {
            string path = null;
            var r = WebApp.WithChangedCopy(dir =>
            {
                // The first file with that name anywhere under the copy is edited; its path must
                // appear in the error text.
                path = Directory.GetFiles(dir, file, SearchOption.AllDirectories)[0];
                File.WriteAllText(path, File.ReadAllText(path).Replace(find, replace));
            }, client => client.GetAsync("/Core/Resources.axd?cnt=config").Result);
            Assert.Equal(500, (int)r.StatusCode);
            string text = r.Content.ReadAsStringAsync().Result;
            // The quotes around the path are HTML-encoded in the error page.
            Assert.Contains("Loading configuration file &quot;" + path + "&quot; failed", text);
            Assert.Contains(element, text);
        }

        [Fact]
        public void PipelineMapsEveryParameterWhenNoValuesAreGiven()
        {
            // item and filter are the parameter names of PipelineProbe.Extend, and both come back
            // null.
            Assert.Equal("command:reader;reader;item;filter=null,null", WebApp.Invoke(typeof(PipelineProbe), "Run"));
        }
    }

    public static class PipelineProbe
    {
        // Runs inside the ASP.NET application, where the pipeline reads the data extenders from the configuration.
        public static string Run()
        {
            return Extend("tcm:1-1", "all");
        }

        /// <summary>
        /// NoInlining keeps Extend as a separate method at run time. The keys item and filter in
        /// the result match its parameter names, and they come back null even though Extend
        /// received values for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Extend(string item, string filter)
        {
            var result = new Pipeline().ProcessRequest(new XmlTextReader(new StringReader("<Item/>")), null);
            // The keys are joined with ';', then the values of item and filter follow, with a
            // missing value written as null: command:reader;reader;item;filter=null,null.
            return string.Join(";", result.Keys) + "=" + (result["item"] ?? "null") + "," + (result["filter"] ?? "null");
        }
    }
}
