/*
 * Base ASP.NET page exposing an empty, overridable Page_Init handler for derived pages.
 */
using System;

using System.Web.UI;

namespace Tridion.OutboundEmail.ContentDelivery
{
  public class OutboundEmailPage : Page
  {
    protected virtual void Page_Init(object sender, EventArgs e)
    {
    }
  }
}
