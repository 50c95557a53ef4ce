/*
 * Relays a batch of JSON invocations from a browser to WCF services on the same host and returns
 * all results in one response. Invoke reads the caller's credentials and the single sign-on, CSRF
 * and cookie headers on the request thread. It builds one PropagatedWebserviceCallInfo per
 * invocation and queues each on the thread pool. ProcessWebServiceCall builds the outgoing message
 * with BuildPropagationMessage, opens a channel with buildCommunicationChannel, sends the message
 * and stores the reply or the exception in its entry. A shared counter and an event let Invoke
 * wait for every entry, then map each one to an InvocationResult in the original order.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using Tridion.Configuration;
using Tridion.Security.Configuration;
namespace Tridion.Web.UI.Core
{
	#region Communicator service class definition

	[ServiceContract(Namespace = "http://Tridion/Web/UI/Core", Name = "Communicator")]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
	public class Communicator
	{
		/// <summary>
		/// Count of unfinished invocations, decremented with Interlocked by workers and by the
		/// rejection path in Invoke; whichever decrement reaches zero signals _doneEvent.
		/// </summary>
		private int _remainingCalls;
		/// <summary>
		/// Created unsignalled; Invoke blocks on it until the last invocation has finished.
		/// </summary>
		private readonly ManualResetEvent _doneEvent = new ManualResetEvent(false);

		#region service method definition

		/// <summary>
		/// Result i always belongs to invocation i. An empty array returns an empty result array at
		/// once, without reading the request or waiting.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST",
			RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		public InvocationResult[] Invoke(Invocation[] invocations)
		{
			InvocationResult[] invocationResults = new InvocationResult[invocations.Length];
			if (invocations.Length > 0)
			{
				// Set before any work is queued, so a fast worker cannot bring the counter to zero
				// while entries are still being added.
				_remainingCalls = invocations.Length;
				PropagatedWebserviceCallInfo[] webServices = new PropagatedWebserviceCallInfo[invocations.Length];
				var process = new WaitCallback(ProcessWebServiceCall);
				// All request data is read here on the request thread and copied into each entry,
				// so workers never need the HttpContext.
				var context = HttpContext.Current;
				var request = context.Request;

				// Get credentials from the existing context
				ClientCredentials credentials = null;
				WindowsIdentity logonUserIdentity = null;
				string usernameHeaderName = null;
				string usernameHeaderValue = null;
				string csrfHeaderValue = null;
				string cookieValue = null;


				HttpClientCredentialType credentialType;
				string authValue = request.Headers["Authorization"];
				// A Basic Authorization header wins and its credentials are forwarded. Otherwise
				// the IIS logon identity is used for Windows authentication, with delegation and
				// NTLM allowed. With neither, the call goes out without credentials.
				if (!string.IsNullOrEmpty(authValue) && authValue.StartsWith("Basic", true, System.Globalization.CultureInfo.CurrentUICulture))
				{
					credentialType = HttpClientCredentialType.Basic;
					credentials = Utils.GetClientCredentialsFromBasicAuthHeader();
				}
				else
				{
					logonUserIdentity = request.LogonUserIdentity;
					if (logonUserIdentity != null)
					{
						credentialType = HttpClientCredentialType.Windows;
						credentials = new ClientCredentials();
						credentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Delegation;
						credentials.Windows.AllowNtlm = true;
					}
					else
					{
						credentialType = HttpClientCredentialType.None;
					}
				}
				SecurityConfiguration securityConfiguration = Tridion.Configuration.ConfigurationManager.GetSection<SecurityConfiguration>(SecurityConfiguration.SectionName);
				// The single sign-on header value is forwarded only when a header name is
				// configured.
				usernameHeaderName = securityConfiguration.SingleSignOn.UserNameHeader;
				if (!String.IsNullOrEmpty(usernameHeaderName))
				{
					usernameHeaderValue = request.Headers[usernameHeaderName];
				}
				// The CSRF token and the raw Cookie header are copied as-is and re-added to each
				// outgoing request in BuildPropagationMessage.
				csrfHeaderValue = request.Headers[ConfigurationManager.CsrfTokenHeaderName];
				cookieValue = request.Headers["Cookie"];

				// If set, change the target URL to another server I.E. the COM+ server
				string prefixUrl = System.Configuration.ConfigurationManager.AppSettings["Tridion.WCF.RedirectTo"];
				string url = "http://" + (!string.IsNullOrEmpty(prefixUrl) ? prefixUrl : request.Url.Authority);

				int count = 0;
				foreach (Invocation invocation in invocations)
				{
					PropagatedWebserviceCallInfo entry = new PropagatedWebserviceCallInfo();
					string targetUrl = url + invocation.Url;

					WebRequestInfo information = new WebRequestInfo{
						url = targetUrl,
						endpointUrl =  targetUrl.Substring(0, targetUrl.LastIndexOf(".svc") + 4),
						body = invocation.Body,
						httpVerb = invocation.HttpVerb
					};

					entry.RequestInfo = information;
					entry.incomingAddress = OperationContext.Current.Channel.LocalAddress.Uri.ToString();
					entry.identity = logonUserIdentity;
					entry.credentialType = credentialType;
					entry.credentials = credentials;
					entry.ssoHeaderName = usernameHeaderName;
					entry.ssoHeaderValue = usernameHeaderValue;
					entry.csrfHeaderValue = csrfHeaderValue;
					entry.cookieValue = cookieValue;
					
					webServices[count] = entry;
					// Only targets with the base URL's authority are run. Others get an
					// ArgumentException and still count down, so the wait below cannot hang on
					// them.
					if (IsSameAuthority(url, targetUrl))
					{
						ThreadPool.QueueUserWorkItem(process, entry);
					}
					else
					{
						entry.OccuredException = new ArgumentException("The invocation URL does not address the service host.");
						if (Interlocked.Decrement(ref _remainingCalls) == 0)
						{
							_doneEvent.Set();
						}
					}
					++count;
				}
				// Returns once the last worker or rejection has brought the counter to zero.
				_doneEvent.WaitOne();
				count = 0;
				foreach (PropagatedWebserviceCallInfo entry in webServices)
				{
					InvocationResult invocationResult = new InvocationResult();
					// A reply maps to its HTTP status code, a jsonerror flag from its response
					// header, and its body re-serialized as JSON text.
					if (entry.ResponseMessage != null)
					{
						var httpResponse = entry.ResponseMessage.Properties[HttpResponseMessageProperty.Name] as HttpResponseMessageProperty;
						invocationResult.StatusCode = Convert.ToInt32(httpResponse.StatusCode);
						invocationResult.JsonError = httpResponse.Headers["jsonerror"] == "true";
						using (MemoryStream stream = new MemoryStream())
						{
							using (StreamReader streamReader = new StreamReader(stream))
							{
								using (XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter(stream))
								{
									// The message is written through a JSON writer into memory,
									// flushed and rewound to position 0, and then read back as a
									// string.
									entry.ResponseMessage.WriteMessage(writer);
									writer.Flush();
									stream.Position = 0; // basically rewind
									invocationResult.Body = streamReader.ReadToEnd();
								}
							}
						}
					}
					else if (entry.OccuredException != null)
					{
						// A failed or rejected call becomes a 500 whose JSON body holds the
						// message and the stack trace, each passed through
						// Utils.GetJavascriptString before being placed inside the quotes.
						invocationResult.StatusCode = Convert.ToInt32(HttpStatusCode.InternalServerError);
						invocationResult.JsonError = true;

						// if a WCF server code throws an exception, the client code will see a FaultException from the WCF framework (in .NET 4.0).
						// The InnerException is the exception that was thrown in the WCF server code.
						Exception exceptionToHandle = entry.OccuredException.InnerException ?? entry.OccuredException;
						invocationResult.Body =
							String.Format("{{\"Message\":\"{0}\", \"StackTrace\":\"{1}\"}}", Utils.GetJavascriptString(exceptionToHandle.Message),
								Utils.GetJavascriptString(exceptionToHandle.StackTrace));
					}
					invocationResults[count++] = invocationResult;
				}
			}
			return invocationResults;
		}

		private static bool IsSameAuthority(string baseUrl, string targetUrl)
		{
			Uri baseUri;
			Uri targetUri;
			return Uri.TryCreate(baseUrl, UriKind.Absolute, out baseUri)
				&& Uri.TryCreate(targetUrl, UriKind.Absolute, out targetUri)
				&& string.Equals(baseUri.Authority, targetUri.Authority, StringComparison.OrdinalIgnoreCase);
		}
		#endregion
		#region process web service call and return result.
		/// <summary>
		/// Thread-pool callback for one entry. Any exception from building, connecting or sending
		/// is stored in OccuredException instead of being thrown, and the counter is decremented
		/// after cleanup.
		/// </summary>
		private void ProcessWebServiceCall(object state)
		{
			PropagatedWebserviceCallInfo webServiceInfo = state as PropagatedWebserviceCallInfo;

			WindowsImpersonationContext windowsIdenWithoutTPU = null;

			IRequestChannel targetChannel = null;
			try
			{

				// Construct the stateMessage to be sent to target WCF service
				Message requestMessageForTargetWebserive = BuildPropagationMessage(webServiceInfo);

				// Impersonates only an authenticated, non-anonymous Windows identity. This happens
				// before the channel is built, so opening the channel and sending run as that
				// caller.
				if (webServiceInfo.identity != null && !webServiceInfo.identity.IsAnonymous && webServiceInfo.identity.IsAuthenticated)
				{
					windowsIdenWithoutTPU = webServiceInfo.identity.Impersonate();
				}

				// Build the communication channel with target endpoint
				targetChannel = buildCommunicationChannel(webServiceInfo);

				// send the stateMessage to target WCF service
				webServiceInfo.ResponseMessage = targetChannel.Request(requestMessageForTargetWebserive);
			}
			catch (Exception e)
			{
				webServiceInfo.OccuredException = e;
			}
			finally
			{
				// The channel is closed before impersonation is undone, so closing still runs
				// under the caller's identity.
				if (targetChannel != null)
				{
					// CommunicationObject.Close() can throw a number of exceptions, the subsequent call to Abort guarantees that targetChannel's resources are released.
					try
					{
						targetChannel.Close();
					}
					catch
					{
						targetChannel.Abort();
					}
					targetChannel = null;
				}
				if (windowsIdenWithoutTPU != null)
				{
					windowsIdenWithoutTPU.Undo();
					windowsIdenWithoutTPU = null;
				}
			}

			// Placed after the finally block, so success and failure both count toward ending
			// Invoke's wait.
			if (Interlocked.Decrement(ref _remainingCalls) == 0)
			{
				_doneEvent.Set();
			}
		}
		#endregion

		#region build propagation message to sent to target endpoint.
		/// <summary>
		/// <para> Creates the message to be propagated to target webservice operation </para>
		/// </summary>   
		private static Message BuildPropagationMessage(PropagatedWebserviceCallInfo pWebCallInfo)
		{
			Message stateMessage;
			
			// A non-empty body is parsed from JSON; an empty body gives a bodiless message. Accept
			// and a JSON content type are always set, the SSO, CSRF and Cookie headers only when
			// present, and the original HTTP verb is kept. Any failure is rethrown wrapped, with
			// the cause as its inner exception.
			try
			{
				var requestBody = pWebCallInfo.RequestInfo.body;
				if (!String.IsNullOrEmpty(requestBody))
				{
					// The body becomes UTF-16 bytes, an encoding the JSON reader detects from the
					// bytes. Max quotas lift the reader's size limits.
					Byte[] bytes = Encoding.Unicode.GetBytes(requestBody);
					XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(bytes, XmlDictionaryReaderQuotas.Max);

					stateMessage = Message.CreateMessage(MessageVersion.None, "", reader);
				}
				else
				{
					stateMessage = Message.CreateMessage(MessageVersion.None, "");
				}

				HttpRequestMessageProperty requestProperty = new HttpRequestMessageProperty();
				requestProperty.Headers.Add(HttpRequestHeader.Accept, "*/*");
				requestProperty.Headers.Add(HttpRequestHeader.ContentType, "application/json; charset=utf-8");
				if (!String.IsNullOrEmpty(pWebCallInfo.ssoHeaderName))
				{
					requestProperty.Headers.Add(pWebCallInfo.ssoHeaderName, pWebCallInfo.ssoHeaderValue);
				}
				if (!String.IsNullOrEmpty(pWebCallInfo.csrfHeaderValue))
				{
					requestProperty.Headers.Add(ConfigurationManager.CsrfTokenHeaderName, pWebCallInfo.csrfHeaderValue);
				}
				if (!String.IsNullOrEmpty(pWebCallInfo.cookieValue))
				{
					requestProperty.Headers.Add("Cookie", pWebCallInfo.cookieValue);
				}

				// use the HTTP method of the original invocation
				requestProperty.Method = pWebCallInfo.RequestInfo.httpVerb;
				stateMessage.Properties[HttpRequestMessageProperty.Name] = requestProperty;

				// Marks the body as JSON, so the web encoder writes it as JSON rather than XML.
				WebBodyFormatMessageProperty webBodyProperty = new WebBodyFormatMessageProperty(WebContentFormat.Json);
				stateMessage.Properties[WebBodyFormatMessageProperty.Name] = webBodyProperty;

				// The full URL, including the operation path, is the destination, while the
				// channel itself is opened on the .svc endpoint.
				stateMessage.Headers.To = new Uri(pWebCallInfo.RequestInfo.url);
			}
			catch (Exception e)
			{
				throw new Exception("Failed creating the propagation message", e);
			}
			return stateMessage;
		}
		#endregion

		#region build communication channel with target endpoint
		/// <summary>
		/// <para> Creates the communication channel to target endpoint </para>
		/// </summary>   
		private static IRequestChannel buildCommunicationChannel(PropagatedWebserviceCallInfo pWebCallInfo)
		{
			IChannelFactory<IRequestChannel> requestChannelFactory = null;
			IRequestChannel requestChannel = null;

			try
			{
				// create a binding to connect with the remote webservice
				WebHttpBinding requestBinding;
				// A named WebHttpBinding configuration from appSettings is used when set.
				// Otherwise the defaults use the system proxy, bypass it for local addresses and
				// accept replies up to 2097152 bytes (2 MB).
				string bindingConfigurationName = System.Configuration.ConfigurationManager.AppSettings["Tridion.WCF.RedirectWebHttpBindingConfiguration"];
				if (!string.IsNullOrEmpty(bindingConfigurationName))
				{
					requestBinding = new WebHttpBinding(bindingConfigurationName);
				}
				else
				{
					// If there is no special config provided then we use built-in defaults
					requestBinding = new WebHttpBinding();
					requestBinding.UseDefaultWebProxy = true;
					requestBinding.BypassProxyOnLocal = true;
					requestBinding.MaxReceivedMessageSize = 2097152;
				}

				// Basic and Windows credentials travel over plain HTTP with
				// TransportCredentialOnly; any other type, including None, disables transport
				// security.
				requestBinding.Security.Mode = pWebCallInfo.credentialType == HttpClientCredentialType.Basic || pWebCallInfo.credentialType == HttpClientCredentialType.Windows ? WebHttpSecurityMode.TransportCredentialOnly : WebHttpSecurityMode.None;
				requestBinding.Security.Transport.ClientCredentialType = pWebCallInfo.credentialType;

				// establish the credentials to call the remote WCF webservice
				BindingParameterCollection bindingParameterCollection = new BindingParameterCollection();
				// The ClientCredentials shared by the whole batch, null when no credential type
				// was found, is passed to the factory as a binding parameter.
				bindingParameterCollection.Add(pWebCallInfo.credentials);

				// construct a channel to remote webservice
				requestChannelFactory = requestBinding.BuildChannelFactory<IRequestChannel>(bindingParameterCollection);
				requestChannelFactory.Open();

				EndpointAddress endpointAddress = new EndpointAddress(pWebCallInfo.RequestInfo.endpointUrl);
				requestChannel = requestChannelFactory.CreateChannel(endpointAddress);
				// Each channel owns its factory: when the channel closes, its factory is aborted
				// too.
				requestChannel.Closed += delegate { requestChannelFactory.Abort(); };
				requestChannel.Open();
			}
			catch (Exception e)
			{
				// On failure, the channel is closed (or aborted if closing throws) and the factory
				// is aborted, so nothing stays open. The wrapped error then reaches
				// ProcessWebServiceCall's catch.
				try
				{
					if (requestChannel != null)
					{
						requestChannel.Close();
					}
				}
				catch
				{
					requestChannel.Abort();
				}
				requestChannel = null;
				if (requestChannelFactory != null)
				{
					requestChannelFactory.Abort();
				}

				throw new Exception("Fail creating the channel to the underlying service endpoint", e);
			}
			return requestChannel;
		}
		#endregion

	}
	#endregion

	#region user defined datatypes and enumeration
	/// <summary>
	/// JSON data contract for one request. url, httpVerb and body are data members, while
	/// endpointUrl is filled in by Invoke.
	/// </summary>
	[DataContract(Namespace = "", Name = "root")]
	public class WebRequestInfo
	{
		public WebRequestInfo()
		{
		}

		public WebRequestInfo(WebRequestInfo info)
		{
			httpVerb = info.httpVerb;
			body = info.body;
			endpointUrl = info.endpointUrl;
			url = info.url;
		}

		[DataMember(Name = "url")]
		public String url;

		[DataMember(Name = "httpVerb")]
		public String httpVerb;

		[DataMember(Name = "body")]
		public String body;

		//by making it OptionalField and not requiring it in the constructor, the WebRequestInfo type
		//can be passed to the client still, making the client code not break.
		[OptionalField()] 
		public String endpointUrl;
	}

	/// <summary>
	/// Per-invocation state shared by Invoke and one worker. Invoke fills the request and
	/// credential fields before queueing, the worker sets ResponseMessage or OccuredException, and
	/// Invoke reads them only after the wait.
	/// </summary>
	internal class PropagatedWebserviceCallInfo
	{
		//errorType takes care of the depth that the error is   
		internal enum errorType
		{
			None, FailedOnSubService, FailedOnSubServiceCall, FailedParsingInput, FailedCreatingOutput, FailedParsingResponse
		};

		internal errorType FailureType;

		internal WebRequestInfo RequestInfo;

		internal Exception OccuredException;
		internal Message ResponseMessage;
		internal string incomingAddress;

		// credential fields
		internal WindowsIdentity identity;
		internal HttpClientCredentialType credentialType;
		internal ClientCredentials credentials;
		internal string ssoHeaderName;
		internal string ssoHeaderValue;
		internal string csrfHeaderValue;
		internal string cookieValue;

		internal PropagatedWebserviceCallInfo()
		{
			FailureType = errorType.None;
			ResponseMessage = null;
			OccuredException = null;
		}
	}
	#endregion
}
