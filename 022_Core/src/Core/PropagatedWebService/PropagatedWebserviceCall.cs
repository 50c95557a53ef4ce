/*
 * Delegate signature: takes a WCF Message and an executeAsync flag, returns
 * PropagatedWebserviceCallInfo.
 */
using System.ServiceModel.Channels;

namespace Tridion.Web.UI.Core
{
    internal delegate PropagatedWebserviceCallInfo PropagatedWebserviceCall(Message input, bool executeAsync);
}
