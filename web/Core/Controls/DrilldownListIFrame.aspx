<%@ Page Language="C#" Inherits="Tridion.Web.UI.Controls.DrilldownListIFrameCSS" %>
