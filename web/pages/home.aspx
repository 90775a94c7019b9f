<%@ Page Language="C#" %>
<html><body>home <%= Context.ApplicationInstance.GetType().FullName %> <%= Context.ApplicationInstance.GetType().Assembly.GetName().Name %> <%= (Context.ApplicationInstance is ASP.global_asax) %></body></html>
