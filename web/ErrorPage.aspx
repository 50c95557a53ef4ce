<%@ Page Language="C#" Inherits="Tridion.Web.UI.Client.ErrorPage" %>
<!DOCTYPE html>
<html>
<head>
  <title>Error</title>
  <link rel="stylesheet" href="<%= ThemePath %>Styles/Editor.css" />
</head>
<body>
  <div class="error">
    <h1 class="title"><%= HttpUtility.HtmlEncode(ErrorTitle) %></h1>
    <p class="description"><%= HttpUtility.HtmlEncode(Description) %></p>
    <pre class="details"><%= HttpUtility.HtmlEncode(Details) %></pre>
    <p class="support"><%= LabelStart %>Contact support<%= LabelEnd %> - version <%= CMEVersion %></p>
  </div>
</body>
</html>
