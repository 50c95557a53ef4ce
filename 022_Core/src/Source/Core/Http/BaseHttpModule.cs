using System;
using System.Web;

namespace Tridion.Web.UI.Core.Http
{
    /// <summary>
    /// Base class for HTTP modules that handle the BeginRequest and PostAuthenticateRequest events
    /// through an <see cref="HttpContextBase"/>.
    /// </summary>
    public abstract class BaseHttpModule : IHttpModule
    {
        /// <summary>
        /// Subscribes to the application events.
        /// </summary>
        /// <param name="context">The application.</param>
        public void Init(HttpApplication context)
        {
            // Each event wraps the live HttpContext in a new HttpContextWrapper. Overrides
            // therefore work against HttpContextBase and can be given a substitute context in
            // tests.
            context.BeginRequest += delegate(object sender, EventArgs e)
            {
                OnBeginRequest(new HttpContextWrapper(((HttpApplication)sender).Context));
            };
            // Runs after authentication, so overrides see the authenticated user.
            context.PostAuthenticateRequest += delegate(object sender, EventArgs e)
            {
                OnPostAuthenticateRequest(new HttpContextWrapper(((HttpApplication)sender).Context));
            };
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Called when a new http request comes in.
        /// </summary>
        /// <param name="context">The http context object</param>
        public virtual void OnBeginRequest(HttpContextBase context)
        {
        }

        /// <summary>
        /// Called after the request has been authenticated.
        /// </summary>
        /// <param name="context">The http context object</param>
        public virtual void OnPostAuthenticateRequest(HttpContextBase context)
        {
        }
    }
}
