// Stands in for two things .NET's WCF gives the JSON services of web/ (webHttpBinding, no session) that Mono's does not:
// - an instance per call: Mono pools a PerSession service's instance under the channel's session id, which is null
//   without a session, so every request shares one instance (the Communicator's "done" event stays set after its
//   first batch, and a batched call back into it waits on the busy instance until it times out);
// - the Content-Type a caller sets in its HttpRequestMessageProperty (the Communicator forwards each call as
//   application/json): Mono's client channel drops it and sends "application/xml" with the JSON body, which the service
//   fails to read as XML and never answers; here an XML-typed body is read as JSON (Mono's config cannot set
//   webHttpBinding's contentTypeMapper).
// An endpoint behaviour, registered in web/web.config as the behaviour extension "perCallJson".
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Stubs.Wcf
{
    public class PerCallJsonBehavior : WebContentTypeMapper, IEndpointBehavior
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            return contentType.StartsWith("application/xml") || contentType.StartsWith("application/json") ? WebContentFormat.Json : WebContentFormat.Raw;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            ((WebHttpBinding)endpoint.Binding).ContentTypeMapper = this;
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.InstanceContextProvider = null; // a new instance context per request
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    public class PerCallJsonBehaviorElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(PerCallJsonBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new PerCallJsonBehavior();
        }
    }
}
