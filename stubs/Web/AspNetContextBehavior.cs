// Stands in for IIS's ASP.NET compatibility mode of WCF services (aspNetCompatibilityEnabled), which Mono's WCF does not
// give: it dispatches service operations without HttpContext.Current. This endpoint behaviour hands each operation the
// HttpContext of the request that carried it. Registered in web/web.config as the behaviour extension "aspNetContext".
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;

namespace Stubs.Web
{
    public class AspNetContextBehavior : IEndpointBehavior, IDispatchMessageInspector
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            if (HttpContext.Current != null || OperationContext.Current == null) return null;
            object requestContext = OperationContext.Current.RequestContext;
            object contextInfo = Read(requestContext, "Context");
            HttpContext context = Read(contextInfo, "Source") as HttpContext;
            HttpContext.Current = context;
            return context;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (correlationState != null) HttpContext.Current = null;
        }

        private static object Read(object target, string property)
        {
            PropertyInfo info = target == null ? null : target.GetType().GetProperty(property, Members);
            return info == null ? null : info.GetValue(target, null);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    public class AspNetContextBehaviorElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(AspNetContextBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new AspNetContextBehavior();
        }
    }
}
