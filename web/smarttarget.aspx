<%@ Page Language="C#" %>
<%@ Register TagPrefix="smarttarget" Namespace="Tridion.SmartTarget.Web.UI" Assembly="Backend" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // ?terms=...: search terms set by the page instead of the Search control's parameter
        if (Request.QueryString["terms"] != null) query.SetSearchTerms(Request.QueryString["terms"]);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>SmartTarget</title></head>
<body>
<smarttarget:Query ID="query" runat="server" Publication="tcm:0-5-1" PageId="tcm:5-10-64" SiteEditTagName="div">
  <smarttarget:Promotions runat="server" Region="Top" MaxItems="3">
    <ItemTemplate>
      <div class="promotion" id="<%# Eval("PromotionId") %>"><h2><%# Eval("Title") %></h2><p><%# Eval("Slogan") %></p>
        <smarttarget:PromotionalItems runat="server">
          <ItemTemplate><a href="/article.aspx?id=<%# Eval("ComponentUriAsString") %>" class="item"><%# Eval("ComponentUriAsString") %></a></ItemTemplate>
        </smarttarget:PromotionalItems>
      </div>
    </ItemTemplate>
    <FallbackContent><p class="fallback">Nothing promoted at the top.</p></FallbackContent>
  </smarttarget:Promotions>
  <smarttarget:Promotions runat="server" Region="Sidebar">
    <ItemTemplate>
      <div class="promotion" id="<%# Eval("PromotionId") %>">
        <smarttarget:PromotionalItems runat="server">
          <ItemTemplate><a href="/article.aspx?id=<%# Eval("ComponentUriAsString") %>" class="item"><%# Eval("ComponentUriAsString") %></a></ItemTemplate>
        </smarttarget:PromotionalItems>
      </div>
    </ItemTemplate>
    <FallbackContent><p class="fallback">Nothing promoted in the sidebar.</p></FallbackContent>
  </smarttarget:Promotions>
  <smarttarget:Promotions runat="server" Region="Footer">
    <ItemTemplate><div class="promotion" id="<%# Eval("PromotionId") %>"></div></ItemTemplate>
    <FallbackContent><p class="fallback">Nothing promoted in the footer.</p></FallbackContent>
  </smarttarget:Promotions>
  <smarttarget:Search runat="server" Type="Parameter" Value="q" />
  <smarttarget:Attribute runat="server" Name="color" Operator="any">
    <smarttarget:Value runat="server">red</smarttarget:Value>
    <smarttarget:Value runat="server">blue</smarttarget:Value>
  </smarttarget:Attribute>
  <smarttarget:Items runat="server" MaxItems="2">
    <HeaderTemplate><ul class="items" data-total="<%# ((Tridion.SmartTarget.Web.UI.Items)Container.Parent).ItemsTotalCount %>"></HeaderTemplate>
    <ItemTemplate><li><%# Eval("ComponentUriAsString") %></li></ItemTemplate>
    <FooterTemplate></ul></FooterTemplate>
  </smarttarget:Items>
</smarttarget:Query>
</body>
</html>
