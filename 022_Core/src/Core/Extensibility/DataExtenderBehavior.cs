/*
 * Lets configured data extenders rewrite a WCF operation's inputs and its XML output. Put on a
 * service, the attribute adds itself to each contract operation that has no such attribute of its
 * own. Per operation, it swaps the dispatcher's invoker for a DataExtenderInvoker that wraps the
 * original. On each call the wrapper fills a new PipelineContext with the command, the contract
 * and the named inputs, and runs the request XML through the Pipeline. It then copies the changed
 * parameters back, invokes the real operation and sends a string result through the response side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// WCF behaviour that runs the configured data extenders (<see cref="Pipeline"/>) around a service operation:
    /// the operation name ("command") and the call's parameters go into the <see cref="PipelineContext"/>, the XML
    /// request parameter is processed before the operation and the XML return value after it.
    /// Put on an operation, or on a service class for all its operations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class DataExtenderBehaviorAttribute : Attribute, IOperationBehavior, IServiceBehavior
    {
        public DataExtenderBehaviorAttribute()
        {
            // Set this to false for operations whose string result is not XML, since ReadXml would
            // otherwise parse that string as XML.
            TreatReturnValueAsXml = true;
        }

        /// <summary>When true (the default) a string return value is XML that the data extenders process.</summary>
        public bool TreatReturnValueAsXml { get; set; }

        /// <summary>The name of the string parameter holding the request XML that the data extenders process.</summary>
        public string XmlReaderRequestParameter { get; set; }

        #region IOperationBehavior

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // Prevents one wrapper nesting inside another, which would run the pipeline twice per
            // call.
            if (!(dispatchOperation.Invoker is DataExtenderInvoker))
            {
                dispatchOperation.Invoker = new DataExtenderInvoker(dispatchOperation.Invoker, operationDescription, this);
            }
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        #endregion

        #region IServiceBehavior

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ServiceEndpoint endpoint in serviceDescription.Endpoints)
            {
                foreach (OperationDescription operation in endpoint.Contract.Operations)
                {
                    // An operation's own attribute is kept, so its settings, such as
                    // XmlReaderRequestParameter, take precedence over the service-level instance.
                    if (operation.Behaviors.Find<DataExtenderBehaviorAttribute>() == null)
                    {
                        operation.Behaviors.Add(this);
                    }
                }
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        #endregion

        /// <summary>Runs the pipeline around the operation's own invoker.</summary>
        private class DataExtenderInvoker : IOperationInvoker
        {
            private readonly IOperationInvoker _inner;
            private readonly DataExtenderBehaviorAttribute _behavior;
            private readonly string _command;
            private readonly string _contract;
            private readonly string[] _parameterNames;

            public DataExtenderInvoker(IOperationInvoker inner, OperationDescription operation, DataExtenderBehaviorAttribute behavior)
            {
                _inner = inner;
                _behavior = behavior;
                // For an operation described only by messages, all three can be null, and the
                // names then come from the description.
                MethodInfo method = operation.SyncMethod ?? operation.TaskMethod ?? operation.BeginMethod;
                _command = method != null ? method.Name : operation.Name;
                _contract = method != null ? method.DeclaringType.FullName : operation.DeclaringContract.Name;
                // Out parameters are excluded so the names line up with the dispatcher's inputs
                // array. Without a method, the request body parts in Index order stand in.
                _parameterNames = method != null
                    ? method.GetParameters().Where(p => !p.IsOut).Select(p => p.Name).ToArray()
                    : operation.Messages[0].Body.Parts.OrderBy(p => p.Index).Select(p => p.Name).ToArray();
            }

            public bool IsSynchronous
            {
                get { return true; }
            }

            public object[] AllocateInputs()
            {
                return _inner.AllocateInputs();
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                try
                {
                    return InvokeThroughPipeline(instance, inputs, out outputs);
                }
                catch (Exception e) when (!(e is TargetInvocationException))
                {
                    // a data extender's error, as the operation's own errors come from the inner invoker (Mono's dispatcher answers only these)
                    throw new TargetInvocationException(e);
                }
            }

            private object InvokeThroughPipeline(object instance, object[] inputs, out object[] outputs)
            {
                // Both objects are created per call; the invoker keeps only readonly fields, so
                // concurrent calls share none of this state.
                Pipeline pipeline = new Pipeline();
                PipelineContext context = new PipelineContext();
                // command and command:name carry the same method name.
                context.Parameters["command"] = _command;
                context.Parameters["command:name"] = _command;
                context.Parameters["command:type"] = _contract;
                // The loop is bounded by both lengths: with 3 names and 2 inputs, only 2
                // parameters are copied.
                for (int i = 0; i < _parameterNames.Length && i < inputs.Length; i++)
                {
                    context.Parameters[_parameterNames[i]] = inputs[i];
                }

                // IndexOf gives -1 when XmlReaderRequestParameter is null or names no parameter,
                // which turns off XML request handling.
                int xmlParameter = Array.IndexOf(_parameterNames, _behavior.XmlReaderRequestParameter);
                XmlTextReader request = null;
                // A non-string or empty value leaves request null, yet the pipeline below still
                // runs with it.
                if (xmlParameter >= 0 && !string.IsNullOrEmpty(inputs[xmlParameter] as string))
                {
                    request = new XmlTextReader(new StringReader((string)inputs[xmlParameter]));
                    request.DtdProcessing = DtdProcessing.Prohibit;
                    request.XmlResolver = null;
                }
                request = pipeline.ProcessRequest(request, context);

                // Writes back any values the extenders replaced in the context; a name missing
                // from the context leaves its input unchanged.
                for (int i = 0; i < _parameterNames.Length && i < inputs.Length; i++)
                {
                    object value;
                    if (context.Parameters.TryGetValue(_parameterNames[i], out value))
                    {
                        inputs[i] = value;
                    }
                }
                // This runs after the copy-back, so the pipeline's XML output overrides any
                // context value for that parameter.
                if (xmlParameter >= 0 && request != null)
                {
                    inputs[xmlParameter] = ReadXml(request);
                }

                object result = _inner.Invoke(instance, inputs, out outputs);

                string xml = result as string;
                // Other return types and empty strings pass through unchanged.
                if (_behavior.TreatReturnValueAsXml && !string.IsNullOrEmpty(xml))
                {
                    result = ReadXml(pipeline.ProcessResponse(new XmlTextReader(new StringReader(xml)), context));
                }
                return result;
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                throw new NotSupportedException();
            }

            private static string ReadXml(XmlTextReader reader)
            {
                if (reader == null)
                {
                    return null;
                }
                // Skips the declaration and whitespace; each WriteNode call copies one node with
                // its subtree and advances the reader until EOF.
                reader.MoveToContent();
                StringBuilder xml = new StringBuilder();
                // Omitting the declaration keeps the result a bare fragment, like the string that
                // was parsed.
                using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    while (!reader.EOF)
                    {
                        writer.WriteNode(reader, true);
                    }
                }
                return xml.ToString();
            }
        }
    }
}
