<%@ Page Language="C#" Inherits="Tridion.OutboundEmail.ContentDelivery.OutboundEmailPage" %>
<%@ Import Namespace="Tridion.OutboundEmail.ContentDelivery.Tracking" %>
<%-- Outbound Email tracking page: a=O|L|b (open, link, binary), p=the tracking parameter; records the action
     in Audience Manager and redirects to the open image, the link or the error page. --%>
<script runat="server">
    protected override void Page_Init(object sender, EventArgs e)
    {
        using (var handler = new Handler(Request))
        {
            Response.Redirect(handler.Url, false);
        }
    }
</script>
