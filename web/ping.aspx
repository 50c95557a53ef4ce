<%@ Page Language="C#" %>
pong <%= Request.QueryString["q"] %> <%= Request.Form["f"] %> <%= Request.Cookies["c"] == null ? "" : Request.Cookies["c"].Value %>
