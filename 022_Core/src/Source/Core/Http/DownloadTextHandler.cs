using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Provides a response to initiate the download of text. Currently used as a workaround for a lack of text display
    /// by the IE browser when using the location.href object.
    /// </summary>
    public class DownloadTextHandler : IHttpHandler
    {
        #region IHttpHandler Members
        /// <summary>
        /// When implemented by a class, enables a <see cref="T:System.Web.IHttpHandler"/> instance to be reused for other requests.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="T:System.Web.IHttpHandler"/> instance is reusable; otherwise, false.</returns>
        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// A utility method to get a named request parameter.
        /// </summary>
        /// <param name="context">The HTTP context to use.</param>
        /// <param name="name">The name of the request parameter to get.</param>
        /// <returns></returns>
        internal static string GetRequestParameterByName(HttpContext context, string name)
        {
            if (context != null && !string.IsNullOrEmpty(name))
            {
                HttpRequest request = context.Request;
                if (request != null)
                {
                    if (request.RequestType.Equals("GET", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return request.QueryString[name];
                    }

                    if (request.RequestType.Equals("POST", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return request.Form[name];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Enables processing of HTTP Web requests by a custom HttpHandler that implements the <see cref="T:System.Web.IHttpHandler"/> interface.
        /// </summary>
        /// <param name="context">An <see cref="T:System.Web.HttpContext"/> object that provides references to the intrinsic server objects (for example, Request, Response, Application, and Server) used to service the HTTP request.</param>
        public void ProcessRequest(HttpContext context)
        {
            HttpResponse currentResponse = context.Response;
            currentResponse.Clear();
            currentResponse.ClearHeaders();

            string saveFileName = GetRequestParameterByName(context, "fileName") ?? "filename";
            string content = GetRequestParameterByName(context, "content");
            string isUnicodeTemp = GetRequestParameterByName(context, "isUnicode");

            // The name keeps no header syntax or folder, and a name of no text kind gets the .txt extension
            string decodeFileName = Regex.Replace(HttpUtility.UrlDecode(saveFileName), "[\\x00-\\x1f\"\\\\/:;]", "_");
            if (!Regex.IsMatch(decodeFileName, "\\.(txt|csv|xml|json)$", RegexOptions.IgnoreCase))
            {
                decodeFileName += ".txt";
            }
            string decodeContent = HttpUtility.UrlDecode(content);
            string decodeIsUnicode = isUnicodeTemp;

            currentResponse.ContentType = "application/save";
            currentResponse.AddHeader("Content-Disposition", string.Format("attachment; filename={0}", decodeFileName.Replace(" ", "-")));
            currentResponse.Flush();

            if (!string.IsNullOrEmpty(decodeContent))
            {
                if (decodeIsUnicode == "true" || decodeIsUnicode == "1")
                {
                    currentResponse.ContentEncoding = Encoding.Unicode;
                    UnicodeEncoding uniEncoding = new UnicodeEncoding();
                    byte[] buff = uniEncoding.GetBytes(decodeContent);
                    currentResponse.BinaryWrite(buff);
                }
                else
                {
                    UTF8Encoding utf8Encoding = new UTF8Encoding();
                    byte[] buff = utf8Encoding.GetBytes(decodeContent);
                    currentResponse.ContentEncoding = Encoding.UTF8;
                    currentResponse.BinaryWrite(buff);
                }

                currentResponse.Flush();
            }
        }

        #endregion
    }
}
