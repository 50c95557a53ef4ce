<%@ Page Language="C#" Inherits="Tridion.Web.UI.Controls.TridionPage" %>
<%@ Register TagPrefix="c" Namespace="Tridion.Web.UI.Core.Controls" Assembly="Backend" %>
<%@ Register TagPrefix="ui" Namespace="Tridion.Web.UI.Controls" Assembly="Backend" %>
<!DOCTYPE html>
<html>
<head>
  <title>Sample</title>
  <c:TridionManager runat="server" Editor="Sample">
    <dependencies runat="server">
      <dependency runat="server">Sample.Editor</dependency>
    </dependencies>
  </c:TridionManager>
  <link rel="stylesheet" href="Default.aspx?mode=css" />
  <script type="text/javascript" src="/Core/Resources.axd?cnt=core"></script>
  <script type="text/javascript" src="/Core/Resources.axd?cnt=config"></script>
  <script type="text/javascript" src="Default.aspx?mode=js"></script>
</head>
<body>
  <div id="Dashboard"></div>
  <ui:RibbonToolbar runat="server" ID="Toolbar">
    <ui:RibbonPage runat="server" ID="HomePage" Label="Home">
      <ui:RibbonGroup runat="server" ID="EditGroup" Label="Edit">
        <ui:RibbonButton runat="server" ID="NewBtn" Label="New" Title="New item" CommandName="New" />
        <ui:RibbonButton runat="server" ID="DeleteBtn" Label="Delete" CommandName="Delete" />
        <ui:RibbonButton runat="server" ID="RefreshBtn" Label="Refresh" CommandName="Refresh" IsSmallButton="true" />
      </ui:RibbonGroup>
    </ui:RibbonPage>
    <ui:RibbonPage runat="server" ID="ViewPage" Label="View" ExternalControl="~/Views/ViewRibbonPage.ascx" />
  </ui:RibbonToolbar>
  <ui:Splitter runat="server" ID="MainSplitter" SectionAID="Navigation" SectionBID="Main" />
  <ui:Tree runat="server" ID="Navigation" TreeHead="~/Lists/Items.xml" />
  <ui:Deck runat="server" ID="Main" ActivePage="ItemsPage">
    <ui:DeckPage runat="server" ID="ItemsPage" Label="Items">
      <ui:Panel runat="server" ID="ItemsPanel" Label="Items">
        <ui:Pager runat="server" ID="ItemsPager" />
      </ui:Panel>
    </ui:DeckPage>
    <ui:DeckPage runat="server" ID="PartPage" Label="Part" ExternalControl="~/Views/Part.ascx" />
  </ui:Deck>
  <ui:TabControl runat="server" ID="Tabs" ActivePage="GeneralTab">
    <ui:TabPage runat="server" ID="GeneralTab" Label="General">
      <ui:Dropdown runat="server" ID="Kind" NullText="(none)" />
      <ui:DatePicker runat="server" ID="When" />
    </ui:TabPage>
    <ui:TabPage runat="server" ID="MoreTab" Label="More" />
  </ui:TabControl>
  <ui:ExtendableArea runat="server" ID="Footer" ExternalControl="~/Views/Part.ascx" />
  <ui:OptionsPanel runat="server" ID="Options">
    <ui:Option runat="server" ID="GeneralOption" Label="General" PageUrl="~/Views/Part.ascx" />
    <ui:Option runat="server" ID="AdvancedOption" Label="Advanced" PageUrl="~/Views/Part.ascx" />
  </ui:OptionsPanel>
  <ui:WidgetsView runat="server" ID="Widgets">
    <ui:Widget runat="server" ID="PartWidget" Name="Part" ExternalControl="~/Views/Part.ascx" />
  </ui:WidgetsView>
</body>
</html>
