using System;
using System.Web;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// This class is used to make an image that has been saved on the
    /// Tridion web server available as a static resouce. This provides a link
    /// which is used by the client UI to provide a preview.
    /// </summary>
    public class UploadedFileProvider : IHttpHandler
    {

        #region IHttpHandler Members

        /// <summary>
        /// When implemented by a class, enables a server to support stateless HTTP requests.
        /// </summary>
        /// <value></value>
        /// <returns>true if the managed HTTP handler is reusable; otherwise, false. In some cases this is false, for example, the <see cref="T:System.Web.UI.PageHandlerFactory"/> object, which represents a page produced by an ASP.NET Web page (.aspx file), sets the IsReusable property to false because the page is not reusable.</returns>
        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// Presents a document for the client.
        /// </summary>
        /// <param name="context">An <see cref="T:System.Web.HttpContext"/> object that provides references to the intrinsic server objects (for example, Request, Response, Session, and Server) used to service HTTP requests. </param>
        public void ProcessRequest(HttpContext context)
        {
            string fileName = context.Request.QueryString["fileName"];
            // A missing or empty fileName gives an empty response.
            if (!string.IsNullOrEmpty(fileName))
            {
                // The name is resolved through Utils.GetUserUploadFileName before reading.
                string filename = Utils.GetUserUploadFileName(fileName);
                byte[] imageData = new byte[0];
                // Read failures leave imageData empty, so a missing or unreadable file gives an
                // empty response rather than an error.
                try
                {
                    imageData = System.IO.File.ReadAllBytes(filename);
                }
                catch (Exception)
                { 
                    //The file could not be read. do nothing.
                }

                if (imageData.Length > 0)
                {
                    context.Response.BinaryWrite(imageData);
                    // Always reported as PNG, regardless of the file's actual format.
                    context.Response.ContentType = "image/png";
                }
            }
        }

        #endregion
    }
}
