// Stands in for the JSON request wrapping that IIS-hosted Web UI services get from enableWebScript, which Mono's WCF
// does not read (neither enableWebScript nor a wrapped webHttp request): operations with several parameters take a
// JSON object {"parameter": value, ...}. An endpoint behaviour over webHttp, registered in web/web.config as the
// behaviour extension "wrappedJson"; replies stay as webHttp writes them.
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml.Linq;

namespace Stubs.Wcf
{
    public class WrappedJsonBehavior : WebHttpBehavior
    {
        // webHttp refuses operations with several body parts, which the wrapped request below carries
        public override void Validate(ServiceEndpoint endpoint)
        {
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new WrappedJsonRequestFormatter(operationDescription);
        }

        private class WrappedJsonRequestFormatter : IDispatchMessageFormatter
        {
            private readonly MessagePartDescription[] _parts;

            public WrappedJsonRequestFormatter(OperationDescription operation)
            {
                _parts = operation.Messages[0].Body.Parts.OrderBy(p => p.Index).ToArray();
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                if (message.IsEmpty) return;
                XElement body;
                using (var reader = message.GetReaderAtBodyContents())
                {
                    body = XElement.Load(reader);
                }
                for (int i = 0; i < _parts.Length; i++)
                {
                    XElement value = body.Elements().FirstOrDefault(e => e.Name.LocalName == _parts[i].Name);
                    if (value != null && (string)value.Attribute("type") != "null")
                    {
                        parameters[i] = new DataContractJsonSerializer(_parts[i].Type).ReadObject(value.CreateReader(), false);
                    }
                }
            }

            public Message SerializeReply(System.ServiceModel.Channels.MessageVersion messageVersion, object[] parameters, object result)
            {
                throw new NotSupportedException();
            }
        }
    }

    public class WrappedJsonBehaviorElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(WrappedJsonBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new WrappedJsonBehavior();
        }
    }
}
