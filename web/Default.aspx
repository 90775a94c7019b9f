<%@ Page Language="C#" %>
<% Response.Redirect("/home"); %>
