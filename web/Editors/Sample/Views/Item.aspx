<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Item</title></head>
<body><div class="item" data-type="<%= HttpUtility.HtmlAttributeEncode(Request.QueryString["type"]) %>">Item <%= HttpUtility.HtmlEncode(Request.QueryString["type"]) %></div></body>
</html>
