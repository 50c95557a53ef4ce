using System;
using System.Web;
using System.Web.SessionState;

namespace Tridion.SmartTarget.Analytics
{
    public class TrackingRedirect : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            string redirectUrl = context.Request.QueryString["url"];
            string encodedData = context.Request.QueryString["data"];

            if (string.IsNullOrEmpty(redirectUrl))
            {
                return;
            }

            bool tracked = false;
            if (!string.IsNullOrEmpty(encodedData))
            {
                TrackingUrlParameter parameter = new TrackingUrlParameter(redirectUrl);
                if (parameter.Deserialize(encodedData))
                {
                    tracked = true;
                    ExperimentDimensions dimensions = parameter.Dimensions;
            
                    AnalyticsMetaData metaData = AnalyticsMetaData.FromRequest(context.Request, context.Session);
                    // When the visitor takes the browser to an external site, then return using their back button
                    // we don't to count that as another view of the page containing the test
                    metaData["Document-Location"] = metaData["Document-Referrer"];
                    metaData.Remove("Document-Referrer");
            
                    AnalyticsManager analyticsManager = new AnalyticsManager();
                    analyticsManager.TrackConversion(dimensions, metaData);
                }
            }

            // Redirect: to another site only along a tracked link, whose data reads with its url
            Uri target;
            if (tracked || (Uri.TryCreate(context.Request.Url, redirectUrl, out target) && target.Authority == context.Request.Url.Authority))
            {
                context.Response.Redirect(redirectUrl);
            }
        }
        
        public bool IsReusable 
        { 
            get { return true; } 
        }
    }
}
