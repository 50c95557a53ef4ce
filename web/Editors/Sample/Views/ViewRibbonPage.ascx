<%@ Control Language="C#" Inherits="Tridion.Web.UI.Controls.TridionUserControl" %>
<%@ Register TagPrefix="ui" Namespace="Tridion.Web.UI.Controls" Assembly="Backend" %>
<ui:RibbonGroup runat="server" ID="LayoutGroup" Label="Layout">
  <ui:RibbonButton runat="server" ID="ListBtn" Label="List" CommandName="ListView" />
</ui:RibbonGroup>
<%-- a ribbon page holds groups only: an item outside a group is dropped --%>
<ui:RibbonButton runat="server" ID="StrayBtn" Label="Stray" CommandName="Stray" />
<ui:RibbonGroup runat="server" ID="ZoomGroup" Label="Zoom">
  <ui:RibbonButton runat="server" ID="ZoomBtn" Label="Zoom" CommandName="Zoom" />
</ui:RibbonGroup>
