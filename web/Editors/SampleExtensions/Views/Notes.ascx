<%@ Control Language="C#" Inherits="Tridion.Web.UI.Controls.TridionUserControl" %>
<div class="notes">Notes</div>
