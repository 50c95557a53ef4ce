using System.Web;
using System.Web.SessionState;

namespace Tridion.SmartTarget.Analytics
{
    /// <summary>
    /// Handler for tracked links: records a conversion from the "data" parameter, then redirects to
    /// "url". Session state is needed because the metadata is read from the session.
    /// </summary>
    public class TrackingRedirect : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            string redirectUrl = context.Request.QueryString["url"];
            string encodedData = context.Request.QueryString["data"];

            if (string.IsNullOrEmpty(redirectUrl))
            {
                // Without a target URL nothing is tracked and no redirect is sent.
                return;
            }

            if (!string.IsNullOrEmpty(encodedData))
            {
                // The redirect URL is the salt, so the data decodes only with the URL it was
                // encoded for.
                TrackingUrlParameter parameter = new TrackingUrlParameter(redirectUrl);
                if (parameter.Deserialize(encodedData))
                {
                    ExperimentDimensions dimensions = parameter.Dimensions;
            
                    AnalyticsMetaData metaData = AnalyticsMetaData.FromRequest(context.Request, context.Session);
                    // When the visitor takes the browser to an external site, then return using their back button
                    // we don't to count that as another view of the page containing the test
                    metaData["Document-Location"] = metaData["Document-Referrer"];
                    // Removed so the referrer is not also reported once it has become the
                    // location.
                    metaData.Remove("Document-Referrer");
            
                    AnalyticsManager analyticsManager = new AnalyticsManager();
                    analyticsManager.TrackConversion(dimensions, metaData);
                }
            }

            // Redirect
            context.Response.Redirect(redirectUrl);
        }
        
        public bool IsReusable 
        { 
            get { return true; } 
        }
    }
}
