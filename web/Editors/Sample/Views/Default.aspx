<%@ Page Language="C#" Inherits="Tridion.Web.UI.Controls.TridionPage" %>
<%@ Register TagPrefix="c" Namespace="Tridion.Web.UI.Core.Controls" Assembly="Backend" %>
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
</body>
</html>
