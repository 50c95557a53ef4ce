/*
 * Runs the registered data extenders over an XML reader before and after a service operation. The
 * constructor loads the extender list once, and the public ProcessRequest and ProcessResponse find
 * the calling method from the stack. They copy its name, declaring type and argument values into a
 * shared PipelineContext, then chain every extender over the reader. Finally they return a
 * dictionary holding the resulting reader and each argument value read back from the context. The
 * internal overloads do the chaining itself: each extender gets the reader returned by the one
 * before it.
 */
using System;
using System.Collections.Generic;
using Tridion.Web.UI.Core.Common;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Logging;
using System.Linq;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// This class is deprecated. The message routing functionality is not needed with WCF behaviors. 
    /// </summary>
    public class Pipeline
    {
        /// <summary>
        /// Filled once in the constructor; the order of this list is the order in which extenders
        /// run in both directions.
        /// </summary>
        private List<DataExtender> _extenders = new List<DataExtender>();
        /// <summary>
        /// One context is shared by every call on this instance, and SetParameters merges rather
        /// than replaces, so keys from an earlier call stay present unless the next call overwrites
        /// them.
        /// </summary>
        private PipelineContext pipelinecontext = new PipelineContext();
        
        /// <summary>
        /// Constructs a new pipeline.
        /// </summary>
        public Pipeline()
        {
            Dictionary<string, object> UserData = new Dictionary<string, object>();
            // No owner control is given; this ExtensionContext constructor takes the editor name
            // from the current HTTP context.
            ExtensionContext context = new ExtensionContext(null, UserData);
            _extenders = ExtensionManager.GetDataExtenderExtensions(context);
        }

        /// <summary>
        /// Provides a collection of registered data extenders.
        /// </summary>
        public List<DataExtender> Extensions
        {
            get { return _extenders; }
        }

        #region Public Process Methods

        /// <summary>
        /// Prepares incoming data as required by the code that executes server-side logic.
        /// </summary>
        /// <param name="input">An instance of <see cref="XmlReader"/> to process.</param>
        /// <param name="methodParameterValues">The list of parameters passed to the service operation.</param>
        /// <returns>A dictionary of data for the next data extender or execution code to process.</returns>
        [Obsolete("This method should not be called anymore.\r\nInstead of implementing the DataExtender functionality yourself by creating the Pipeline/PipelineContext instances and calling the 'ProcessRequest' method you should\r\nannotate your WCF operation with the 'DataExtenderBehavior' attribute")]
        public Dictionary<string, object> ProcessRequest(XmlTextReader input, params object[] methodParameterValues)
        {
            // Find current method's name
            StackTrace stackTrace = new StackTrace(false);
            // Frame 0 is this method, so frame 1 is the operation that called it; its name,
            // declaring type and parameter list drive all of the mapping below.
            StackFrame stackFrame = stackTrace.GetFrame(1);
            MethodBase desiredInterfaceMethodBase = stackFrame.GetMethod();

            Dictionary<string, object> pipelineParameters = new Dictionary<string, object>();
            // "command:name" and "command" both receive the method name; "command:type" gets the
            // full name of the declaring type.
            pipelineParameters.Add("command:name", desiredInterfaceMethodBase.Name);
            pipelineParameters.Add("command:type", desiredInterfaceMethodBase.DeclaringType.FullName);
            pipelineParameters.Add("command", desiredInterfaceMethodBase.Name);
            // Map real method parameters to pipeline parameters
            foreach (ParameterInfo pi in desiredInterfaceMethodBase.GetParameters())
            {
                // With no argument array, every declared parameter of the caller is still added to
                // the context, with a null value.
                if (methodParameterValues == null)
                {
                    pipelineParameters.Add(pi.Name, null);
                }
                else
                {
                    if (methodParameterValues.Count() == 0)
                    {
                        pipelineParameters.Add(pi.Name, null);
                    }
                    else
                    {
                        // Values are matched by declared position: a caller Foo(string id, int n)
                        // passing ("a", 3) yields id = "a" and n = 3.
                        pipelineParameters[pi.Name] = methodParameterValues[pi.Position];
                    }
                }
            }
            pipelinecontext.SetParameters(pipelineParameters);
            // The second argument is a PipelineContext, so this resolves to the internal overload
            // that chains the extenders.
            XmlTextReader extenderResult = ProcessRequest(input, pipelinecontext);
            if (extenderResult != null)
            {
                try
                {
                    // Moves the reader to its first content node; any exception from this is
                    // ignored and the reader is returned as it is.
                    extenderResult.MoveToContent();
                }
                catch
                {
                }
            }

            // and then map pipeline parameters back to command parameters
            Dictionary<string, object> result = new Dictionary<string, object>();
            // The same reader object is stored under both "command:reader" and "reader".
            result.Add("command:reader", extenderResult);
            result.Add("reader", extenderResult);
            foreach (ParameterInfo pi in desiredInterfaceMethodBase.GetParameters())
            {
                // Values are read back from the context, so an extender that changed a parameter
                // there replaces the caller's original argument.
                result[pi.Name] = pipelinecontext.Parameters[pi.Name];
            }

            return result;
        }



        /// <summary>
        /// Prepares the outgoing data from WCF service methods for data extenders.
        /// </summary>
        /// <param name="input">An instance of <see cref="XmlReader"/> to process.</param>
        /// <param name="methodParameterValues">The list of parameters passed to the service operation.</param>
        [Obsolete("This method should not be called anymore.\r\nInstead of implementing the DataExtender functionality yourself by creating the Pipeline/PipelineContext instances and calling the 'ProcessResponse' method you should\r\nannotate your WCF operation with the 'DataExtenderBehavior' attribute")]
        public Dictionary<string, object> ProcessResponse(XmlTextReader input, params object[] methodParameterValues)
        {
            // Find current method's name
            StackTrace stackTrace = new StackTrace(false);
            // Same caller lookup and parameter mapping as ProcessRequest, but the extenders'
            // ProcessResponse methods are chained.
            StackFrame stackFrame = stackTrace.GetFrame(1);
            MethodBase desiredInterfaceMethodBase = stackFrame.GetMethod();

            Dictionary<string, object> pipelineParameters = new Dictionary<string, object>();
            pipelineParameters.Add("command:name", desiredInterfaceMethodBase.Name);
            pipelineParameters.Add("command:type", desiredInterfaceMethodBase.DeclaringType.FullName);
            pipelineParameters.Add("command", desiredInterfaceMethodBase.Name);

            // Map real method parameters to pipeline parameters
            foreach (ParameterInfo pi in desiredInterfaceMethodBase.GetParameters())
            {
                if (methodParameterValues == null)
                {
                    pipelineParameters.Add(pi.Name, null);
                }
                else
                {
                    if (methodParameterValues.Count() == 0)
                    {
                        pipelineParameters.Add(pi.Name, null);
                    }
                    else
                    {
                        pipelineParameters[pi.Name] = methodParameterValues[pi.Position];
                    }
                }
            }
            pipelinecontext.SetParameters(pipelineParameters);

            // Chains every extender's ProcessResponse over the outgoing reader with the merged
            // context.
            XmlTextReader extenderResult = ProcessResponse(input, pipelinecontext);
            if (extenderResult != null)
            {
                try
                {
                    extenderResult.MoveToContent();
                }
                catch
                {
                }
            }

            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("command:reader", extenderResult);
            result.Add("reader", extenderResult);

            // and then map pipeline parameters back to command parameters
            foreach (ParameterInfo pi in desiredInterfaceMethodBase.GetParameters())
            {
                result[pi.Name] = pipelinecontext.Parameters[pi.Name];
            }

            return result;
        }
        #endregion

        #region Internal Process Methods

        internal XmlTextReader ProcessRequest(XmlTextReader reader, PipelineContext context)
        {
            // With an empty extender list the input reader comes back unchanged; a null returned
            // by one extender is passed on to the next.
            _extenders.ForEach(delegate(DataExtender extender)
            {
                try
                {
                    reader = extender.ProcessRequest(reader, context);
                    if (reader != null)
                    {
                        try
                        {
                            // Failures while positioning the reader are ignored so that the next
                            // extender still receives it.
                            reader.MoveToContent();
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged, so a failing extender stops the
                    // remaining ones and reaches the caller.
                    throw;
                }
            });
            return reader;
        }

        internal XmlTextReader ProcessResponse(XmlTextReader reader, PipelineContext context)
        {
            // Response chaining mirrors ProcessRequest: list order, each extender consuming the
            // previous extender's reader.
            _extenders.ForEach(delegate(DataExtender extender)
            {
                try
                {
                    reader = extender.ProcessResponse(reader, context);
                    if (reader != null)
                    {
                        try
                        {
                            reader.MoveToContent();
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            });
            return reader;
        }
        #endregion
    }
}
