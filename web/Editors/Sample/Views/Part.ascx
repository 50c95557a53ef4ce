<%@ Control Language="C#" Inherits="Tridion.Web.UI.Controls.TridionUserControl" %>
<div class="part">Sample part</div>
